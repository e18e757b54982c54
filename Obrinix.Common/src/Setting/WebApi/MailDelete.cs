using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 指定したメールを削除するためのリクエストメッセージ
	/// </summary>
	[Request("/config/mailDelete", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class MailDeleteRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="cardId">メールを削除するスマートカード装置を一意に特定するID</param>
		/// <param name="caBroadcasterGroupId">メールを削除する放送事業者グループを一意に特定するID</param>
		/// <param name="messageId">削除するメールを一意に特定するID</param>
		public MailDeleteRequest(int cardId, int caBroadcasterGroupId, int messageId)
		{
			// cardId, caBroadcasterGroupId and messageId together name one mail, so all three are
			// needed. Nothing checks them here.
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
		/// 削除するメールを一意に特定するID
		/// </summary>
		public int messageId { get; set; }
	}

	/// <summary>
	/// 指定したメールを削除するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class MailDeleteResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
