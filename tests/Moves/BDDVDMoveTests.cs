using System;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.Moves
{
    // BDDVDMoveViewMode's SeeQVault key step (nsmKeyDownload) goes through the business layer's
    // player management, tested here.
    public class BDDVDMoveTests
    {
        [Fact]
        public void SeeQVaultKeyDownload_EndsInError_AndNoKeyIsHeld_WhenTheKeyServerRefuses()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();

            var players = BusinessFactoryGetter.Instance.PlayerManagement;
            var done = new ManualResetEventSlim();
            AsyncEventWithNoDataArgs result = null;
            EventHandler<AsyncEventWithNoDataArgs> completed = (s, e) => { result = e; done.Set(); };
            players.NsmDownloadCompleted += completed;
            try
            {
                players.DownloadNsmKeyAsync();

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no key download result");
                Assert.NotNull(result.Error);
                Assert.False(players.HasNsmKey);
            }
            finally
            {
                players.NsmDownloadCompleted -= completed;
            }
        }
    }
}
