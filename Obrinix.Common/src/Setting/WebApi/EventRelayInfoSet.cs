using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// イベントリレーの連動機能の有無を適用するためのリクエストメッセージ
	/// </summary>
	[Request("/config/eventRelayInfoSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class EventRelayInfoSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="eventRelayInfo">0 : イベントリレーの連動機能なし / 1 : イベントリレーの連動機能あり</param>
		public EventRelayInfoSetRequest(int eventRelayInfo)
		{
			// Only 0 (off) and 1 (on) are defined; other ints are passed through unchecked.
			this.eventRelayInfo = eventRelayInfo;
		}

		/// <summary>
		/// 0 : イベントリレーの連動機能なし / 1 : イベントリレーの連動機能あり
		/// </summary>
		public int eventRelayInfo { get; set; }
	}

	/// <summary>
	/// イベントリレーの連動機能の有無を適用するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class EventRelayInfoSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
