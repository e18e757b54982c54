using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 受信機名を取得・設定するためのリクエストメッセージ
	/// </summary>
	[Request("/config/boxNameSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class BoxNameSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="name">受信機が有する"機器名称"、"モデル名"で構成される文字列を指定。</param>
		public BoxNameSetRequest(string name)
		{
			// One string holds both the device name and the model name; it is sent as given,
			// without checks.
			this.name = name;
		}

		/// <summary>
		/// 受信機が有する"機器名称"、"モデル名"で構成される文字列を指定。
		/// </summary>
		public string name { get; set; }
	}

	/// <summary>
	/// 受信機名を取得・設定するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class BoxNameSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
