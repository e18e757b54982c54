namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Values of a recording's protectFlag.
    /// </summary>
    public enum ProtectFlag
    {
        PROTECT = 1,
    }
}
