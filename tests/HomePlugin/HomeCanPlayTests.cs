using System;
using System.Linq;
using System.Threading;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.TVPlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.HomePlugin
{
    /// <summary>
    /// Home's question before it plays a channel while the recorder records
    /// (HomePluginViewModel.CheckRecordState): the recording's id, from the box status checker the
    /// start runs. (Home's view model builds its view, and the TV plugin's answer to Home's next
    /// question reads its view's field, which Mono can't load; that answer is TVPluginMode's.)
    /// </summary>
    public class HomeCanPlayTests
    {
        public HomeCanPlayTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// While the recorder records a programme, the box status checker answers Home with the id
        /// of its reservation, so Home goes on to ask the TV plugin whether the channel can play.
        /// </summary>
        [Fact]
        public void RecordingQuestion_IsAnsweredWithTheRecordingsId()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Register(server);
                var onAir = new EPGItem
                {
                    BroadcastingType = BroadcastingType.TD, ServiceId = 1024, EventId = 900, Title = "Live Now",
                    StartDate = DateTime.Now.AddMinutes(-10), Duration = TimeSpan.FromHours(1),
                };
                var channel = new ChannelItem(new Channel { serviceId = 1024, channelNumber = 11, DeviceId = recorder.Properties.Id }, BroadcastingType.TD);
                Assert.True(new TVPluginMode().StartRecord(channel, onAir));
                Assert.True(SpinWait.SpinUntil(() => server.Reservations.Any(r => (string)r["title"] == "Live Now"), TimeSpan.FromSeconds(30)), "recording not reserved");
                string reservationId = (string)server.Reservations.First(r => (string)r["title"] == "Live Now")["id"];

                // As App starts it, for the registered recorders.
                ((PluginManager)PluginManager.Instance).StartBoxStatusCheck();

                object recordId = null;
                Assert.True(SpinWait.SpinUntil(() => BoxStatusChecker.Instance.GetProperty(recorder, StatusPropertyType.V_REC_ID, out recordId) == VNTERRORCODE.S_OK
                    && reservationId.Equals(recordId), TimeSpan.FromSeconds(30)), "no recording id");
            }
        }
    }
}
