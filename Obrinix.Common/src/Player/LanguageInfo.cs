namespace Obrinix.Common.Player
{
	/// <summary>
	/// 言語が有する情報を管理する
	/// </summary>
	public class LanguageInfo
	{
		/// <summary>
		/// 言語コード(バイナリ) ex : 0x5AC5
		/// </summary>
		public LanguageCode Code { get; set; }

		/// <summary>
		/// 言語コード(文字列) ex : "jpn"
		/// </summary>
		public LanguageTag Tag { get; set; }
	}
}
