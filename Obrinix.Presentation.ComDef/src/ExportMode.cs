namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// How a title is copied to the PC (HDDMoveSelectedMode, stored in the settings): in its
    /// recorded quality, or converted for DVD, BD or mobile use.
    /// </summary>
    public enum ExportMode
    {
        RecordingMode = 0,
        DVD,
        BD,
        MOBILE
    }
}
