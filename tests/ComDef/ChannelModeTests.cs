using System.Linq;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class ChannelModeTests
    {
        public ChannelModeTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The guide's channels (ALLTV) and Home's and the search list's channel play (AllService)
        /// ask for all channels: the recorder's channel list answers every broadcast type it has
        /// (TD, BS and CS), each under its own key. (The lists are read from a device of the test's
        /// own, whose channels are not loaded, as an earlier test may have loaded the registered
        /// one's: a row's logo is made through WPF's Dispatcher, which Mono lacks.)
        /// </summary>
        [Fact]
        public void GetAllChannelItem_AllTVAndAllService_AnswerEveryBroadcastType()
        {
            using (var server = RecorderServer.Start())
            {
                // Registered as the main device, whose broadcast types are the enabled ones.
                StandInRecorder.Register(server);
                var channels = new ChannelMgr(StandInRecorder.Find(server));
                foreach (var mode in new[] { GuideChannelMode.ALLTV, GuideChannelMode.AllService })
                {
                    Assert.Equal(new[] { BroadcastingType.TD, BroadcastingType.BS, BroadcastingType.CS }, channels.GetAllChannelItem(mode).Keys.ToArray());
                }
            }
        }
    }
}
