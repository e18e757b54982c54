namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Value of tsSignalStatus in the recorder's live stream status (0 is a normal signal).
    /// </summary>
    public enum SignalStatus
    {
        NoSignal = 1
    }

    /// <summary>
    /// Value of tunerLockStatus in the recorder's live stream status.
    /// </summary>
    public enum TunerLockStatus
    {
        Lock = 1
    }
}
