using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 受信機のソフトウェアアップデートを実行するためのリクエストメッセージ
	/// </summary>
	[Request("/config/updateFileDownload", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class UpdateFileDownloadRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="fileURL">URL</param>
		/// <param name="forcedUpdate">0 : 実行可能なアップデートを行う / 1 : 異なるバージョンのアップデートを行う</param>
		public UpdateFileDownloadRequest(string fileURL, int forcedUpdate)
		{
			// Only the URL is sent; unlike the upload request, no file body is attached.
			this.fileURL = fileURL;
			// A value of 1 allows a different version, while 0 allows only a runnable update.
			this.forcedUpdate = forcedUpdate;
		}

		/// <summary>
		/// URL
		/// </summary>
		public string fileURL { get; set; }

		/// <summary>
		/// 0 : 実行可能なアップデートを行う / 1 : 異なるバージョンのアップデートを行う
		/// </summary>
		public int forcedUpdate { get; set; }
	}

	/// <summary>
	/// 受信機のソフトウェアアップデートを実行するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class UpdateFileDownloadResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
