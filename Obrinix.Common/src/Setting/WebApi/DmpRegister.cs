using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// DMP情報の登録を要求するためのリクエストメッセージ
	/// </summary>
	[Request("/config/DMPRegister", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class DMPRegisterRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="macAddr"> 登録を行うDMPの機器IDを取得。</param>
		public DMPRegisterRequest(string macAddr)
		{
			// macAddr is the DMP device id and is sent as given; its format is not checked here.
			this.macAddr = macAddr;
		}

		/// <summary>
		/// 登録を行うDMPの機器IDを取得。
		/// </summary>
		public string macAddr { get; set; }
	}

	/// <summary>
	/// DMP情報の登録を要求するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class DMPRegisterResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
