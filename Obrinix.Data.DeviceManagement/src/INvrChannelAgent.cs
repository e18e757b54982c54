namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Channel agent that talks to the recorder's Web API; DlnaAgentBase holds it as its web agent.
    /// </summary>
    internal interface INvrChannelAgent : IChannelAgent, IAgentCommon
    {
    }
}
