// Stand-in for the screen-capture switch: the panels that show protected video (TV, WB) turn screen
// capture off and every other panel turns it back on. Blocking capture is the operating system's
// work; this holds the state the plugin manager sets.
namespace Obrinix.UIPluginManager
{
    public class PrintScrManager
    {
        private static readonly PrintScrManager _instance = new PrintScrManager();

        private bool _enabled = true;

        public static PrintScrManager GetInstance()
        {
            return _instance;
        }

        public void Enable(bool enable)
        {
            _enabled = enable;
        }
    }
}
