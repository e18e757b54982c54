namespace Obrinix.Presentation.HDDMovePlugin
{
    // Quality codes (Record.quality) of recordings made in MPEG-2 and AVCHD modes, by bit rate and
    // picture size. HDDMoveMgr writes the high-rate ones as SD on a DVD export. The numbers are
    // this build's own: they only need to differ from each other and from the recorder's codes
    // (Obrinix.Common.QualityMode: 100, 101, 210-270, 500).

    public enum MPEG2QualityMode
    {
        MODE_50Mbps_FHD = 301,
        MODE_35Mbps_HD = 302,
        MODE_25Mbps_HD = 303,
        MODE_15Mbps_HD = 304,
        MODE_20Mbps_SD = 305,
        MODE_15Mbps_SD = 306,
        MODE_8Mbps_SD = 307,
    }

    public enum AVCHDQualityMode
    {
        MODE_17Mbps_FHD = 401,
        MODE_3Mbps_VGA = 402,
    }
}
