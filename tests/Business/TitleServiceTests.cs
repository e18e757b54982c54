using System;
using System.Linq;
using System.Threading;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.Business
{
    /// <summary>008 TitleService against the stand-in recorder: its Web API list and its ContentDirectory list.</summary>
    public class TitleServiceTests
    {
        public TitleServiceTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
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
                var titles = StandInRecorder.Find(server).TitleService;
                var done = new ManualResetEventSlim();
                titles.Completed += (s, e) => done.Set();
                titles.UpdateAsync();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no titles");
                Assert.True(SpinWait.SpinUntil(() => titles.Items.Any(r => r.PlayObject != null), TimeSpan.FromSeconds(30)), "no play object");
                foreach (var id in server.Titles.Select(t => (string)t["id"]))
                {
                    var title = Assert.Single(titles.Items, r => r.id == id);
                    Assert.Equal(id, title.xsrsId);
                    Assert.NotNull(title.PlayObject);
                }
            }
        }
    }
}
