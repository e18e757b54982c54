namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPG模式: the guide lists one day of all channels (ChannelMode) or one channel over the
    /// week (DateMode).
    /// </summary>
    public enum EPGMode
    {
        ChannelMode = 0,
        DateMode = 1,
    }
}
