using Obrinix.Common;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 番組表上の放送種別: the broadcast kinds the guide switches between. The kinds of the
    /// database keep BroadcastingType's numbers, since the guide casts one into the other; "all"
    /// stands apart. MYCHANNEL is the top bar's terrestrial entry (BroadcastingType.City), whose
    /// grid and channels the guide keeps under TD.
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
        MYCHANNEL = TD,
        ALL = 2001,
    }
}
