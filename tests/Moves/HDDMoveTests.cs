using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.HDDMovePlugin;
using Xunit;

namespace Obrinix.Tests.Moves
{
    // The move jobs themselves are in MoveJobsTests; this is the PC move's key download, and the
    // move and merge of the PC's recording folder (the app settings' hard disk change dialog).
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

        // The dialog's cancel cancels the running move, and the user then picks another folder.
        [Fact]
        public void FolderMove_CancelledThenStartedAgain_ReportsTheNewMoveOnce()
        {
            InOwnStore(root =>
            {
                var dirInterface = new LocalStorageDirChangeInterface();
                int completed = 0;
                dirInterface.SetLocalStorageDirAsyncCompleted += (s, e) => Interlocked.Increment(ref completed);

                Assert.True(dirInterface.StartSetLocalStorageDirAsync(Path.Combine(root, "A")));
                Assert.True(dirInterface.CancelMove());
                Assert.True(dirInterface.StartSetLocalStorageDirAsync(Path.Combine(root, "B")));

                Assert.True(SpinWait.SpinUntil(() => completed > 0, TimeSpan.FromSeconds(30)), "no completion");
                // A second report would follow at once, from the same completion.
                Thread.Sleep(500);
                Assert.Equal(1, completed);
            });
        }

        // The same for the merge of another recording folder into it.
        [Fact]
        public void FolderMerge_CancelledThenStartedAgain_ReportsTheNewMergeOnce()
        {
            InOwnStore(root =>
            {
                var dirInterface = new LocalStorageDirChangeInterface();
                int completed = 0;
                dirInterface.MergeLocalStorageDirAsyncCompleted += (s, e) => Interlocked.Increment(ref completed);
                string old = Titles(Path.Combine(root, "Old"));

                Assert.True(dirInterface.MergeSetLocalStorageDirAsync(old));
                Assert.True(dirInterface.CancelMerge());
                Assert.True(dirInterface.MergeSetLocalStorageDirAsync(old));

                Assert.True(SpinWait.SpinUntil(() => completed > 0, TimeSpan.FromSeconds(30)), "no completion");
                Thread.Sleep(500);
                Assert.Equal(1, completed);
            });
        }

        /// <summary>
        /// Runs job with the device SDK's data and the PC's recording folder (holding titles) in
        /// this test's own folder, and sets them back after it.
        /// </summary>
        static void InOwnStore(Action<string> job)
        {
            string root = ApplicationInformation.DataDirectoryPath;
            string dmx = Environment.GetEnvironmentVariable("OBRINIX_DMX_DATA");
            string store = Environment.GetEnvironmentVariable("OBRINIX_LOCAL_STORAGE");
            Environment.SetEnvironmentVariable("OBRINIX_DMX_DATA", Path.Combine(root, "dmx"));
            Environment.SetEnvironmentVariable("OBRINIX_LOCAL_STORAGE", Titles(Path.Combine(root, "Store")));
            try
            {
                job(root);
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBRINIX_DMX_DATA", dmx);
                Environment.SetEnvironmentVariable("OBRINIX_LOCAL_STORAGE", store);
            }
        }

        /// <summary>
        /// A recording folder listing enough titles that a move or merge of it is still running
        /// when it is cancelled.
        /// </summary>
        static string Titles(string dir)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "contents.xml"), "<contents>" +
                string.Concat(Enumerable.Range(0, 200).Select(i => "<content id=\"L" + i + "\"><file>" + i + ".ts</file></content>")) + "</contents>");
            return dir;
        }
    }
}
