namespace Obrinix.Common.Move
{
	/// <summary>
	/// 錬金術定数定義
	/// </summary>
	public class WritingDefinition
	{
		/// <summary>
		/// エンコード時ビットレート高
		/// </summary>
		public const int VideoBitrateHigh = 9300;

		/// <summary>
		/// エンコード時ビットレート中
		/// </summary>
		public const int VideoBitrateMedium = 4770;

		/// <summary>
		/// エンコード時ビットレート低
		/// </summary>
		public const int VideoBitrateLow = 2430;
	}
}
