using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// HDDを登録するためのリクエストメッセージ
	/// </summary>
	[Request("/config/HDDRegister", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class HDDRegisterRequest
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="id">登録するHDDのIDを取得。</param>
		/// <param name="name">登録するHDDに付与する名称を256バイト以内で取得。</param>
		/// <param name="forceFlag">0 : HDDに録画結果がある場合に、登録を行わず一時停止 1 : HDDに録画結果がある場合に、登録を中断し録画結果を削除</param>
		public HDDRegisterRequest(int id, string name, int forceFlag)
		{
			this.id = id;
			// The name must fit in 256 bytes, and multibyte characters use more than one byte
			// each. The length is not checked here.
			this.name = name;
			// With forceFlag 1, existing recordings on the disk are deleted. With 0, registration
			// pauses instead.
			this.forceFlag = forceFlag;
		}

		/// <summary>
		/// 登録するHDDのIDを取得。
		/// </summary>
		public int id { get; set; }

		/// <summary>
		/// 登録するHDDに付与する名称を256バイト以内で取得。
		/// </summary>
		public string name { get; set; }

		/// <summary>
		/// 0 : HDDに録画結果がある場合に、登録を行わず一時停止 1 : HDDに録画結果がある場合に、登録を中断し録画結果を削除
		/// </summary>
		public int forceFlag { get; set; }
	}

	/// <summary>
	/// HDDを登録するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class HDDRegisterResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}

	/// <summary>
	/// レコーディングメタデータを取得要求メッセージ
	/// </summary>
	[Request("/config/HDDRegisterProgressGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
	public class HDDRegisterProgressGetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="id">登録しているHDDのIDを取得。</param>
		public HDDRegisterProgressGetRequest(int id)
		{
			// Poll with the id that was sent to HDDRegister. Status 3 reports 100 percent, so
			// check status.
			this.id = id;
		}

		/// <summary>
		/// 登録しているHDDのIDを取得。
		/// </summary>
		public int id { get; set; }
	}

	/// <summary>
	/// レコーディングメタデータを取得要のレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class HDDRegisterProgressGetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }

		/// <summary>
		/// 0 : HDDが登録されていない状態。 1 : HDDの登録処理を行っている状態。 2 : HDDが妥当に登録されている状態。  3 : 起動初期化中にHDDの登録に失敗した状態。completePercentは100%となる。
		/// </summary>
		[DataMember]
		public int status { get; set; }

		/// <summary>
		/// 登録処理全体の進捗状態を%単位で取得。
		/// </summary>
		[DataMember]
		public int completePercent { get; set; }
	}

	/// <summary>
	/// HDDの登録を解除するためのリクエストメッセージ
	/// </summary>
	[Request("/config/HDDRelease", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class HDDReleaseRequest
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="id">登録しているHDDのIDを取得。</param>
		public HDDReleaseRequest(int id)
		{
			// Pass the id that the disk was registered under.
			this.id = id;
		}

		/// <summary>
		/// 登録しているHDDのIDを取得。
		/// </summary>
		public int id { get; set; }
	}

	/// <summary>
	/// HDDの登録を解除するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class HDDReleaseResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
