using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.CommentService;
using Xunit;

namespace Obrinix.Tests.DataAgent
{
    public class NicoNicoAgentTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>What the agent posts to the UI context. Nothing runs it: drawing a comment is WPF.</summary>
        readonly ConcurrentQueue<Delegate> posted = new ConcurrentQueue<Delegate>();

        public NicoNicoAgentTests()
        {
            TestFolders.Use();
            // The settings manager creates the business and data factories once per process.
            AppSettingMgr.GetInstance();
            TaskExtension.SetUIContestTaskScheduler(TaskScheduler.Default, (priority, method) => { posted.Enqueue(method); return null; }, (priority, method) => method.DynamicInvoke());
        }

        [Fact]
        public void Agent_ReceivesTheCommentsOfTheChosenChannel()
        {
            // OBRINIX_COMMENT_SERVICE unset: the agent uses the service on 127.0.0.1:64240.
            using (CommentServer.Start())
            {
                INicoNicoAgent nico = DataFactoryGetter.Instance.NicoNico;
                var agent = (NicoNicoAgent)nico;
                var channels = new ObservableCollection<NicoChannel>();
                nico.NicoChannelCollection = channels;
                nico.NicoChannelName = "NHK 総合";
                nico.GetNicoChannels();
                // The list is filled, then each channel's filters; the BS channel comes last.
                Assert.True(SpinWait.SpinUntil(() => channels.Count == 3 && channels[2].FiltersDictionary.Count == 2, Wait), "channels not loaded");
                NicoChannel one = channels.Single(c => c.ChannelTitle == "NHK 総合");

                var comments = new ConcurrentQueue<string>();
                NicoNicoAgent.GetCommentEventHandle onComment = chat => comments.Enqueue(chat.comment);
                agent.GetCommentEvent += onComment;
                try
                {
                    agent.GetCurrentCommentInfo(one);
                    Assert.True(SpinWait.SpinUntil(() => comments.Count >= 4, Wait), "comments not received");
                    Assert.Equal(new[] { "good evening", "it starts", "no spoiler please", "what a goal" }, comments.ToArray());
                    // The agent itself passes them on to be drawn, all but the one with the channel's filtered word.
                    Assert.Equal(3, posted.Count);
                }
                finally
                {
                    agent.GetCommentEvent -= onComment;
                    agent.Disconnect();
                }
            }
        }

        /// <summary>
        /// A thread longer than one read (1024 bytes): some comments, and some of their characters, are split
        /// between two reads, and each arrives whole.
        /// </summary>
        [Fact]
        public void Agent_ReceivesCommentsSplitBetweenReads()
        {
            using (CommentServer server = CommentServer.Start())
            {
                // The first read ends inside the メ of "7番目の実況コメント".
                string[] said = Enumerable.Range(1, 20).Select(i => i + "番目の実況コメント").ToArray();
                foreach (string text in said) server.Say("jk4", 1000, "u-many", text);
                INicoNicoAgent nico = DataFactoryGetter.Instance.NicoNico;
                var agent = (NicoNicoAgent)nico;
                var channels = new ObservableCollection<NicoChannel>();
                nico.NicoChannelCollection = channels;
                nico.NicoChannelName = "Standin Four";
                nico.GetNicoChannels();
                Assert.True(SpinWait.SpinUntil(() => channels.Count == 3 && channels[2].FiltersDictionary.Count == 2, Wait), "channels not loaded");

                var comments = new ConcurrentQueue<string>();
                NicoNicoAgent.GetCommentEventHandle onComment = chat => comments.Enqueue(chat.comment);
                agent.GetCommentEvent += onComment;
                try
                {
                    agent.GetCurrentCommentInfo(channels.Single(c => c.ChannelTitle == "Standin Four"));
                    SpinWait.SpinUntil(() => comments.Count >= 22, TimeSpan.FromSeconds(5));
                    Assert.Equal(new[] { "weather looks fine", "rain tomorrow" }.Concat(said), comments.ToArray());
                }
                finally
                {
                    agent.GetCommentEvent -= onComment;
                    agent.Disconnect();
                }
            }
        }

        /// <summary>
        /// The message server refuses the connection: the agent reports the failure (HEADER_ERROR), as the
        /// log shows (its Notify event needs a WPF application).
        /// </summary>
        [Fact]
        public void Agent_ReportsAMessageServerThatRefusesTheConnection()
        {
            using (CommentServer server = CommentServer.Start())
            {
                server.StopMessageServer();
                INicoNicoAgent nico = DataFactoryGetter.Instance.NicoNico;
                var channels = new ObservableCollection<NicoChannel>();
                nico.NicoChannelCollection = channels;
                nico.GetNicoChannels();
                Assert.True(SpinWait.SpinUntil(() => channels.Count == 3 && channels[2].FiltersDictionary.Count == 2, Wait), "channels not loaded");

                ((NicoNicoAgent)nico).GetCurrentCommentInfo(channels[0]);
                string log = Path.Combine(ApplicationInformation.LogDirectory, LoggerManager.LogFileName);
                // Read with write sharing, so the logger can still append while the test reads.
                Func<string> read = () => { using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd(); };
                Assert.True(SpinWait.SpinUntil(() => read().Contains("[NicoNicoAgent] NicoNotify("), Wait), "the failure was not reported");
            }
        }
    }
}
