using System;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Obrinix.Data.DeviceManagement;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class DeviceOperatorTests
    {
        public DeviceOperatorTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void DeviceNameSet_RenamesTheRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var op = new DeviceOperator(StandInRecorder.Find(server));
                var done = new ManualResetEventSlim();
                AsyncEventWithDataArgs<object> reply = null;
                op.DeviceNameSetUpdate += (s, e) => { reply = e; done.Set(); };

                op.DeviceNameSet("Living room");

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no reply");
                Assert.Null(reply.Error);
                Assert.Equal("Living room", (string)server.Status("boxNameGet")["name"]);
                op.UnSetup();
            }
        }

        /// <summary>
        /// The device settings' HDD page (Obrinix.Presentation.DeviceSettingPlugin HDDInfoSheet) asks its operator for the HDD list,
        /// then each disk's information: the recorder's one disk comes back as internal
        /// (internalFlag 0, as Obrinix.Common HDDListGetResponse reads it, and as the page shows a disk
        /// under internal), so the page has no external disk, and its information is the
        /// internal disk's.
        /// </summary>
        [Fact]
        public void HDDList_ReadsTheRecordersDiskAsInternal()
        {
            using (var server = RecorderServer.Start())
            {
                var op = new DeviceOperator(StandInRecorder.Find(server));
                var done = new ManualResetEventSlim();
                AsyncEventWithDataArgs<object> reply = null;
                op.HDDListGetUpdate += (s, e) => { reply = e; done.Set(); };
                op.HDDListGet();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no HDD list");
                var disk = Assert.Single(((HDDListGetResponse)reply.Data).HDD);
                Assert.Equal(0, disk.internalFlag);

                done.Reset();
                op.HDDInfoGetUpdate += (s, e) => { reply = e; done.Set(); };
                op.HDDInfoGet(disk.id);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no HDD info");
                Assert.Equal("Internal HDD", ((HDDInfoGetResponse)reply.Data).HDD.name);
                op.UnSetup();
            }
        }
    }
}
