namespace Obrinix.Data.DeviceManagement
{
    internal sealed partial class NvrTitleCacheAgent<T>
    {
        /// <summary>
        /// Attaches the handlers to the inner cache agent and, when given, to the cds agent.
        /// </summary>
        private void Setup()
        {
            cacheAgent.Loaded += cacheAgent_Loaded;
            cacheAgent.Saved += cacheAgent_Saved;

            if (cdsCacheAgent != null)
            {
                cdsCacheAgent.Updated += cdsCacheAgent_Updated;
                cdsCacheAgent.Completed += cdsCacheAgent_Completed;
            }
        }
    }
}
