namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Recording state of a programme (EpgItemStatusManager.GetEgpItemStatus). A reservation that
    /// wins its tuner is Reserved (high priority); one that loses is ReservedLowPriority.
    /// </summary>
    public enum EpgItemStatus
    {
        None = 0,
        Recording,
        Reserved_HighPrioty,
        Reserved = Reserved_HighPrioty,
        Reserved_LowPrioty,
        ReservedLowPriority = Reserved_LowPrioty
    }
}
