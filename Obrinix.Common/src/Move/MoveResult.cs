using Obrinix.Common.Player;

namespace Obrinix.Common.Move
{
	/// <summary>
	/// 圧縮続行確認取得結果クラスを表すクラス。
	/// </summary>
	public class MoveResult
	{
		/// <summary>
		/// 圧縮続行確認取得結果を初期化する。
		/// </summary>
		public MoveResult(Record record, MoveEvent result = MoveEvent.NotYet, ContentQuality quality = ContentQuality.High, EncodeType encodeType = EncodeType.Through)
		{
			// When omitted, the result is NotYet, the quality is High and the encoding is Through.
			Target = record;
			// Target and Result stay settable after creation; Quality and Encode are fixed.
			Result = result;
			Encode = encodeType;
			Quality = quality;
		}

		/// <summary>
		/// 圧縮対象の録画番組情報を取得関連プロパティ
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
		/// 本処理エラーを取得関連プロパティ
		/// </summary>
		public MoveEvent Result { get; set; }
	}
}
