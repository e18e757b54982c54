using System;
using System.IO;
using System.Linq;
using Obrinix.Common;
using Obrinix.Data;
using Obrinix.Data.Agent;
using Xunit;

namespace Obrinix.Tests.DataAgent
{
    public class LocalTitleTypeTests
    {
        [Fact]
        public void LocalDevice_ListsABsTitleAsBs()
        {
            TestFolders.Use();
            TaskExtension.SetUIContestTaskScheduler(dis: (priority, method) => { method.DynamicInvoke(); return null; });
            string storage = Path.Combine(Path.GetTempPath(), "obrinix-tests", Guid.NewGuid().ToString("N"), "Storage");
            Directory.CreateDirectory(storage);
            Environment.SetEnvironmentVariable("OBRINIX_DMX_DATA", Path.Combine(storage, "..", "dmx"));
            Environment.SetEnvironmentVariable("OBRINIX_LOCAL_STORAGE", storage);
            File.WriteAllBytes(Path.Combine(storage, "b.ts"), new byte[188 * 10]);
            File.WriteAllText(Path.Combine(storage, "contents.xml"),
                "<contents><content id=\"L2\"><title>BS Title</title><file>b.ts</file><objectType>ARIB_BS</objectType>" +
                "<protocolInfo>http-get:*:video/mpeg:DLNA.ORG_PN=MPEG_TS_JP_T</protocolInfo><duration>0:30:00.000</duration></content></contents>");

            IPxDevice local = PxDeviceFinderFactory.DeviceFinder.CreateLocalDevice();

            Assert.Equal((int)BroadcastingType.BS, local.GetTitleList(false).Single().broadcastingType);
        }
    }
}
