using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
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
        // The checks keep their cache under the fixed Windows path C:\OBRINIXApp\Data, which on
        // Linux is a file of that name in the working folder; each test runs in a folder of its own.
        static void InFolder(Action test)
        {
            string old = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TestFolders.Use();
            try { test(); }
            finally { Environment.CurrentDirectory = old; }
        }

        static string Cache(string name)
        {
            string path = @"C:\OBRINIXApp\Data\" + name;
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        [Fact]
        public void AppUpdateCheck_FindsTheNewerVersion_AndKeepsItWhenTheServerIsGone()
        {
            InFolder(() =>
            {
                string url = UpdateServer.BaseUrl + "/app/setup.exe";
                // The constructor looks the program's name up through 015's GetString, whose WPF
                // ResourceDictionary fields do not load under Mono; the startup check does not use it.
                var check = (CheckUpdateForSell)FormatterServices.GetUninitializedObject(typeof(CheckUpdateForSell));
                string found;
                using (var server = UpdateServer.Start())
                {
                    server.SetAppUpdate("99.0.0.0", url);
                    Assert.True(check.StartupCheckUpdate(out found));
                    Assert.Equal(url, found);
                    string cache = Cache("updateinfo.dat");
                    Assert.Contains("LatestVersion=99.0.0.0\r\nDownloadUrl=" + url + "\r\n", cache);
                    // Unchanged on the server (304): the cache file stays as it is.
                    Assert.True(check.StartupCheckUpdate(out found));
                    Assert.Equal(cache, Cache("updateinfo.dat"));
                }
                // Without the server the kept information still tells of the update.
                Assert.True(check.StartupCheckUpdate(out found));
                Assert.Equal(url, found);
            });
        }

        [Fact]
        public void NoticeCheck_KeepsTheNotice_AndABlankNewerNoticeOnlyRefreshesTheDate()
        {
            // Check() itself does not compile under Mono (its dialog branch names WPF's Application),
            // so the test takes its steps as Check takes them: local file, server, save.
            var check = new CheckNotification();
            Func<string, object[], object> step = (name, args) => typeof(CheckNotification)
                .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(check, args);
            Func<object, string, object> field = (info, name) => info.GetType().GetField(name).GetValue(info);
            InFolder(() =>
            {
                using (var server = UpdateServer.Start())
                {
                    server.SetNotice("Maintenance tonight\nfrom 2:00");
                    var local = step("getInformationFromLocalFile", new object[0]);
                    var fromServer = step("getInformationFromServer", new object[] { field(local, "LastModified") });
                    Assert.Equal(server.LastModified("/NOCTURN/information.dat").Value, ((DateTime)field(fromServer, "LastModified")).ToUniversalTime());
                    step("saveNotificationInfo", new[] { fromServer, local });
                    Assert.StartsWith("Maintenance tonight\r\nfrom 2:00\r\nLast-Modified=", Cache("information.dat"));

                    // Unchanged on the server (304): the server step keeps the local date and no text.
                    local = step("getInformationFromLocalFile", new object[0]);
                    Assert.Equal("Maintenance tonight\r\nfrom 2:00\r\n", field(local, "InformationText"));
                    fromServer = step("getInformationFromServer", new object[] { field(local, "LastModified") });
                    Assert.Equal(field(local, "LastModified"), field(fromServer, "LastModified"));
                    Assert.Null(field(fromServer, "InformationText"));

                    // A newer blank notice keeps the old text under the new date.
                    server.SetNotice("");
                    fromServer = step("getInformationFromServer", new object[] { field(local, "LastModified") });
                    Assert.NotEqual(field(local, "LastModified"), field(fromServer, "LastModified"));
                    step("saveNotificationInfo", new[] { fromServer, local });
                    local = step("getInformationFromLocalFile", new object[0]);
                    Assert.Equal("Maintenance tonight\r\nfrom 2:00\r\n", field(local, "InformationText"));
                    Assert.Equal(field(fromServer, "LastModified"), field(local, "LastModified"));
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
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("2.10", info.version);
                Assert.Equal("Agree?", message.eula);
            }
        }
    }
}
