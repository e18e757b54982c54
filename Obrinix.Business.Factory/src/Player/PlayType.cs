namespace Obrinix.Business.Player
{
    /// <summary>
    /// 再生の種別
    /// </summary>
    public enum PlayType
    {
        /// <summary>
        /// この PC で再生する
        /// </summary>
        DMP,

        /// <summary>
        /// レンダラーに再生させる
        /// </summary>
        DMC,
    }
}
