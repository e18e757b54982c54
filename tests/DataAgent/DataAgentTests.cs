using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Stubs.Recorder;
using Xunit;
using Record = Obrinix.Common.Record;

namespace Obrinix.Tests.DataAgent
{
    public class DataAgentTests
    {
        public DataAgentTests()
        {
            TestFolders.Use();
            // No UI thread here: what the agents post to the UI context runs at once. All the
            // hooks are set: with no synchronous one, a call waits on its own thread's dispatcher,
            // which under Mono never returns (the box status checker an earlier test started hung).
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void Finder_FindsRecorder_AndDeviceListsItsTitlesAndChannels()
        {
            using (RecorderServer.Start())
            {
                IPxDeviceFinder finder = PxDeviceFinderFactory.DeviceFinder;
                IPxDevice recorder = null;
                var found = new ManualResetEventSlim();
                EventHandler<AsyncEventWithDataArgs<IPxDevice>> onUpdated = (s, e) =>
                {
                    if (e.Data != null && e.Data.IsDMS && e.Data.Udn.Contains("5f1c0a2e"))
                    {
                        recorder = e.Data;
                        found.Set();
                    }
                };
                finder.Updated += onUpdated;
                try
                {
                    // Off xunit's own task scheduler: the finder starts its search with Task.Factory.
                    Task.Run(() => finder.StartAsyncFind(null)).Wait();
                    Assert.True(found.Wait(TimeSpan.FromSeconds(30)), "recorder not found");
                }
                finally
                {
                    finder.Updated -= onUpdated;
                    finder.CancelAsyncFind();
                }

                var titles = new List<Record>();
                recorder.GetTitleList(false, list => titles.AddRange(list));
                Assert.Contains(titles, r => r.title == "Mystery Drama #4");

                List<Channel> channels = recorder.GetChannelList(false, BroadcastingType.TD);
                Assert.Contains(channels, c => c.channelNumber == 11 && c.serviceName == "Standin One");
            }
        }

        /// <summary>
        /// Obrinix.Data.Agent's local device over a new local store holding one recording, file a.ts, described by
        /// the content element's inner XML.
        /// </summary>
        static IPxDevice LocalDeviceWith(string content)
        {
            string storage = Path.Combine(Path.GetTempPath(), "obrinix-tests", Guid.NewGuid().ToString("N"), "Storage");
            Directory.CreateDirectory(storage);
            Environment.SetEnvironmentVariable("OBRINIX_DMX_DATA", Path.Combine(storage, "..", "dmx"));
            Environment.SetEnvironmentVariable("OBRINIX_LOCAL_STORAGE", storage);
            File.WriteAllBytes(Path.Combine(storage, "a.ts"), new byte[188 * 10]);
            File.WriteAllText(Path.Combine(storage, "contents.xml"), "<contents><content id=\"L1\">" + content + "<file>a.ts</file>" +
                "<protocolInfo>http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_JP_T</protocolInfo><duration>0:30:00.000</duration></content></contents>");
            return PxDeviceFinderFactory.DeviceFinder.CreateLocalDevice();
        }

        [Fact]
        public void LocalDevice_ListsRenamesAndDeletesContents()
        {
            IPxDevice local = LocalDeviceWith("<title>Old Name</title><date>2025-01-03T20:00:00+09:00</date>");
            Record title = local.GetTitleList(false).Single();
            Assert.Equal("Old Name", title.title);

            local.ModifySync(new TitleModifyRequest(title, "New Name", 0, 1, false, false));
            Assert.Equal("New Name", local.GetTitleList(false).Single().title);

            var deleted = new ManualResetEventSlim();
            Obrinix.Common.Setting.WebApi.TitleDeleteResponse response = null;
            local.DeleteAsync(title, null, e => { response = e.Data; deleted.Set(); }, p => { });
            Assert.True(deleted.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0, response.errorcode);
            Assert.Empty(local.GetTitleList(false));
        }

        /// <summary>
        /// A PC recording stored as ARIB_BS is listed as BS (the SDK stand-in's one BS type, which
        /// Obrinix.Data.Agent reads as BS for the PC's own titles).
        /// </summary>
        [Fact]
        public void LocalDevice_ListsABsTitleAsBs()
        {
            IPxDevice local = LocalDeviceWith("<title>BS Title</title><objectType>ARIB_BS</objectType>");

            Assert.Equal((int)BroadcastingType.BS, local.GetTitleList(false).Single().broadcastingType);
        }

        [Fact]
        public void DtcpIpKeyDownload_IsRefused()
        {
            IKeyAgent agent = PxVideoPlayerManager.Instance.CreateKeyAgent();
            var done = new ManualResetEventSlim();
            AsyncEventWithNoDataArgs result = null;
            agent.DownloadCompleted += (s, e) => { result = e; done.Set(); };
            agent.DownloadKeyAsync(null);
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.NotNull(result.Error);
            Assert.False(agent.HasKey);
        }

        /// <summary>
        /// The volume set (0 to 10000) reads back as it was set, not as the SDK's logarithmic value.
        /// The player makes its output controller from the SDK's preview device, as here (its
        /// Initialize needs a WPF panel).
        /// </summary>
        [Fact]
        public void PlayerOutput_ReadsBackTheVolumeSet()
        {
            uint id;
            Pixela.DMx.IOutputControl device;
            Pixela.DMx.IContentPlayControl play;
            Pixela.DMx.SdkRoot.Initialize(null, new Pixela.DMx.InitParameter()).GetIDeviceControl().CreatePreviewDevice(out id, new Pixela.DMx.OutputParameter(IntPtr.Zero), 1000, out device, out play);
            IOutputController output = new PxVideoPlayerOutputController(device);
            output.Volume = 100;
            Assert.True(SpinWait.SpinUntil(() => device.GetAudioOutputParameter().Volume != 0, TimeSpan.FromSeconds(30)));
            Assert.Equal(100, output.Volume);
        }
    }
}
