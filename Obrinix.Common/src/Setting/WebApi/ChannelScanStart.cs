using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 受信機にチャンネルスキャン実行を要求するためのリクエストメッセージ
	/// </summary>
	[Request("/config/channelScanStart", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	[DataContract]
	public class ChannelScanStartRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="broadcastingType">放送波の種別</param>
		/// <param name="scanType">チャンネルスキャンの種別</param>
		public ChannelScanStartRequest(int broadcastingType, int scanType)
		{
			// broadcastingType takes 1, 3 or 5 according to the property comment. Other values are
			// not rejected here.
			this.broadcastingType = broadcastingType;
			// scanType takes 11 or 13. Nothing checks that it matches broadcastingType.
			this.scanType = scanType;
		}

		/// <summary>
		/// 1 : 地上波 / 3 : BS/CS　※ 5 : DLNA
		/// </summary>
		public int broadcastingType { get; set; }

		/// <summary>
		/// 11 : ステレーションテレビ向け初回スキャン　※ 13 : DLNA向けスキャン
		/// </summary>
		public int scanType { get; set; }
	}

	/// <summary>
	/// 受信機にチャンネルスキャン実行を要求するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class ChannelScanStartResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}

	/// <summary>
	/// 受信機にチャンネルスキャン実行を要求するためのリクエストメッセージ
	/// </summary>
	[Request("/config/channelScanProgressGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
	public class ChannelScanProgressGetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="broadcastingType">放送波の種別</param>
		public ChannelScanProgressGetRequest(int broadcastingType)
		{
			// Progress is read per broadcastingType, so pass the value used to start the scan.
			// Status 3 also reports 100 percent, so test status, not completePercent.
			this.broadcastingType = broadcastingType;
		}

		/// <summary>
		/// 1 : 地上波 / 3 : BS/CS　※ 5 : DLNA
		/// </summary>
		public int broadcastingType { get; set; }
	}

	/// <summary>
	/// 受信機にチャンネルスキャン実行を要求するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class ChannelScanProgressGetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }

		/// <summary>
		/// 0 : チャンネルスキャン前の状態。
		/// 1 : チャンネルスキャン実行中の状態。
		/// 2 : 正常終了した状態。
		/// 3 : チャンネルスキャンが異常終了した状態。completePercentは100%となる。
		/// </summary>
		[DataMember]
		public int status { get; set; }

		/// <summary>
		/// チャンネルスキャン全体の進捗状態を%単位で取得。
		/// </summary>
		[DataMember]
		public int completePercent { get; set; }

		/// <summary>
		/// The values of status that Obrinix.Presentation.InitializeSettingPlugin reads (see status). ScanCancel, a scan ended by a cancel,
		/// is not among the documented values and stands apart.
		/// </summary>
		public enum ScanProgressStatus
		{
			ScanProgress = 1,
			ScanComplete = 2,
			ScanError = 3,
			ScanCancel = 4,
		}
	}

	/// <summary>
	/// 受信機にチャンネルスキャン実行を要求するためのリクエストメッセージ
	/// </summary>
	[Request("/config/channelScanCancel", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class ChannelScanCancelRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="broadcastingType">放送波の種別</param>
		public ChannelScanCancelRequest(int broadcastingType)
		{
			// Cancel names the broadcastingType of the scan to stop; use the same value that
			// started it.
			this.broadcastingType = broadcastingType;
		}

		/// <summary>
		/// 1 : 地上波 / 3 : BS/CS　※ 5 : DLNA
		/// </summary>
		public int broadcastingType { get; set; }
	}

	/// <summary>
	/// 受信機にチャンネルスキャン実行を要求するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class ChannelScanCancelResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
