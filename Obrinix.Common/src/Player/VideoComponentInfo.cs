namespace Obrinix.Common.Player
{
	/// <summary>
	/// STBから返却される、映像に関する情報(成分情報)を保持するクラス
	/// </summary>
	public class VideoComponentInfo
	{
		/// <summary>
		///	ESのコンポーネントタグ
		/// </summary>
		public byte ComponentTag { get; set; }
	}
}
