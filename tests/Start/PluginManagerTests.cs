using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.AppSettingPlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.Start
{
    /// <summary>
    /// The plugin manager as the start joins it: PluginManager.Instance loads the plugins beside
    /// the program, SetIUIPluginMgr hands them the manager, and the top window listens to
    /// OnSwitchPluginEvent (here a list stands in for the window's ShowPanel).
    /// Of the plugins in the test folder only the settings and schedule plugins can be created here (the schedule plugin laid out first, WpfHolders): the others
    /// hold a field of their view type (a UserControl), and no UIElement loads under Mono (Visual's
    /// field BitmapEffectStateField is of WindowsBase's UncommonField`1, which Mono's WindowsBase
    /// lacks); the video plugin's library does not load at all (ICollectionViewLiveShaping).
    /// </summary>
    public class PluginManagerTests
    {
        public PluginManagerTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        static PluginManager StartedManager(List<PLUGINID> shown)
        {
            var mgr = (PluginManager)PluginManager.Instance;
            Assert.Equal(VNTERRORCODE.SUCCEED, mgr.SetIUIPluginMgr());
            mgr.OnSwitchPluginEvent += shown.Add;
            return mgr;
        }

        /// <summary>
        /// The stand-in recorder registered and connected. TV opens only where a connected recorder
        /// plays live once a device search has completed: an earlier test's search may have, its
        /// recorder gone since (or timed out by the box status checker it left running).
        /// </summary>
        static void ConnectRecorder(RecorderServer server)
        {
            var recorder = StandInRecorder.Register(server);
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            Assert.True(System.Threading.SpinWait.SpinUntil(() => dm.IsConnected(recorder), TimeSpan.FromSeconds(30)), "recorder not connected");
        }

        /// <summary>A message for a plugin id reaches the loaded plugin of that id and brings its panel up.</summary>
        [Fact]
        public void SendMessageSync_ReachesThePluginWithThatId()
        {
            var shown = new List<PLUGINID>();
            var mgr = StartedManager(shown);
            try
            {
                // The settings plugin's own answer to an event it does not handle.
                Assert.Equal(VNTERRORCODE.NODEIVECIEDNOTFOUND, mgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_SETTING, null, EVENTID.EVENTID_CONST, PLUGINID.OBRINIX_PLUGIN_DEFAULT));
                Assert.Equal(new[] { PLUGINID.OBRINIX_PLUGIN_SETTING }, shown.ToArray());
            }
            finally
            {
                mgr.OnSwitchPluginEvent -= shown.Add;
            }
        }

        /// <summary>Home's search box sends its keyword to the local titles' list: the Video panel comes up.</summary>
        [Fact]
        public void SendMessageSync_HomesTitleSearchBringsUpTheVideoPanel()
        {
            var shown = new List<PLUGINID>();
            var mgr = StartedManager(shown);
            try
            {
                mgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_QUERYLOCALDATABASE, new object[] { "Travel" }, EVENTID.EVENTID_showklddedicatedpanel, PLUGINID.OBRINIX_PLUGIN_DEFAULT);

                Assert.Equal(new[] { PLUGINID.VIDEO }, shown.ToArray());
                Assert.Equal(PLUGINID.VIDEO, mgr.ActivePluginID);
            }
            finally
            {
                mgr.OnSwitchPluginEvent -= shown.Add;
            }
        }

        /// <summary>Home starts TV; PREVIOUS then goes back to Home.</summary>
        [Fact]
        public void SendMessageSync_PreviousGoesBackToThePanelBeforeTV()
        {
            using var server = RecorderServer.Start();
            ConnectRecorder(server);
            var shown = new List<PLUGINID>();
            var mgr = StartedManager(shown);
            try
            {
                mgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_TVPLAY, null, EVENTID.EVENTID_playtv, PLUGINID.OBRINIX_PLUGIN_HOME);
                mgr.SendMessageSync(PLUGINID.PREVIOUS, null, EVENTID.EVENTID_CONST);

                Assert.Equal(new[] { PLUGINID.TV, PLUGINID.HOME }, shown.ToArray());
                Assert.Equal(PLUGINID.HOME, mgr.ActivePluginID);
            }
            finally
            {
                mgr.OnSwitchPluginEvent -= shown.Add;
            }
        }

        /// <summary>
        /// The top window's navigation buttons enter their panels through the manager's switch
        /// (EVENTID_switchplugin, from the panel shown): each panel shown lights its own button, and
        /// PREVIOUS from TV goes back to the panel the navigation left.
        /// </summary>
        [Fact]
        public void NavigationButtons_EnterTheirPanels()
        {
            using var server = RecorderServer.Start();
            ConnectRecorder(server);
            var shown = new List<PLUGINID>();
            var mgr = StartedManager(shown);
            try
            {
                var buttons = new[] { enNaviBtn.EN_LPAGE_VIDEO, enNaviBtn.EN_LPAGE_SCHEDULE, enNaviBtn.EN_LPAGE_TV };
                foreach (var button in buttons)
                {
                    mgr.SendMessageSync(PLUGINAndenNaviBtnConverter.ToPLUGIN(button), null, EVENTID.EVENTID_switchplugin, mgr.ActivePluginID);
                }
                mgr.SendMessageSync(PLUGINID.PREVIOUS, null, EVENTID.EVENTID_CONST);

                Assert.Equal(new[] { PLUGINID.VIDEO, PLUGINID.SCHEDULE, PLUGINID.TV, PLUGINID.SCHEDULE }, shown.ToArray());
                Assert.Equal(buttons, shown.Take(3).Select(PLUGINAndenNaviBtnConverter.ToenNaviBtn).ToArray());
            }
            finally
            {
                mgr.OnSwitchPluginEvent -= shown.Add;
            }
        }

        /// <summary>
        /// With no panel named on the command line (the test host's args[1] is none of them), the
        /// start panel is the start page the app settings stored, where the main device has it: the
        /// guide (番組表) for a recorder with a guide.
        /// </summary>
        [Fact]
        public void GetStartUpPluginID_TakesTheStoredStartPage()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Find(server);
                // As the start lists the registered devices (App.LoadRegisteredDevices).
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                dm.SetMainDevice(recorder, false, false);
                ((DeviceManager)dm).SetDevicesOnStartup(null, new List<DeviceService> { recorder });
                // As the general sheet's start page is applied.
                new AppSettingViewModel(null).ApplySettings(null, new Dictionary<AppSettingCategoryID, object> { { AppSettingCategoryID.AppSet_AppStart, AppStartViewID.AppStart_ProgramTable } });

                Assert.Equal(PLUGINID.GUIDE, ((PluginManager)PluginManager.Instance).GetStartUpPluginID());
            }
        }
    }
}
