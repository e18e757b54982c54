using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Which channels a channel list holds. ChannelMgr.GetAllChannelItem reads every mode other
    /// than AllChannel and MyChannel as one BroadcastingType, so the single-type modes carry the
    /// BroadcastingType numbers and the others lie outside them.
    /// </summary>
    public enum GuideChannelMode
    {
        AllChannel = 0,
        All = AllChannel,
        ALL = AllChannel,
        TD = BroadcastingType.TD,
        BS = BroadcastingType.BS,
        CS = BroadcastingType.CS,
        CS12x = BroadcastingType.CS12x,
        TalleLix = BroadcastingType.TalleLix,
        Hikari = TalleLix,
        MyChannel = 1000,
        MyChannels = MyChannel,
        MyChannelMode = MyChannel,
        ALLTV = AllChannel,
        AllService = AllChannel,
        Radio = 1003,
        BS_CS,
        BS_CS_4K,
        Air1,
        Air2,
        Air3,
        Web,
        FirstNetTv_TV_RADIO = AllChannel,
        GuideChannelMode_None = 1011
    }
}
