namespace Obrinix.Common
{
    /// <summary>
    /// THE NICO NICO Play状態
    /// </summary>
    public enum NicoNicoPlayStatus
    {
        /// <summary>
        /// 停止
        /// </summary>
        Stop = 0,
        /// <summary>
        /// 再生中
        /// </summary>
        Play = 1,

        STOP = Stop,

        PLAY = Play,
    }
}
