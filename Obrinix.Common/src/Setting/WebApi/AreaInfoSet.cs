using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 受信機に地域識別・都道府県コード・郵便番号を設定するための 要求メッセージ
	/// </summary>
	[Request("/config/areaInfoSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class AreaInfoSetRequest
	{

		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="areaIdentifierCode">受信機に対し設定を要求する地域IDを取得。</param>
		/// <param name="pref">設定を要求する都道府県コードを64ビット単位で取得。</param>
		/// <param name="zipCode">受信機に対し設定を要求する郵便番号を取得。</param>
		public AreaInfoSetRequest(int areaIdentifierCode, long pref, string zipCode)
		{
			// No validation: all three values are sent as given, and pref is the 64-bit prefecture
			// value.
			this.areaIdentifierCode = areaIdentifierCode;
			this.pref = pref;
			// zipCode is a string, so leading zeros are kept.
			this.zipCode = zipCode;
		}

		/// <summary>
		/// 受信機に対し設定を要求する地域IDを取得。
		/// </summary>
		public int areaIdentifierCode { get; set; }

		/// <summary>
		/// 設定を要求する都道府県コードを64ビット単位で取得。
		/// </summary>
		public long pref { get; set; }

		/// <summary>
		/// 受信機に対し設定を要求する郵便番号を取得。
		/// </summary>
		public string zipCode { get; set; }
	}

	/// <summary>
	/// 受信機に地域識別・都道府県コード・郵便番号を設定するための 応答メッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class AreaInfoSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
