namespace Obrinix.Common.Player
{
	/// <summary>
	/// STBから返却される、音声に関する情報(成分情報)を保持するクラス
	/// </summary>
	public class AudioComponentInfo
	{
		/// <summary>
		/// ESのコンポーネントタグ
		/// </summary>
		public byte ComponentTag { get; set; }

		/// <summary>
		/// ストリームコンテンツ及びコンポーネント種別
		/// </summary>
		public byte ComponentType { get; set; }

		/// <summary>
		/// ESマルチリンガルか否か
		/// </summary>
		public bool IsESMultilingual { get; set; }

		/// <summary>
		/// 単音声か否か
		/// </summary>
		public bool IsMainComponent { get; set; }
	}
}
