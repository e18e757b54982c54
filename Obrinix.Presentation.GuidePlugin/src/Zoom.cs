namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Zoomデータ
    /// </summary>
    public class Zoom
    {
        /// <summary>
        /// ズーム値（表示名）
        /// </summary>
        public string ZoomRate {get; set;}

        /// <summary>
        /// 時刻縦幅（dp値）
        /// </summary>
        public double ZoomToHeight {get; set;}
    }
}
