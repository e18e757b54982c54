using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 新しいDTLA認証を許可しないように状態遷移させるためのリクエストメッセージ
	/// </summary>
	[Request("/config/dtcpipClientStop", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class DtcpipClientStopRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="id">認証済のDTCP-IPHOST ID。</param>
		public DtcpipClientStopRequest(int id)
		{
			// id is the already authenticated DTCP-IP host. After this call, no new DTLA
			// authentication is allowed.
			this.id = id;
		}

		/// <summary>
		/// 認証済のDTCP-IPHOST ID。
		/// </summary>
		public int id { get; set; }
	}

	/// <summary>
	/// 新しいDTLA認証を許可しないように状態遷移させるためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class DtcpipClientStopResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
