namespace Obrinix.Presentation.TVPlugin
{
    /// <summary>
    /// Owns one PlayServicesManager, created with it and never replaced.
    /// </summary>
    public class TVPluginMode
    {
        private PlayServicesManager _PlaySevMgr;
        public PlayServicesManager PlaySevMgr
        {
            get { return _PlaySevMgr; }
        }
        public TVPluginMode()
        {
            _PlaySevMgr = new PlayServicesManager();    
        }
    }
}
