using System;
using System.Linq;
using System.Threading;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Stubs.Recorder;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    /// <summary>
    /// The requests Obrinix.Presentation.DeviceSettingPlugin CsBoardSheet makes through Obrinix.Presentation.ComDef DeviceOperator for the CS notices (the sheet
    /// itself builds its view, which Mono can't load).
    /// </summary>
    public class CsBoardTests
    {
        public CsBoardTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>
        /// The notices of the sheet's first CS network come back, and the message of one of them.
        /// </summary>
        [Fact]
        public void CsNotices_AndANoticesMessage_ComeBackFromTheRecorder()
        {
            using (var server = RecorderServer.Start())
            {
                var op = new DeviceOperator(StandInRecorder.Find(server));
                var done = new AutoResetEvent(false);
                object reply = null;
                op.CSBoardListGetUpdate += (s, e) => { reply = e.Data; done.Set(); };
                op.CSBoardMessageGetUpdate += (s, e) => { reply = e.Data; done.Set(); };

                op.CSBoardListGet(6);
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "no notices");
                var list = Assert.IsType<BoardListGetResponse>(reply);
                Assert.Equal(0, list.errorcode);
                Assert.Equal(new[] { "Channel line-up change", "Free viewing weekend" }, list.board.Select(b => b.title).ToArray());

                op.CSBoardMessageGet(6, list.board[1].informationId);
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "no message");
                var message = Assert.IsType<BoardMessageGetResponse>(reply);
                Assert.Equal(0, message.errorcode);
                Assert.Equal("All CS channels are free to view this weekend.", message.board.text);
                op.UnSetup();
            }
        }
    }
}
