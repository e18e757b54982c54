namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// 録画画質 (the quality codes the reservation editor sends): Non is none chosen; HDDRAC0/1
    /// are the recorder's DR and three-times modes (100, 101, as QualityMode DR and Three); the
    /// BD recorder's AVC modes are 210 to 270 in steps of ten (the editor's "200 plus ten per
    /// step"); STD is the STB's one quality.
    /// </summary>
    public enum RecodingQuality
    {
        Non = -1,
        STD = 0,
        HDDRAC0 = 100,
        HDDRAC1 = 101,
        BDAVC_DRCC0 = 210,
        BDAVC_DRCC1 = 220,
        BDAVC_DRCC2 = 230,
        BDAVC_DRCC3 = 240,
        BDAVC_DRCC4 = 250,
        BDAVC_DRCC5 = 260,
        BDAVC_DRCC6 = 270,
    }
}
