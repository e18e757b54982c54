using System;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Presentation.InitializeSettingPlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.InitializeSetting
{
    public class InitializeSettingModelTests
    {
        public InitializeSettingModelTests()
        {
            TestFolders.Use();
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void DeviceBoxNameSet_NamesTheRecorderBeingRegistered()
        {
            using (var server = RecorderServer.Start())
            {
                var model = new InitializeSettingModel();
                var done = new ManualResetEventSlim();
                AsyncEventWithDataArgs<object> reply = null;
                model.DeviceBoxNameSetUpdate += (s, e) => { reply = e; done.Set(); };

                model.DeviceBoxNameSet(StandInRecorder.Find(server), "Study");

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no reply");
                Assert.Null(reply.Error);
                Assert.Equal("Study", (string)server.Status("boxNameGet")["name"]);
            }
        }
    }
}
