namespace Obrinix.Common
{
    /// <summary>
    /// Values are explicit, so they stay stable if members are reordered; Null uses 99, leaving
    /// room after 7 for new kinds.
    /// </summary>
    public enum DeviceType
    {
        Local = 0,
        Nvr = 1,
        Bdr = 2,
        Renderer = 3,
        LocalDms = 4,
        NonSupportBdr = 5,
        NonSupportNetworkDms = 6,
        STB = 7,
        Null = 99,
        DeviceTypePcDlna = 8,
        DeviceTypePcRemocon = 9,
        DeviceTypeUnknown = 10
    }
}
