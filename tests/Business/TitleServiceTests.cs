using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.Business
{
    /// <summary>Obrinix.Business.Factory TitleService against the stand-in recorder: its Web API list and its ContentDirectory list.</summary>
    public class TitleServiceTests
    {
        public TitleServiceTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>The recorder's titles once both lists (Web API, then ContentDirectory) are merged.</summary>
        static IList<Obrinix.Common.Record> Fetch(DeviceService recorder)
        {
            var titles = recorder.TitleService;
            var done = new ManualResetEventSlim();
            titles.Completed += (s, e) => done.Set();
            UIPosts.OnUIThread(() => titles.UpdateAsync());
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no titles");
            Assert.True(SpinWait.SpinUntil(() => titles.Items.Any(r => r.PlayObject != null), TimeSpan.FromSeconds(30)), "no play object");
            return titles.Items.ToList();
        }

        /// <summary>
        /// The Web API list (xsrsId) and the ContentDirectory list (play object) merge by the
        /// record's id into one title.
        /// </summary>
        [Fact]
        public void TitleService_HoldsEachRecordingOnce_WithItsXsrsIdAndPlayObject()
        {
            using (var server = RecorderServer.Start())
            {
                var titles = Fetch(StandInRecorder.Find(server));
                foreach (var id in server.Titles.Select(t => (string)t["id"]))
                {
                    var title = Assert.Single(titles, r => r.id == id);
                    Assert.Equal(id, title.xsrsId);
                    Assert.NotNull(title.PlayObject);
                }
            }
        }

        /// <summary>
        /// A recorder title goes through the branch of Obrinix.Presentation.ComDef ObrinixRecord.CanPlay (and CanMove, by
        /// the device's type) that reads resVal and the play object, and has what makes it Ready
        /// there: recording ended and an uncreated DTCP play object (the recorder's ContentDirectory
        /// gives no resVal). (ObrinixRecord is a WPF DependencyObject, which Mono can't create.)
        /// </summary>
        [Fact]
        public void RecorderTitle_HasWhatCanPlaysRecorderBranchReads()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Find(server);
                var title = Fetch(recorder).First(r => r.id == "1001");
                Assert.Equal(DeviceType.DeviceTypeDevice, title.deviceType);
                Assert.Equal(DeviceType.DeviceTypeDevice, recorder.Properties.DeviceType);
                Assert.Equal((int)RecordingFlag.EPG_RECORDING_STOPPED, title.recordingFlag);
                Assert.False(title.PlayObject.IsCreatedRes);
                Assert.True(title.PlayObject.IsDtcpRequired);
            }
        }

        /// <summary>
        /// A finished recording can seek: Obrinix.Data.Agent's player controller finds its res and judges it
        /// seekable (the bar's slider and skip buttons, its position and the pause keep-alive need it).
        /// </summary>
        [Fact]
        public void RecorderTitle_CanSeek()
        {
            using (var server = RecorderServer.Start())
            {
                var title = Fetch(StandInRecorder.Find(server)).First(r => r.id == "1001");
                Assert.True(Obrinix.Data.Agent.PxVideoPlayerController.canSeek(Obrinix.Data.Agent.PxUtility.GetResForPlayEx(title, ContentQuality.High, QualityMode.None)));
            }
        }
    }
}
