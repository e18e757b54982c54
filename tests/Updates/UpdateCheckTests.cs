using System;
using System.IO;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Stubs.UpdateServer;
using Xunit;

namespace Obrinix.Tests.Updates
{
    public class UpdateCheckTests
    {
        // The checks keep their cache under the fixed Windows path C:\OBRINIXApp\Data (the data
        // folder of a run), which the test run maps (MONO_IOMAP) to this folder under the working
        // folder; each test runs in a folder of its own, holding that folder.
        static string Folder { get { return Path.Combine(Environment.CurrentDirectory, "C:", "OBRINIXApp", "Data"); } }

        static void InFolder(Action test)
        {
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TestFolders.Use();
            Directory.CreateDirectory(Folder);
            try { test(); }
            finally { Environment.CurrentDirectory = old; }
        }

        static string Cache(string name)
        {
            string path = Path.Combine(Folder, name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        [Fact]
        public void AppUpdateCheck_FindsTheNewerVersion_AndKeepsItWhenTheServerIsGone()
        {
            InFolder(() =>
            {
                string url = UpdateServer.BaseUrl + "/app/setup.exe";
                string found;
                using (var server = UpdateServer.Start())
                {
                    server.SetAppUpdate("99.0.0.0", url);
                    Assert.True(CheckUpdateForSell.AppStartupCheckUpdate(out found));
                    Assert.Equal(url, found);
                    string cache = Cache("updateinfo.dat");
                    Assert.Contains("LatestVersion=99.0.0.0\r\nDownloadUrl=" + url + "\r\n", cache);
                    // Unchanged on the server (304): the cache file stays as it is.
                    Assert.True(CheckUpdateForSell.AppStartupCheckUpdate(out found));
                    Assert.Equal(cache, Cache("updateinfo.dat"));
                }
                // Without the server the kept information still tells of the update.
                Assert.True(CheckUpdateForSell.AppStartupCheckUpdate(out found));
                Assert.Equal(url, found);
            });
        }

        /// <summary>The kept notice's text and the date that follows it.</summary>
        static Tuple<string, DateTime> KeptNotice()
        {
            string[] kept = Cache("information.dat").Split(new[] { "Last-Modified=" }, StringSplitOptions.None);
            return Tuple.Create(kept[0], DateTime.Parse(kept[1]).ToUniversalTime());
        }

        [Fact]
        public void NoticeCheck_KeepsTheNotice_AndABlankNewerNoticeOnlyRefreshesTheDate()
        {
            InFolder(() =>
            {
                using (var server = UpdateServer.Start())
                {
                    server.SetNotice("Maintenance tonight\nfrom 2:00");
                    // A new notice is kept, then shown over the program's window; with no
                    // application running (none can under Mono) showing it throws.
                    Assert.ThrowsAny<Exception>(() => CheckNotification.Check());
                    Assert.Equal(Tuple.Create("Maintenance tonight\r\nfrom 2:00\r\n", server.LastModified("/NOCTURN/information.dat").Value), KeptNotice());
                    string kept = Cache("information.dat");

                    // Unchanged on the server (304): nothing is shown and the kept file stays.
                    CheckNotification.Check();
                    Assert.Equal(kept, Cache("information.dat"));

                    // A newer blank notice keeps the old text under the new date, and shows nothing.
                    server.SetNotice("");
                    CheckNotification.Check();
                    Assert.Equal(Tuple.Create("Maintenance tonight\r\nfrom 2:00\r\n", server.LastModified("/NOCTURN/information.dat").Value), KeptNotice());
                    Assert.NotEqual(kept, Cache("information.dat"));
                }
            });
        }

        [Fact]
        public void FirmwareInfo_ReadsVersionAndMessage()
        {
            using (var server = UpdateServer.Start())
            {
                server.SetFirmware("2.10", "http://127.0.0.1:64250/device/firmware.bin", "Fixes", "Agree?");
                var type = typeof(BusinessFactory).Assembly.GetType("Obrinix.Business.DeviceManagement.UpdateFirmwareService");
                var service = (IUpdateFirmwareService)Activator.CreateInstance(type, new object[] { null, null });
                UpdateInfoResponse info = null;
                UpdateMessageResponse message = null;
                var done = new ManualResetEventSlim();
                service.GetUpdateInfoAsyncCompleted += (s, e) => { info = e.Data; service.GetUpdateMessageAsync(info.messageUrl); };
                service.GetUpdateMessageAsyncCompleted += (s, e) => { message = e.Data; done.Set(); };
                service.GetUpdateInfoAsync();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal("2.10", info.version);
                Assert.Equal("Agree?", message.eula);
            }
        }
    }
}
