/*
 * Ratios that split a move process: 0.95 goes to moving and the remaining 0.05 (1.0 - 0.95) to
 * thumbnails; PercentRatio works out to 1.0.
 */
namespace Obrinix.Common.Move
{
	public class MoveDef
	{
		public const double Percent = 100.0;
		public const double PercentRatio = Percent / 100.0;
		public const double MoveRatioOfMoveProcess = 0.95;
		public const double ThumbnailRatioOfMoveProcess = 1.0 - MoveRatioOfMoveProcess;
		public const double DiscFormatTime = 100.0;
	}
}
