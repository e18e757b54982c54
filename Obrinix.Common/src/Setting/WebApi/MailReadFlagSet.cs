using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 指定したメールを読んだ状態にするように設定するためのリクエストメッセージ
	/// </summary>
	[Request("/config/mailReadFlagSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class MailReadFlagSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="cardId">メールを削除するスマートカード装置を一意に特定するID</param>
		/// <param name="caBroadcasterGroupId">メールを削除する放送事業者グループを一意に特定するID</param>
		/// <param name="messageId">読んだ状態にするメールを一意に特定するID</param>
		public MailReadFlagSetRequest(int cardId, int caBroadcasterGroupId, int messageId)
		{
			// Uses the same three-part key as MailDeleteRequest. This request only marks the mail
			// read and removes nothing.
			this.cardId = cardId;
			this.caBroadcasterGroupId = caBroadcasterGroupId;
			this.messageId = messageId;
		}

		/// <summary>
		/// メールを削除するスマートカード装置を一意に特定するID
		/// </summary>
		public int cardId { get; set; }

		/// <summary>
		/// メールを削除する放送事業者グループを一意に特定するID
		/// </summary>
		public int caBroadcasterGroupId { get; set; }

		/// <summary>
		/// 読んだ状態にするメールを一意に特定するID
		/// </summary>
		public int messageId { get; set; }
	}

	/// <summary>
	/// 指定したメールを読んだ状態にするように設定するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class MailReadFlagSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
