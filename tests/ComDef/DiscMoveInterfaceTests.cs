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

            var done = new ManualResetEventSlim();
            Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs> result = null;
            var processing = new List<string>();
            DiscMoveInterface.instance.ProcessingCPRM += (s, e) => processing.Add("CPRM");
            DiscMoveInterface.instance.ProcessingAACS += (s, e) => processing.Add("AACS");
            DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted += (s, e) => { result = e.Data; done.Set(); };
            try
            {
                DiscMoveInterface.instance.ACKeyDetectAndDownloadAsync(new List<Drive> { new Drive() }, true);

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no key result");
                Assert.Equal(DiscMoveInterface.ACKeyDetectAndDownloadResultEnum.Error, result.Item1);
                Assert.NotNull(result.Item2.Error);
                Assert.Equal(new[] { "CPRM" }, processing.ToArray());
            }
            finally
            {
                DiscMoveInterface.FreeInstance();
            }
        }
    }
}
