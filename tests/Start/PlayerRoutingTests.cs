using System.Collections.Generic;
using System.Linq;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.Start
{
    /// <summary>
    /// What the plugin manager hands the player (the top window, which Mono can't create): each
    /// command it gets, with the array it gets.
    /// </summary>
    sealed class HandedToPlayer : IPlayController
    {
        public readonly List<KeyValuePair<EVENTID, object[]>> Commands = new List<KeyValuePair<EVENTID, object[]>>();

        public VNTERRORCODE SentPlayerCommandFromMgr(EVENTID eventId, ref object[] outVar)
        {
            Commands.Add(new KeyValuePair<EVENTID, object[]>(eventId, outVar));
            return VNTERRORCODE.DEFVNTERR_OK;
        }

        /// <summary>The plugin manager as the start joins it, with this as its player.</summary>
        public static PluginManager Join(HandedToPlayer player)
        {
            var mgr = (PluginManager)PluginManager.Instance;
            mgr.SetIUIPluginMgr();
            mgr.SetControllerValue(player);
            return mgr;
        }
    }

    public class PlayerRoutingTests
    {
        public PlayerRoutingTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// Home's and the Video list's requests to play recordings switch to the player (which
        /// shows the picture) and reach it with the recordings; back goes to the panel they came
        /// from. The recorder's record start reaches it as well.
        /// </summary>
        [Fact]
        public void PlayRequests_ReachThePlayer()
        {
            var player = new HandedToPlayer();
            var shown = new List<PLUGINID>();
            var mgr = HandedToPlayer.Join(player);
            mgr.OnSwitchPluginEvent += shown.Add;
            try
            {
                object[] ignored;
                // As HomePluginViewModel.OnVideoPlugin sends a recording.
                var home = new object[] { "recording" };
                mgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_VIDEPLAY, home, EVENTID.EVENTID_playvideo, PLUGINID.OBRINIX_PLUGIN_HOME);
                mgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_VIDEPLAY, home, out ignored, EVENTID.EVENTID_playvideo);
                // As VideoPluginViewModel.ContinuePlayVideo sends the list's selection.
                var list = new object[] { "first", "second" };
                mgr.SendMessageSync(PLUGINID.Video, list, EVENTID.VIDEO_CHANGE_TAKE, PLUGINID.Control);
                mgr.SendMassMessage(PLUGINID.Video, list, out ignored, EVENTID.VIDEO_CHANGE_TAKE);
                mgr.SendMessageSync(PLUGINID.PREVIOUS, null, EVENTID.EVENTID_CONST);
                // As the box status checker reports a recording start of the channel on air.
                var start = new object[] { "start" };
                mgr.SendMassMessage(PLUGINID.PLAYCONTROLLERPLUGIN, start, out ignored, EVENTID.EVENT_RECORD_START);

                Assert.Equal(new[] { PLUGINID.PLAYCONTROLLERPLUGIN, PLUGINID.PLAYCONTROLLERPLUGIN, PLUGINID.VIDEOPLUGIN }, shown.ToArray());
                Assert.Equal(new[] { EVENTID.EVENTID_playvideo, EVENTID.VIDEO_CHANGE_TAKE, EVENTID.TV_START_CMD, EVENTID.EVENT_RECORD_START }, player.Commands.Select(c => c.Key).ToArray());
                Assert.Same(home, player.Commands[0].Value);
                Assert.Same(list, player.Commands[1].Value);
                Assert.Same(start, player.Commands[3].Value);
            }
            finally
            {
                mgr.OnSwitchPluginEvent -= shown.Add;
            }
        }
    }
}
