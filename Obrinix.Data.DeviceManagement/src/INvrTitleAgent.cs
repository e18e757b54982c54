namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Title agent that talks to the recorder's Web API; DlnaAgentBase holds it as its web agent.
    /// </summary>
    internal interface INvrTitleAgent : ITitleAgent, IAgentCommon
    {
    }
}
