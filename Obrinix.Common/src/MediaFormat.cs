namespace Obrinix.Common
{
    /// <summary>
    /// 映像・音声記録フォーマットの種類
    /// </summary>
    public enum MediaFormat
    {
        /// <summary>
        /// DVDビデオレコーディング方式
        /// </summary>
        Dvdvr = 0,

        /// <summary>
        /// BDビデオフォーマット規準
        /// </summary>
        Bdav = 1
    }
}
