using System.IO;
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 受信機のソフトウェアアップデートを実行するためのリクエストメッセージ
	/// </summary>
	[Request("/config/updateFileUpload", PortType.WebApi, HttpMethod.POST, DataType.TextQueryAndBinary, "application/binary")]
	public class UpdateFileUploadRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="fileName">ファイル名称</param>
		/// <param name="forcedUpdate">0 : 実行可能なアップデートを行う / 1 : 異なるバージョンのアップデートを行う</param>
		/// <param name="Data">リクエストボディにバイナリ形式でファイルを格納する</param>
		public UpdateFileUploadRequest(string fileName, int forcedUpdate, MemoryStream Data)
		{
			// fileName and forcedUpdate go in the query text, while the file bytes go in the body.
			this.fileName = fileName;
			this.forcedUpdate = forcedUpdate;
			// The stream is kept by reference, so do not dispose of it before the request is sent.
			this.Data = Data;
		}

		/// <summary>
		/// ファイル名称
		/// </summary>
		public string fileName { get; set; }

		/// <summary>
		/// 0 : 実行可能なアップデートを行う / 1 : 異なるバージョンのアップデートを行う
		/// </summary>
		public int forcedUpdate { get; set; }

		/// <summary>
		/// リクエストボディにバイナリ形式でファイルを格納する
		/// </summary>
		[Ignore]
		public MemoryStream Data { get; set; }
	}

	/// <summary>
	/// 受信機のソフトウェアアップデートを実行するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class UpdateFileUploadResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
