namespace Obrinix.Common.Setting.WebApi
{
    using System.Runtime.Serialization;

    /// <summary>
    /// 録画用コンテンツ配信停止理由取得応答
    /// </summary>
    [Response(DataType.Json)]
    public class RecordedContentStopReasonGetResponse
    {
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
            public uint reason { get; set; }
        }

        /// <summary>
        /// DataMember sits above the doc comment here; it still applies to errorcode, because doc
        /// comments do not separate an attribute from its member.
        /// </summary>
        [DataMember]
        /// <summary>
        /// 取得結果
        /// </summary>
        public int errorcode { get; set; }

        /// <summary>
        /// 録画用ストリーム配信停止理由
        /// </summary>
        [DataMember]
        public ReasonHolder stopReason { get; set; }
    }
}
