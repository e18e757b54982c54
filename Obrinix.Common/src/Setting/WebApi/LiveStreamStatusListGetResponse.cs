namespace Obrinix.Common.Setting.WebApi
{
    using System.Runtime.Serialization;

    /// <summary>
    /// ライブ映像状態取得応答
    /// </summary>
    [Response(DataType.Json)]
    public class LiveStreamStatusListGetResponse
    {
        /// <summary>
        /// ECM処理の受信結果格納用クラス
        /// </summary>
        [DataContract]
        public class EcmLastResponseCode
        {
            /// <summary>
            /// ECM処理の結果
            /// </summary>
            [DataMember]
            public int returnCode { get; set; }

            /// <summary>
            /// ステータスワード
            /// </summary>
            [DataMember]
            public int sw { get; set; }
        }

        /// <summary>
        /// 状態格納用クラス
        /// </summary>
        [DataContract]
        public class StatusHolder
        {
            /// <summary>
            /// 状態
            /// </summary>
            [DataMember]
            public int status { get; set; }
        }

        /// <summary>
        /// レート格納用クラス
        /// </summary>
        [DataContract]
        public class RateHolder
        {
            /// <summary>
            /// レート
            /// </summary>
            [DataMember]
            public int rate { get; set; }
        }

        /// <summary>
        /// 理由格納用クラス
        /// </summary>
        [DataContract]
        public class ReasonHolder
        {
            /// <summary>
            /// 理由
            /// </summary>
            [DataMember]
            public int reason { get; set; }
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
        /// TS信号状態
        /// </summary>
        [DataMember]
        public StatusHolder tsSignalStatus { get; set; }

        /// <summary>
        /// 選局結果状態
        /// </summary>
        [DataMember]
        public StatusHolder tunerLockStatus { get; set; }

        /// <summary>
        /// 電波強度状態
        /// </summary>
        [DataMember]
        public StatusHolder signalStrengthStatus { get; set; }

        /// <summary>
        /// ECM処理の受信結果
        /// </summary>
        [DataMember]
        public EcmLastResponseCode ECMLastResponseCode { get; set; }

        /// <summary>
        /// CAメッセージ
        /// </summary>
        [DataMember]
        public GenerationHolder CAMsg { get; set; }

        /// <summary>
        /// EMMメッセージ
        /// </summary>
        [DataMember]
        public GenerationHolder EMMMsg { get; set; }

        /// <summary>
        /// 現在・次番組情報
        /// </summary>
        [DataMember]
        public GenerationHolder EIT_PF { get; set; }

        /// <summary>
        /// 視聴制限レート値
        /// </summary>
        [DataMember]
        public RateHolder parentalRate { get; set; }

        /// <summary>
        /// ライブ映像配信停止理由
        /// </summary>
        [DataMember]
        public ReasonHolder liveStreamingStopReason { get; set; }
    }
}
