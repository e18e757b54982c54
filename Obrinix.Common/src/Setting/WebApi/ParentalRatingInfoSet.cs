using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
	/// <summary>
	/// 視聴可能なコンテンツのレーティングを設定するためのリクエストメッセージ
	/// </summary>
	[Request("/config/parentalRatingInfoSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
	public class ParentalRatingInfoSetRequest
	{
		/// <summary>
		/// コンストラクタ
		/// 引数に指定された値を、DataMemberにセットする
		/// </summary>
		/// <param name="parentalRatingInfo">0 : 視聴不可 / 1 : PGは視聴不能 / 2 : 15歳は視聴不能 / 3 : 16歳は視聴不能 / 4 : 17歳は視聴不能 / 5 : 18歳は視聴不能 / 6 : 20歳は視聴不能 / 7 : すべて視聴可能</param>
		public ParentalRatingInfoSetRequest(int parentalRatingInfo)
		{
			// The scale runs from 0 to 7: 0 blocks all viewing and 7 allows all. Values 2 through
			// 6 block from age 15 up to 20. Not range-checked.
			this.parentalRatingInfo = parentalRatingInfo;
		}

		/// <summary>
		/// 0 : 視聴不可 / 1 : PGは視聴不能 / 2 : 15歳は視聴不能 / 3 : 16歳は視聴不能 / 4 : 17歳は視聴不能 / 5 : 18歳は視聴不能 / 6 : 20歳は視聴不能 / 7 : すべて視聴可能
		/// </summary>
		public int parentalRatingInfo { get; set; }
	}

	/// <summary>
	/// 視聴可能なコンテンツのレーティングを設定するためのレスポンスメッセージ
	/// </summary>
	[Response(DataType.Json)]
	[DataContract]
	public class ParentalRatingInfoSetResponse
	{
		/// <summary>
		/// エラーコード
		/// </summary>
		[DataMember]
		public int errorcode { get; set; }
	}
}
