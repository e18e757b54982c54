namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>The programme data (by date or by channel) of the guide is ready.</summary>
    public delegate void EPGDateCompleted();

    /// <summary>A reservation made from the guide came back with the recorder's error code.</summary>
    public delegate void ScheduleDateCompleted(int errorCode);
}
