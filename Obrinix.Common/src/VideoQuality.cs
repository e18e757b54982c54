namespace Obrinix.Common
{
    /// <summary>
    /// 映像品質。Auto はディスク書き込みのビットレート指定(0 = 書き込み側に任せる)、
    /// NRT は Record.quality の値(NRT コンテンツ)。
    /// </summary>
    public enum VideoQuality
    {
        /// <summary>
        /// ビットレート自動
        /// </summary>
        Auto = 0,

        /// <summary>
        /// NRT コンテンツ
        /// </summary>
        NRT = 900,
    }
}
