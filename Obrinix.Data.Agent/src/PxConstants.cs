namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Record.quality of a title moved to the PC from a BD recorder: an MPEG-4 AVC TS
    /// (QualityMode.BdrAVC) or the broadcast stream as it was (QualityMode.DR).
    /// </summary>
    internal static class ItemQuality
    {
        public const int BDRIP = (int)Obrinix.Common.QualityMode.BdrAVC;
        public const int BDROLD = (int)Obrinix.Common.QualityMode.DR;
    }

    /// <summary>
    /// Record.recordingFlag: whether the title is being recorded now.
    /// </summary>
    internal enum RecordingFlag : uint
    {
        NotRecording = 0,
        Recording = 1,
    }

    /// <summary>
    /// TitleDeleteResponse.errorcode of a failed delete of a local title; DeleteDMSError is the
    /// code the other title agents give any device failure.
    /// </summary>
    internal enum ErrorCode
    {
        DeleteProtected = 871,
        DeleteTimeOut = 872,
        DeleteClock = 873,
        DeleteKeyServer = 874,
        DeleteDMx = 875,
        DeleteDMSError = 878,
    }
}
