namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// MouseOver状態 of a programme cell.
    /// </summary>
    public enum MouseOver
    {
        No = 0,
        Yes = 1,
    }
}
