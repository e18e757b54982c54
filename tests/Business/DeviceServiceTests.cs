/*
 * Checks two string keys that DeviceService builds for sorting device lists. DeviceStatusForSort,
 * under ordinal ordering, puts a registered device first, then an Nvr, then a PcDlna one.
 * IPAddressForSort puts an IPv4 address before an IPv6 one. Each DeviceService wraps a Body that
 * holds only a device type, an address and a registration flag.
 */
using System.Linq;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Xunit;

namespace Obrinix.Tests.Business
{
    public class DeviceServiceTests
    {
        /// <summary>
        /// Minimal IDeviceBody: every service and Device return null and UpdateProperties does
        /// nothing, so the only data it carries is the type, the address and IsRegistered.
        /// </summary>
        private class Body : IDeviceBody
        {
            public Body(DeviceType type, string ip, bool registered)
            {
                Properties = new DeviceInformation { DeviceType = type, IPAddress = ip };
                IsRegistered = registered;
            }
            public object Device { get { return null; } }
            public bool IsRegistered { get; set; }
            public DeviceInformation Properties { get; private set; }
            public IRecordingScheduleService RecordingScheduleService { get { return null; } }
            public ITitleService TitleService { get { return null; } }
            public IEpgService EpgService { get { return null; } }
            public IChannelLogoService ChannelLogoService { get { return null; } }
            public IThumbnailService ThumbnailService { get { return null; } }
            public IFailRecordingService FailRecordingService { get { return null; } }
            public IChannelService ChannelService { get { return null; } }
            public IPcMoveService PcMoveService { get { return null; } }
            public IUpdateFirmwareService UpdateFirmware { get { return null; } }
            public IChapterService ChapterService { get { return null; } }
            public IPassThroughAccess CreateConfigService() { return null; }
            public void UpdateProperties(DeviceInformation properties) { }
        }

        [Fact]
        public void SortKeys_PutRegisteredThenSupportedFirst_AndIPv4BeforeIPv6()
        {
            var pcDlna = new DeviceService(new Body(DeviceType.DeviceTypePcDlna, "192.168.0.2", false));
            var nvr = new DeviceService(new Body(DeviceType.Nvr, "192.168.0.3", false));
            var registered = new DeviceService(new Body(DeviceType.Bdr, "fe80::1", true));

            // Ordinal comparison orders the keys character by character, whatever the culture. The
            // input order differs from the expected one, so the assertion shows that the sort
            // moved them.
            var byStatus = new[] { pcDlna, nvr, registered }.OrderBy(d => d.DeviceStatusForSort, System.StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { registered, nvr, pcDlna }, byStatus);
            Assert.Equal("1:false:zNonSupport:DeviceTypePcDlna", pcDlna.DeviceStatusForSort);

            Assert.Equal("0000:c0a80002", pcDlna.IPAddressForSort);
            // The Nvr's IPv4 key must compare below the registered device's key for fe80::1.
            Assert.True(string.CompareOrdinal(nvr.IPAddressForSort, registered.IPAddressForSort) < 0);
        }
    }
}
