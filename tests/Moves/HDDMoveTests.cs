using System;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.HDDMovePlugin;
using Xunit;

namespace Obrinix.Tests.Moves
{
    // The move jobs themselves are in MoveJobsTests; this is the PC move's key download alone.
    public class HDDMoveTests
    {
        public HDDMoveTests()
        {
            TestFolders.Use();
            // The settings manager brings up the business and data layers once per process.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        // The PC move starts only while the DTCP-IP key is held (HDDMoveViewMode asks
        // HDDMoveTool.HasEffectiveDTLKKey and otherwise downloads the key through HDDMoveMode).
        [Fact]
        public void PcMove_KeyDownload_EndsInError_AndNoKeyIsHeld_WhenTheKeyServerRefuses()
        {
            var mode = new HDDMoveMode();
            var done = new ManualResetEventSlim();
            AsyncEventWithNoDataArgs result = null;
            mode.DownloadKeyComplete += (s, e) => { result = e; done.Set(); };

            mode.DownloadKeyAsync();

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no key download result");
            Assert.NotNull(result.Error);
            Assert.False(HDDMoveTool.HasEffectiveDTLKKey());
        }
    }
}
