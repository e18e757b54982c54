using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// ペアレンタルロックのパスワードを変更するためのリクエストメッセージ
	/// </summary>
	[Request("/config/parentalRatingPasswordSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class ParentalRatingPasswordSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="oldPassword">現在の4桁の数字のPINを取得。</param>
		/// <param name="newPassword">新4桁の数字のPINを取得。</param>
		public ParentalRatingPasswordSetRequest(string oldPassword, string newPassword)
		{
			// Both PINs are four-digit strings, so leading zeros survive. Neither the length nor
			// the digits are checked here.
			this.oldPassword = oldPassword;
			this.newPassword = newPassword;
		}

		/// <summary>
		/// 現在の4桁の数字のPINを取得。
		/// </summary>
		public string oldPassword { get; set; }

		/// <summary>
		/// 新4桁の数字のPINを取得。
		/// </summary>
		public string newPassword { get; set; }
	}

	/// <summary>
	/// ペアレンタルロックのパスワードを変更するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class ParentalRatingPasswordSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
