using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 受信機のソフトウェアアップデート実施の進捗状態を取得するためのリクエストメッセージ
	/// </summary>
	[Request("/config/updateProgressGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
	public class UpdateProgressGetRequest
	{
	}

	/// <summary>
	/// 受信機のソフトウェアアップデート実施の進捗状態を取得するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class UpdateProgressGetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }

		/// <summary>
		/// アップデートの処理の状態 0 : アップデート前 / 1 : アップデート中 / 2 : アップデート正常完了  / 3 : アップデート異常終了
		/// </summary>
		[DataMember]
		public int status { get; set; }

		/// <summary>
		/// completePercent 処理全体の進捗状態を%単位で取得 "%"
		/// </summary>
		[DataMember]
		public int completePercent { get; set; }

		/// <summary>
		/// アップデート終了理由 0 : 初期化 /1 ： 引数エラー / 2 : ファイル読込みエラー   / 3 : ファイル書込みエラー / 4 : 内部エラー / 5 : コネクションエラー / 6 : アップデートファイルエラー / 7 : 使用禁止エリアエラー / 8 : バージョン不適正エラー / 9 : そのほかのエラー
		/// </summary>
		[DataMember]
		public int reason { get; set; }
	}
}
