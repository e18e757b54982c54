using Obrinix.Common;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 番組表放送種別データクラス
    /// </summary>
    public class  EPGBroadcastingType
    {
        /// <summary>
        /// 放送種別名
        /// </summary>
        public string BroadcastingName { get; set; }

        /// <summary>
        /// DB放送種別
        /// </summary>
        public BroadcastingType BroadcastingType { get; set; }

        /// <summary>
        /// 番組表上の放送種別
        /// </summary>
        public  GuideBroadcastingType  GuideBroadcastingType { get; set; }
    }
}
