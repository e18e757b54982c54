/*
 * Checks that the disc-move key check ends in Error, with an error set, when the key server
 * refuses, and that only the CPRM step is announced. The test subscribes to
 * DiscMoveInterface.instance's events first. It then lists the drives, waits for exactly one, runs
 * the key check on them and waits for the completion event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class DiscMoveInterfaceTests
    {
        [Fact]
        public void KeyCheck_EndsInError_WhenTheKeyServerRefuses()
        {
            TestFolders.Use();
            // The settings manager brings up the business and data layers once per process.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();

            // Subscribed before any call starts, so a completion raised early is not missed.
            var done = new ManualResetEventSlim();
            Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs> result = null;
            var processing = new List<string>();
            // Records each processing event in the order raised, so the final check sees which
            // steps started.
            DiscMoveInterface.instance.ProcessingCPRM += (s, e) => processing.Add("CPRM");
            DiscMoveInterface.instance.ProcessingAACS += (s, e) => processing.Add("AACS");
            DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted += (s, e) => { result = e.Data; done.Set(); };
            try
            {
                // The BD/DVD move lists the drives first (the stand-in has one) and checks the keys for them.
                var listed = new ManualResetEventSlim();
                DiscMoveInterface.instance.DriveEnumerated += (s, e) => listed.Set();
                DiscMoveInterface.instance.GetDrivesAsync();
                Assert.True(listed.Wait(TimeSpan.FromSeconds(30)), "no drives");
                // The key check below is run on this listed drive.
                Assert.Single(DiscMoveInterface.instance.Drives);

                DiscMoveInterface.instance.ACKeyDetectAndDownloadAsync(DiscMoveInterface.instance.Drives, true);

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no key result");
                Assert.Equal(DiscMoveInterface.ACKeyDetectAndDownloadResultEnum.Error, result.Item1);
                Assert.NotNull(result.Item2.Error);
                // Only CPRM was announced before the failure ended the check.
                Assert.Equal(new[] { "CPRM" }, processing.ToArray());
            }
            finally
            {
                // In finally, so the shared instance is freed even when a wait or assertion fails.
                DiscMoveInterface.FreeInstance();
            }
        }
    }
}
