using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 機器の初期化要求を行うためのリクエストメッセージ
	/// </summary>
	[Request("/config/initialize", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class InitializeRequest
	{
		/// <summary>
		/// The body is one urlencoded field, initialize, always sent as 0. When you poll progress,
		/// a status of 3 also reports 100 percent, so test status, not completePercent.
		/// </summary>
		public InitializeRequest()
		{
			// The endpoint expects this fixed value; leave it at 0.
			initialize = 0;
		}

		/// <summary>
		/// 0 固定値
		/// </summary>
		public int initialize { get; set; }
	}

	/// <summary>
	/// 機器の初期化要求を行うためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class InitializeResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}

	/// <summary>
	/// 機器の初期化進捗を取得するためのリクエストメッセージ
	/// </summary>
	[Request("/config/initializeProgressGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
	public class InitializeProgressGetRequest
	{
	}

	/// <summary>
	/// 機器の初期化進捗を取得するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class InitializeProgressGetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }

		/// <summary>
		/// 初期化処理の状態。以下の値のいずれかが格納される。
		/// 0 : 初期化処理前の状態。
		/// 1 : 初期化中の状態。
		/// 2 : 初期化が正常に完了した状態。
		/// 3 : 初期化が異常終了した状態。completePercentは100%となる。再度初期化からやり直す必要がある。
		/// </summary>
		[DataMember]
		public int status { get; set; }

		/// <summary>
		/// 処理全体の進捗状態を%単位で取得。
		/// </summary>
		[DataMember]
		public int completePercent { get; set; }
	};
}
