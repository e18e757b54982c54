namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Which chapter data RecordContentChpDataRequest asks for (its first number).
    /// </summary>
    internal enum RecordContentToGetChapterType
    {
        Meta = 0,
    }

    /// <summary>
    /// Which stream of a recording the chapter data belongs to (the request's second number).
    /// </summary>
    internal enum RecordingContentType
    {
        Main = 0,
    }
}
