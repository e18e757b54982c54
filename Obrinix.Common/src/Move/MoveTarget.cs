using Obrinix.Common.Player;

namespace Obrinix.Common.Move
{
	/// <summary>
	/// 圧縮元録画番組情報の管理に関する情報クラスを表すクラス。
	/// </summary>
	public class MoveTarget
	{
		/// <summary>
		/// 圧縮設定情報を初期化する。
		/// </summary>
		public MoveTarget(Record record, ulong[] chapters, ulong[] chaptersForPcMove, ContentQuality quality = ContentQuality.High, EncodeType encodeType = EncodeType.Through)
		{
			// Both chapter arrays are kept by reference, so later changes by the caller show here.
			// Null is accepted.
			Target = record;
			Quality = quality;
			// Quality and Encode default to High and Through when omitted.
			Encode = encodeType;
            Chapters = chapters;
            ChaptersForPcMove = chaptersForPcMove;
		}

		/// <summary>
		/// 圧縮対象の録画番組情報関連プロパティ
		/// </summary>
		public Record Target { get; set; }

		/// <summary>
		/// 圧縮品質
		/// </summary>
		public ContentQuality Quality { get; private set; }

		/// <summary>
		/// 圧縮形式
		/// </summary>
		public EncodeType Encode { get; private set; }

        /// <summary>
        /// 圧縮対象となるチャプターを管理するリスト
        /// </summary>
        public ulong[] Chapters { get; private set; }

        /// <summary>
        /// PCムーブ対象となるチャプターを管理するリスト
        /// ※DTCP-IP TANDEM NEXT時に利用する
        /// </summary>
        public ulong[] ChaptersForPcMove { get; private set; }
	}
}
