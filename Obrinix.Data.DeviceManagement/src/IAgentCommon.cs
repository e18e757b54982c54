namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// The part of an agent that DlnaAgentBase drives without knowing its data type: start, cancel
    /// and the busy state of a fetch.
    /// </summary>
    internal interface IAgentCommon
    {
        bool IsGetting { get; }
        void GetAsync();
        void CancelGetAsync();
    }
}
