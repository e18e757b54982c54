using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 無検知接続管理に使用する情報を登録するためのリクエストメッセージ
	/// </summary>
	[Request("/config/DMPAutoRegisterInfoSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class DMPAutoRegisterInfoSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="autoRegisterInfo">自動機器登録オプション有無 0 : 無検知接続管理は持たない / 1 : 無検知接続管理は持つ</param>
		public DMPAutoRegisterInfoSetRequest(string autoRegisterInfo)
		{
			// autoRegisterInfo is a string, so pass "0" or "1", not an int. Nothing checks the
			// value.
			this.autoRegisterInfo = autoRegisterInfo;
		}

		/// <summary>
		/// 自動機器登録オプション有無
		/// 0 : 無検知接続管理は持たない
		/// 1 : 無検知接続管理は持つ
		/// </summary>
		public string autoRegisterInfo { get; set; }
	}

	/// <summary>
	/// 無検知接続管理に使用する情報を登録するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class DMPAutoRegisterInfoSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
