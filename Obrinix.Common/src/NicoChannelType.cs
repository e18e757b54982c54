namespace Obrinix.Common
{
    /// <summary>
    /// THE NICO NICOチャンネルタイプ
    /// </summary>
    public enum NicoChannelType
    {
        /// <summary>
        /// テレビチャンネル
        /// </summary>
        TV = 1,
        /// <summary>
        /// BSチャンネル
        /// </summary>
        BS = 2,
        /// <summary>
        /// ラジオチャンネル
        /// </summary>
        RADIO = 3,

        SATELLITE = BS,

        TERRESTRIAL = TV,

        // Name Obrinix.Presentation.AppSettingPlugin uses.
        TELEVISION = TV,
    }
}
