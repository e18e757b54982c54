using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 録画結果の持ち出しへの許可状態を設定するためのリクエストメッセージ
	/// </summary>
	[Request("/config/downloadingPermissionSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class DownloadingPermissionSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="permission"> 0 : 録画結果の移動・コピーを禁止 / 1 : 録画結果の移動・コピーを許可</param>
		public DownloadingPermissionSetRequest(int permission)
		{
			// 0 blocks moving and copying recordings, and 1 allows both. Other values are not
			// rejected here.
			this.permission = permission;
		}

		/// <summary>
		/// 0 : 録画結果の移動・コピーを禁止 / 1 : 録画結果の移動・コピーを許可
		/// </summary>
		public int permission { get; set; }
	}

	/// <summary>
	/// 録画結果の持ち出しへの許可状態を設定するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class DownloadingPermissionSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
