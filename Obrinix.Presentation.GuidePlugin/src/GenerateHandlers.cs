namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>Builds the cells of one range of channels.</summary>
    public delegate void GenerateEachItemHandler(EPGIndexRange indexrange);

    /// <summary>The delayed build of the visible cells.</summary>
    public delegate void GenerateHandler();
}
