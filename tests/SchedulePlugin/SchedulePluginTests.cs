using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SchedulePlugin;
using Obrinix.Stubs.Recorder;
using Obrinix.Tests.ComDef;
using Xunit;

namespace Obrinix.Tests.SchedulePlugin
{
    public class SchedulePluginTests
    {
        public SchedulePluginTests()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The plugin's model loads the recorder's failed recordings. (Its reservation list does not
        /// load here: each row, an ObrinixRecordingSchedule, sets Brushes.Transparent.)
        /// </summary>
        [Fact]
        public void SchedulePluginModelEx_LoadsTheRecordersFailedRecordings()
        {
            using (var server = RecorderServer.Start())
            {
                var ds = StandInRecorder.Register(server);
                var model = new SchedulePluginModelEx();
                var failed = new ManualResetEventSlim();
                model.FailRecordCollectComplete += (s, e) => failed.Set();
                Assert.Equal(VNTERRORCODE.OBRINIX_E_OK, model.SearchFailRecordList(ds));
                Assert.True(failed.Wait(TimeSpan.FromSeconds(30)), "failed-recording list not loaded");

                Assert.Equal(new[] { "Late Concert" }, model.FailRecordCollection.Select(r => r.FailRecord.title).ToArray());
            }
        }
    }
}
