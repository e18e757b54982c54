using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 登録されているDMP情報の削除を要求するためのリクエストメッセージ
	/// </summary>
	[Request("/config/DMPRelease", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class DMPReleaseRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="macAddr">削除を行うDMPの機器IDを取得。</param>
		public DMPReleaseRequest(string macAddr)
		{
			// It must identify a registered DMP; its format is not checked here.
			this.macAddr = macAddr;
		}

		/// <summary>
		/// 削除を行うDMPの機器IDを取得。
		/// </summary>
		public string macAddr { get; set; }
	}

	/// <summary>
	/// 登録されているDMP情報の削除を要求するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class DMPReleaseResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
