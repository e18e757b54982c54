namespace Obrinix.Common.Player
{
    /// <summary>
    /// 二カ国語
    /// </summary>
    public enum DualMono
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown,

        /// <summary>
        /// 左には主音声、右には副音声
        ///
        /// mono to mono
        /// </summary>
        Main,

        /// <summary>
        /// 左には副音声、右には主音声
        ///
        /// mono to mono
        /// </summary>
        Sub,

        /// <summary>
        /// 左右に音声がある場合、両方左で出す
        ///
        /// stereo
        /// </summary>
        MainMain,

        /// <summary>
        /// 左->左、右->右
        ///
        /// stereo
        /// </summary>
        MainSub,

        /// <summary>
        /// 左右に音声がある場合、両方右で出す
        ///
        /// stereo
        /// </summary>
        SubSub,

        MONO1 = Main,

        MONO2 = Sub,

        MONO1_MONO2 = MainSub,
    }
}
