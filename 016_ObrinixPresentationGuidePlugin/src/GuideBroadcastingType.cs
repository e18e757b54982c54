using Obrinix.Common;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 番組表上の放送種別: the broadcast kinds the guide switches between. The kinds of the
    /// database keep BroadcastingType's numbers, since the guide casts one into the other; the
    /// my-channel list and "all" stand apart.
    /// </summary>
    public enum GuideBroadcastingType
    {
        TD = BroadcastingType.TD,
        BS = BroadcastingType.BS,
        CS = BroadcastingType.CS,
        CS12x = BroadcastingType.CS12x,
        TalleLix = BroadcastingType.TalleLix,
        CATV = BroadcastingType.CATV,
        STB = BroadcastingType.STB,
        Custom = BroadcastingType.Custom,
        MYCHANNEL = 2000,
        ALL = 2001,
    }
}
