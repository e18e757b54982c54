/*
 * Data contracts for two STB responses: a channel list and program guide entries. Each carries a
 * status, an error number, a returned count, a total match count and an array of contents. Guide
 * entries keep start and end times as strings and expose parsed views of them. They also have
 * several unserialized properties that stay at their defaults until code assigns them.
 */
using System;
using System.Runtime.Serialization;

namespace Obrinix.Common
{
	// 番組表示チャンネル取得
	[Serializable]
	[DataContract]
	public class STBChannel
	{
		/// <summary>
		/// status and errorno are kept as the strings received, not parsed into bool or int.
		/// </summary>
		[DataMember]
		public string status { get; set; }
		[DataMember]
		public string errorno { get; set; }
		[DataMember]
		public uint count { get; set; }
		[DataMember]
		public uint total { get; set; }
		[DataMember]
		public Content[] contents { get; set; }

        #region DataContract
        [DataContract]
        public class Content
        {
            [DataMember]
            public string crid { get; set; }
            [DataMember]
            public string title { get; set; }
            [DataMember]
            public uint chno { get; set; }
        }
        #endregion
	}

	// 番組表示番組情報取得
	[Serializable]
	[DataContract]
	public class STBEPG
	{
		#region プロパティ

		/// <summary>
		/// 処理結果, "true" : 正常, "false" : 異常
		/// </summary>
		[DataMember]
		public string status { get; set; }

		/// <summary>
		/// 異常終了時のエラー番号, 201 ~ 204, 207, 301 ~ 318, 321
		/// </summary>
		[DataMember]
		public string errorno { get; set; }

		/// <summary>
		/// 番組情報取得件数
		/// </summary>
		[DataMember]
		public uint count { get; set; }

		/// <summary>
		/// 条件検索にて該当した番組数
		/// </summary>
		[DataMember]
		public uint total { get; set; }

		/// <summary>
		/// 番組情報
		/// </summary>
		[DataMember]
		public Content[] contents { get; set; }
		#endregion

        #region DataContract
        [DataContract]
		public class Content
		{
			/// <summary>
			/// 放送番組識別情報
			/// </summary>
			[DataMember]
			public string crid { get; set; }

			/// <summary>
			/// Not a DataMember, so deserialization leaves it at 0; nothing in this class derives
			/// it from crid.
			/// </summary>
			public ushort EventId
			{
				get;
				set;
			}

			/// <summary>
			/// 番組タイトル
			/// </summary>
			[DataMember]
			public string title { get; set; }

            /// <summary>
            /// 開始日時
            /// </summary>
            [DataMember]
            public string avail_s { get; set; }
            public DateTime StartTime
            {
                get
                {
                    // Parsed anew on every read with the current culture. A null avail_s throws
                    // ArgumentNullException, and an unparseable one throws FormatException.
                    return DateTime.Parse(avail_s);
                }
            }

            /// <summary>
            /// 終了日時
            /// </summary>
            [DataMember]
            public string avail_e { get; set; }
            public long EndTime
            {
                get
                {
                    // Returns ticks rather than a DateTime, so it compares with StartTime.Ticks.
                    // Parsing follows the same rules as StartTime.
                    return DateTime.Parse(avail_e).Ticks;
                }
            }

            /// <summary>
            /// 番組継続時間
            /// </summary>
            [DataMember]
            public double dur { get; set; }

			/// <summary>
			/// 番組レーティング
			/// </summary>
			[DataMember]
			public string r_value { get; set; }

			/// <summary>
			/// 番組ジャンル
			/// </summary>
			[DataMember]
			public string main_genre { get; set; }
			/// <summary>
			/// MainGenre and SubGenre are separate from main_genre and are not filled from it here;
			/// both stay null until assigned.
			/// </summary>
			public string MainGenre
			{
				get;
				set;
			}

			public string SubGenre
			{
				get;
				set;
			}

			/// <summary>
			/// 番組概要
			/// </summary>
			[DataMember]
			public string synop { get; set; }

			/// <summary>
			/// チャンネル番号
			/// </summary>
			[DataMember]
			public uint chno { get; set; }

			/// <summary>
			/// コピー情報
			/// </summary>
			[DataMember]
			public string copy { get; set; }

			/// <summary>
			/// サブコンポーネント情報
			/// </summary>
			[DataMember]
			public string[] adinfo { get; set; }

			/// <summary>
			/// コンポーネントタイプ情報
			/// </summary>
			public ushort CompType { get; set; }

			/// <summary>
			/// 主コンポーネントフラグ情報
			/// </summary>
			public bool MainCompFlag { get; set; }

			/// <summary>
			/// コンポーネント言語コード情報
			/// </summary>
			public string LangCode { get; set; }
		}
        #endregion
	}
}
