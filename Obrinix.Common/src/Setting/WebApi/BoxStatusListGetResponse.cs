namespace Obrinix.Common.Setting.WebApi
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 状態監視情報リスト取得応答
    /// </summary>
    [DataContract]
    [Response(DataType.Json)]
    public class BoxStatusListGetResponse
    {
        /// <summary>
        /// 電源状態
        /// </summary>
        [DataContract]
        public class PowerStatus
        {
            /// <summary>
            /// 電源状態
            /// </summary>
            [DataMember]
            public int status { get; set; }
        }

        /// <summary>
        /// チューニング状態
        /// </summary>
        [DataContract]
        public class TuningStatus
        {
            /// <summary>
            /// チューニング状態
            /// </summary>
            [DataMember]
            public int status { get; set; }

            /// <summary>
            /// ネットワークID
            /// </summary>
            [DataMember]
            public int networkId { get; set; }

            /// <summary>
            /// トランスポートストリームID
            /// </summary>
            [DataMember]
            public int transportStreamId { get; set; }

            /// <summary>
            /// サービスID
            /// </summary>
            [DataMember]
            public int serviceId { get; set; }
        }

        /// <summary>
        /// BCASカード挿入状態
        /// </summary>
        [DataContract]
        public class BcasCardInsertStatus
        {
            /// <summary>
            /// BCASカード挿入状態
            /// </summary>
            [DataMember]
            public int status { get; set; }
        }

        /// <summary>
        /// 外部HDD状態
        /// </summary>
        [DataContract]
        public class ExternalHDDStatus
        {
            /// <summary>
            /// 世代情報
            /// </summary>
            [DataMember]
            public uint generation { get; set; }

            /// <summary>
            /// 外部HDD状態
            /// </summary>
            [DataMember]
            public int status { get; set; }
        }

        /// <summary>
        /// EPG·予約情報状態
        /// </summary>
        [DataContract]
        public class TvTimerInfoStatus
        {
            /// <summary>
            /// 現在番組ID
            /// </summary>
            [DataMember]
            public string nowId { get; set; }

            /// <summary>
            /// 次番組ID
            /// </summary>
            [DataMember]
            public string nextId { get; set; }
        }

        /// <summary>
        /// EPG·予約情報状態(複数チューナーを持つ機種用)
        /// </summary>
        public class TvTimerInfoStatusForMultiTuner
        {
            /// <summary>
            /// 現在番組ID リスト
            /// </summary>
            public string[] nowId { get; set; }

            /// <summary>
            /// 次番組ID リスト
            /// </summary>
            public string[] nextId { get; set; }

            /// <summary>
            /// 現在録画中の予約情報(予約キー機器伝達形式)リスト
            /// </summary>
            public RecordingSchedule[] nowRs { get; set; }

            /// <summary>
            /// 次録画予約の予約情報(予約キー機器伝達形式)リスト
            /// </summary>
            public RecordingSchedule[] nextRs { get; set; }
        }

        /// <summary>
        /// 世代情報格納用クラス
        /// </summary>
        [DataContract]
        public class GenerationHolder
        {
            /// <summary>
            /// 世代情報
            /// </summary>
            [DataMember]
            public uint generation { get; set; }
        }

        /// <summary>
        /// 取得結果
        /// </summary>
        [DataMember]
        public int errorcode { get; set; }

        /// <summary>
        /// 電源状態
        /// </summary>
        [DataMember]
        public PowerStatus powerStatus { get; set; }

        /// <summary>
        /// チューニング状態
        /// </summary>
        [DataMember]
        public TuningStatus tuningStatus { get; set; }

        /// <summary>
        /// BCASカード挿入状態
        /// </summary>
        [DataMember]
        public BcasCardInsertStatus BCASCardInsertStatus { get; set; }

        /// <summary>
        /// 外部HDD状態
        /// </summary>
        [DataMember]
        public ExternalHDDStatus externalHDDStatus { get; set; }

        /// <summary>
        /// EPG・予約情報状態
        /// </summary>
        [DataMember]
        public TvTimerInfoStatus tvTimerInfoStatus { get; set; }

        /// <summary>
        /// EPG・予約情報状態(複数チューナーを持つ機種用)
        /// </summary>
        public TvTimerInfoStatusForMultiTuner tvTimerInfoStatusForMultiTuner { get; set; }

        /// <summary>
        /// 地上デジタル放送受信可能チャンネルリスト
        /// </summary>
        [DataMember]
        public GenerationHolder dtvChannelList { get; set; }

        /// <summary>
        /// BS放送受信可能チャンネル情報リスト
        /// </summary>
        [DataMember]
        public GenerationHolder bsChannelList { get; set; }

        /// <summary>
        /// CS放送受信可能チャンネル情報リスト
        /// </summary>
        [DataMember]
        public GenerationHolder csChannelList { get; set; }

        /// <summary>
        /// 番組予約情報リスト
        /// </summary>
        [DataMember]
        public GenerationHolder tvTimerList { get; set; }

        /// <summary>
        /// 録画番組情報リスト
        /// </summary>
        [DataMember]
        public GenerationHolder recContentsList { get; set; }

        /// <summary>
        /// EMMメッセージ情報リスト
        /// </summary>
        [DataMember]
        public GenerationHolder EMMMail { get; set; }

        /// <summary>
        /// 掲示板情報CS1リスト
        /// </summary>
        [DataMember]
        public GenerationHolder boardListCS1 { get; set; }

        /// <summary>
        /// 掲示板情報CS2リスト
        /// </summary>
        [DataMember]
        public GenerationHolder boardListCS2 { get; set; }

        /// <summary>
        /// 掲示板詳細情報CS1リスト
        /// </summary>
        [DataMember]
        public GenerationHolder boardMessageCS1 { get; set; }

        /// <summary>
        /// 掲示板詳細情報CS2リスト
        /// </summary>
        [DataMember]
        public GenerationHolder boardMessageCS2 { get; set; }

        /// <summary>
        /// 録画番組NG情報リスト
        /// </summary>
        [DataMember]
        public GenerationHolder recNgList { get; set; }

        /// <summary>
        /// 地上デジタル放送ロゴリストパス
        /// </summary>
        [DataMember]
        public GenerationHolder dtvChannelLogo { get; set; }

        /// <summary>
        /// BS放送ロゴリストパス
        /// </summary>
        [DataMember]
        public GenerationHolder bsChannelLogo { get; set; }

        /// <summary>
        /// CS放送ロゴリストパス
        /// </summary>
        [DataMember]
        public GenerationHolder csChannelLogo { get; set; }
    }
}
