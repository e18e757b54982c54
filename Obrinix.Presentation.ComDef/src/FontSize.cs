namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Font size of the programme lists (AppFontSize, stored in the settings).
    /// </summary>
    public enum FontSize
    {
        Normal = 0,
        FontSizeLarge,
        FontSizeLarger,
        FontSizeLarger1_5Lines,
        FontSizeLargest
    }
}
