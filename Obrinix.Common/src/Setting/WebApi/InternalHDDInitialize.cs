using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 内蔵HDDの初期化開始要求を行うためのリクエストメッセージ
	/// </summary>
	[Request("/config/internalHDDInitialize", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class InternalHDDInitializeRequest
	{
		/// <summary>
		/// A start request with one fixed field. In the progress response, failure is 1001, and a
		/// user cancel is 1002, which then moves to 3.
		/// </summary>
		public InternalHDDInitializeRequest()
		{
			// 0 means run, and it is the only defined value.
			internalHDDInitialize = 0;
		}

		/// <summary>
		/// 0 : 実行
		/// </summary>
		public int internalHDDInitialize { get; set; }
	}

	/// <summary>
	/// 内蔵HDDの初期化開始要求を行うためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class InternalHDDInitializeResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}

	/// <summary>
	/// 内蔵HDDの初期化進捗を取得するためのリクエストメッセージ
	/// </summary>
	[Request("/config/internalHDDInitializeProgressGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
	public class InternalHDDInitializeProgressGetRequest
	{
	}

	/// <summary>
	/// 内蔵HDDの初期化進捗を取得するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class InternalHDDInitializeProgressGetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }

		/// <summary>
		/// 初期化処理の状態
		/// 0 : 処理前の状態。
		/// 1 : 初期化中の状態。
		/// 2 : 初期化が正常に完了した状態。
		/// 1001 : 初期化が異常終了した状態。再度初期化からやり直す必要がある。
		/// 1002 : 利用者による初期化の中止が要求された状態。現在処理中の初期化終了後にstatusは3に遷移する。再度初期化からやり直す必要がある。
		/// </summary>
		[DataMember]
		public int status { get; set; }

		/// <summary>
		/// 処理全体の進捗状態を%単位で取得。
		/// </summary>
		[DataMember]
		public int completePercent { get; set; }
	}
}
