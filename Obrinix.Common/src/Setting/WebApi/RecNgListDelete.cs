using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 指定した録画禁止情報を削除するためのリクエストメッセージ
	/// </summary>
	[Request("/config/recNgListDelete", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class RecNgListDeleteRequest
	{
		/// <summary>
		/// コンストラクタ(このコンストラクタはプレイヤーの一時的な録画禁止解除用。)
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="id">削除する録画禁止情報を一意に特定するID</param>
		public RecNgListDeleteRequest(string id)
		{
			// The token-less form, for the player's temporary lift; tokenForStb stays null.
			this.id = id;
		}

		/// <summary>
		/// コンストラクタ(このコンストラクタはその他の録画禁止解除用。)
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="id">削除する録画禁止情報を一意に特定するID</param>
		/// <param name="tokenForStb">アクセストークン</param>
		public RecNgListDeleteRequest(string id, string tokenForStb)
		{
			this.id = id;
			// Other lifts need the access token as well.
			this.tokenForStb = tokenForStb;
		}

		/// <summary>
		/// 削除する録画禁止情報を一意に特定するID
		/// </summary>
		public string id { get; set; }

		/// <summary>
		/// アクセストークン
		/// </summary>
		public string tokenForStb { get; set; }
	}

	/// <summary>
	/// 指定した録画禁止情報を削除するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class RecNgListDeleteResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }

		/// <summary>
		/// 削除した録画禁止情報を一意に特定するID
		/// </summary>
		[DataMember]
		public string id { get; set; }
	}
}
