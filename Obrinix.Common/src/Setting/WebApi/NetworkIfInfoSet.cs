using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// ネットワーク設定情報を設定するためのリクエストメッセージ
	/// </summary>
	[Request("/config/networkIfInfoSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class NetworkIfInfoSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="enableDHCPFlag">IPアドレスをDHCPで取得するかどうか。0 : 設定を行わない / 1 : 自動(DHCP)で取得する / 2 : 自動(DHCP)で取得しない</param>
		/// <param name="ipv4Addr">受信機のIPアドレスを設定する情報を文字列で指定。 ※ "enableDHCPFlag" が "2 : 自動(DHCP)で取得しない" の場合のみ有効である。</param>
		/// <param name="subnetMask">受信機のサブネットマスクを設定する情報を文字列で指定。 ※ "enableDHCPFlag" が "2 : 自動(DHCP)で取得しない" の場合のみ有効である。</param>
		/// <param name="primaryDNS">プライマリDNSのIPを設定する情報を文字列で指定。</param>
		/// <param name="secondaryDNS">セカンダリDNSのIPを設定する情報を文字列で指定。</param>
		/// <param name="useProxyFlag">プロキシを使用するかどうか。 0 : 設定を行わない / 1 : 使用する / 2 使用しない</param>
		/// <param name="gateway">受信機のゲートウェイを設定する情報を文字列で指定。</param>
		/// <param name="proxy">受信機のプロキシサーバを設定する情報を文字列で指定。 ※ useProxyFlagが 1 : 使用する の場合のみ有効である。</param>
		public NetworkIfInfoSetRequest(
			int enableDHCPFlag,
			string ipv4Addr,
			string subnetMask,
			string primaryDNS,
			string secondaryDNS,
			string gateway,
			int useProxyFlag,
			string proxy
		)
		{
			// The constructor takes gateway before useProxyFlag, unlike the property order, so
			// match arguments by name.
			this.enableDHCPFlag = enableDHCPFlag;
			// ipv4Addr and subnetMask count only when enableDHCPFlag is 2, according to the field
			// comments. None of the address strings are format-checked.
			this.ipv4Addr = ipv4Addr;
			this.subnetMask = subnetMask;
			this.primaryDNS = primaryDNS;
			this.secondaryDNS = secondaryDNS;
			// proxy counts only when useProxyFlag is 1. A value of 0 leaves the proxy setting
			// untouched.
			this.useProxyFlag = useProxyFlag;
			this.gateway = gateway;
			this.proxy = proxy;
		}

		/// <summary>
		/// IPアドレスをDHCPで取得するかどうか。
		/// 0 : 設定を行わない / 1 : 自動(DHCP)で取得する / 2 : 自動(DHCP)で取得しない
		/// </summary>
		public int enableDHCPFlag { get; set; }

		/// <summary>
		/// 受信機のIPアドレスを設定する情報を文字列で指定。
		/// ※ "enableDHCPFlag" が "2 : 自動(DHCP)で取得しない" の場合のみ有効である。
		/// </summary>
		public string ipv4Addr { get; set; }

		/// <summary>
		/// 受信機のサブネットマスクを設定する情報を文字列で指定。
		/// ※ "enableDHCPFlag" が "2 : 自動(DHCP)で取得しない" の場合のみ有効である。
		/// </summary>
		public string subnetMask { get; set; }

		/// <summary>
		/// プライマリDNSのIPを設定する情報を文字列で指定。
		/// </summary>
		public string primaryDNS { get; set; }

		/// <summary>
		/// セカンダリDNSのIPを設定する情報を文字列で指定。
		/// </summary>
		public string secondaryDNS { get; set; }

		/// <summary>
		/// プロキシを使用するかどうか。
		/// 0 : 設定を行わない / 1 : 使用する / 2 未使用
		/// </summary>
		public int useProxyFlag { get; set; }

		/// <summary>
		/// 受信機のゲートウェイを設定する情報を文字列で指定。
		/// </summary>
		public string gateway { get; set; }

		/// <summary>
		/// 受信機のプロキシサーバを設定する情報を文字列で指定。
		/// ※ useProxyFlagが 1 : 使用する の場合のみ有効である。
		/// </summary>
		public string proxy { get; set; }
	}

	/// <summary>
	/// ネットワーク設定情報を設定するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class NetworkIfInfoSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
