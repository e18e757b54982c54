using System;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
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
    }
}
