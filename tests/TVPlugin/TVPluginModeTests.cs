using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.TVPlugin;
using Obrinix.Stubs.CommentService;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.TVPlugin
{
    /// <summary>
    /// What the TV plugin asks of the recorders, through its model: the channel it hands the player
    /// for Home's or the guide's play request, the TV bar's record button, the live comments of the
    /// channel. (The plugin itself holds its view, which Mono can't load.)
    /// </summary>
    public class TVPluginModeTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        public TVPluginModeTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>The recorder's first terrestrial channel, as the device manager lists it.</summary>
        static ChannelItem StandinOne(string deviceId)
        {
            return new ChannelItem(new Channel { serviceId = 1024, channelNumber = 11, serviceName = "Standin One", DeviceId = deviceId }, BroadcastingType.TD);
        }

        static void WaitUntil(Func<bool> done, string what)
        {
            Assert.True(SpinWait.SpinUntil(done, Wait), what);
        }

        /// <summary>
        /// A play request hands the player the channel with its stream. Once the recorder's channels
        /// are fetched (its Web API list, then its ContentDirectory's, which gives each its stream), a
        /// terrestrial and a BS channel asked without one play: the model hands on the recorder's
        /// channel, in which Obrinix.Data.Agent's player controller finds the live res to play, one that can't seek.
        /// </summary>
        [Fact]
        public void PlayRequest_IsTheChannelWithItsStream()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Register(server);
                var model = new TVPluginMode();
                var streamed = StandinOne(recorder.Properties.Id);
                streamed.channel.resVal1 = "http://127.0.0.1:64230/upnp/live/1024";
                Assert.Same(streamed, model.PlayableChannel(streamed));

                IChannelService channels = recorder.ChannelService;
                channels.Initialize();
                var fetched = new ManualResetEventSlim();
                channels.Completed += (s, e) => fetched.Set();
                UIPosts.OnUIThread(() => channels.UpdateAsync(true));
                Assert.True(fetched.Wait(Wait), "no channels");

                var bs = new ChannelItem(new Channel { serviceId = 101, channelNumber = 101, serviceName = "Standin BS", DeviceId = recorder.Properties.Id }, BroadcastingType.BS);
                foreach (var asked in new[] { StandinOne(recorder.Properties.Id), bs })
                {
                    ChannelItem playable = null;
                    WaitUntil(() => (playable = model.PlayableChannel(asked)) != null, asked.channel.serviceName + " has no stream");
                    Assert.Equal(asked.channel.serviceName, playable.channel.serviceName);
                    Pixela.DMx.Contents.Res res = PxUtility.GetResForPlayEx(playable.channel, ContentQuality.High, QualityMode.None);
                    Assert.Equal("http://127.0.0.1:64230/upnp/live/" + asked.channel.serviceId, res.Value);
                    Assert.False(PxVideoPlayerController.canSeek(res));
                }

                // At the next start, before the fetch ends, the channels are those the cache gives
                // back: their stream, no play object. The player finds the stream in them too.
                Channel cached = null;
                WaitUntil(() => (cached = CachedChannel(server, 1024)) != null, "the cache has no stream");
                Assert.Null(cached.PlayObject);
                Assert.Equal("http://127.0.0.1:64230/upnp/live/1024", PxUtility.GetResForPlayEx(cached, ContentQuality.High, QualityMode.None).Value);
            }
        }

        /// <summary>
        /// A channel with its stream as a new start's channel service of the recorder reads it from
        /// the cache (the last fetch saves it, and the saving ends after the fetch); null while the
        /// cache has none.
        /// </summary>
        static Channel CachedChannel(RecorderServer server, int serviceId)
        {
            IChannelService channels = StandInRecorder.Find(server).ChannelService;
            var loaded = new ManualResetEventSlim();
            channels.Loaded += (s, e) => { if (e.Data.Any(c => c.serviceId == serviceId)) loaded.Set(); };
            channels.Initialize();
            return loaded.Wait(TimeSpan.FromSeconds(5)) ? channels.GetCanPlayChannel(BroadcastingType.TD, serviceId) : null;
        }

        /// <summary>
        /// The TV bar's record button reserves the programme on air at the recorder, and the next
        /// press stops that recording there.
        /// </summary>
        [Fact]
        public void RecordButton_StartsAndStopsTheRecordingAtTheRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var recorder = StandInRecorder.Register(server);
                var model = new TVPluginMode();
                var channel = StandinOne(recorder.Properties.Id);
                var onAir = new EPGItem
                {
                    BroadcastingType = BroadcastingType.TD, ServiceId = 1024, EventId = 900, Title = "Live Now",
                    StartDate = DateTime.Now.AddMinutes(-10), Duration = TimeSpan.FromHours(1),
                };

                Assert.True(model.StartRecord(channel, onAir));
                WaitUntil(() => server.Reservations.Any(r => (string)r["title"] == "Live Now"), "recording not reserved");

                // The box status checker reloads the reservations when the recorder's list changes.
                var loaded = new ManualResetEventSlim();
                EventHandler<AsyncEventWithNoDataArgs> onLoaded = (s, e) => loaded.Set();
                recorder.RecordingScheduleService.Completed += onLoaded;
                UIPosts.OnUIThread(() => recorder.RecordingScheduleService.UpdateAsync());
                Assert.True(loaded.Wait(Wait), "no reservations");
                recorder.RecordingScheduleService.Completed -= onLoaded;

                Assert.True(model.StopRecord(channel));
                WaitUntil(() => server.Reservations.All(r => (string)r["title"] != "Live Now"), "recording not stopped");
            }
        }

        /// <summary>
        /// With the NicoNico setting on and the recorder's channel Obrinix.Data.EITCore set to the settings sheet's
        /// first comment channel (NHK総合, the service's "NHK 総合"), playing it turns the comments on
        /// for that comment channel and fetches the comment channels, which a first start has none of;
        /// when the player then starts the agent at once, before they have arrived, the feed of that
        /// channel arrives once they have; a switch of the comment channel while they are on starts
        /// the feed of the new one.
        /// </summary>
        [Fact]
        public void ChannelPlay_WithCommentsOn_StartsTheFeed()
        {
            using (CommentServer.Start())
            {
                var channel = StandinOne(null);
                AppSettingMgr settings = AppSettingMgr.GetInstance();
                settings.SetNicoNicoPlayerState(true);
                settings.SaveValueToDBSyn(new List<object>
                {
                    new AppNicoNicoChannelSetting
                    {
                        NNC = new Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>>
                        {
                            { BroadcastingType.TD, new Dictionary<int, NicoNicoChannelNumber> { { ChannelItem.ToThreeDigitBranchNumber(channel), NicoNicoChannelNumber.NHK総合 } } },
                        },
                    },
                });

                // Drawing a comment is WPF: what the agent posts to the UI is only kept.
                var posted = new ConcurrentQueue<Delegate>();
                TaskExtension.SetUIContestTaskScheduler(TaskScheduler.Default, (priority, method) => { posted.Enqueue(method); return null; }, (priority, method) => method.DynamicInvoke());
                var agent = (NicoNicoAgent)DataFactoryGetter.Instance.NicoNico;
                var comments = new ConcurrentQueue<string>();
                NicoNicoAgent.GetCommentEventHandle onComment = chat => comments.Enqueue(chat.comment);
                agent.GetCommentEvent += onComment;
                INicoNicoService nico = BusinessFactoryGetter.Instance.NicoNico;
                EventHandler<AsyncEventWithDataArgs<bool>> onEnabled = (s, e) => { if (e.Data) agent.start(null, nico.AppNicoChannelNumber); };
                try
                {
                    // As the program starts: no comment channels yet. The player starts the agent
                    // (nicoStart → Start) once the channel's picture buffers: here as soon as the fetch
                    // of the comment channels has begun, which empties the list first.
                    var none = new ObservableCollection<NicoChannel>();
                    none.CollectionChanged += (s, e) => { if (NotifyCollectionChangedAction.Reset == e.Action) agent.start(null, nico.AppNicoChannelNumber); };
                    nico.NicoChannelCollection = none;
                    new TVPluginMode().SetNicoNico(channel);

                    Assert.True(nico.IsEnabled);
                    Assert.Equal(1, nico.AppNicoChannelNumber);
                    WaitUntil(() => comments.Count >= 4, "comments not received");
                    Assert.Equal(3, nico.NicoChannelCollection.Count);
                    Assert.Equal("NHK 総合", nico.NicoChannelName);
                    Assert.Equal("good evening", comments.First());

                    // The TV bar's menu switches the comment channel while they are on (the top
                    // window's ShowNicoNicoChoice); the player's handler (nicoAgent_EnableChanged →
                    // nicoStart → Start) starts the feed of the chosen channel.
                    agent.EnableChanged += onEnabled;
                    nico.AppNicoChannelNumber = 4;
                    nico.IsEnabled = true;
                    WaitUntil(() => comments.Contains("weather looks fine"), "the new channel's comments not received");
                    Assert.Equal("Standin Four", nico.NicoChannelName);
                }
                finally
                {
                    agent.EnableChanged -= onEnabled;
                    agent.GetCommentEvent -= onComment;
                    agent.Disconnect();
                    settings.SetNicoNicoPlayerState(false);
                }
            }
        }
    }
}
