using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Helpers and process-wide values shared by every layer.
    /// </summary>
    public static class OBRINIXUtil
    {
        /// <summary>
        /// The culture the program formats and parses with, whatever the PC is set to.
        /// </summary>
        public static readonly CultureInfo CultureInfoJaJp = new CultureInfo("ja-JP");

        /// <summary>
        /// Counts the content-directory browses running at once; callers hold the lock object while
        /// they change it.
        /// </summary>
        public static readonly object lockObjOfNumberOfRunningGetChildren = new object();
        public static int NumberOfRunningGetChildren;

        /// <summary>
        /// Pool threads don't inherit the UI thread's culture, so each worker sets it first.
        /// </summary>
        public static void SetCurrentThreadCultureInfo()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfoJaJp;
            Thread.CurrentThread.CurrentUICulture = CultureInfoJaJp;
        }

        /// <summary>
        /// The form of a text used to compare or search it: full-width letters, digits and
        /// half-width kana folded to one width (NFKC), and upper case folded to lower.
        /// </summary>
        public static string GetEqualityString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return text.Normalize(NormalizationForm.FormKC).ToLowerInvariant();
        }

        /// <summary>
        /// Whether the viewing-age limit is on; schedules and failed recordings whose parental
        /// rate reaches LimitAge then hide their descriptions.
        /// </summary>
        public static bool LimitAgeEnabled;

        /// <summary>
        /// The viewing-age limit (0 = none).
        /// </summary>
        public static int LimitAge;

        /// <summary>
        /// Whether a video component type is HD: 1080i (0xB1, 0xB3, 0xB4) and 720p (0xC1, 0xC3,
        /// 0xC4), the values the recorder's schedule agent counts as HD.
        /// </summary>
        public static bool IsHD(int componentType)
        {
            switch (componentType)
            {
                case 177:
                case 179:
                case 180:
                case 193:
                case 195:
                case 196:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Whether a title is the recording of a schedule: same device, channel and broadcast
        /// type, and the same programme (event id), or the same start time for a schedule made
        /// by time (event id 0).
        /// </summary>
        public static bool IsPair(RecordingSchedule rs, Record r)
        {
            if (rs == null || r == null)
            {
                return false;
            }

            if (rs.DeviceId != r.DeviceId || rs.serviceId != r.serviceId || rs.broadcastingType != r.broadcastingType)
            {
                return false;
            }

            return rs.eventId != 0 ? rs.eventId == r.eventId : rs.startDateTime == r.startDateTime;
        }

        /// <summary>
        /// Id of the main device, kept here so layers without the device manager can find its
        /// data folder (Devices\&lt;id&gt;).
        /// </summary>
        public static string MainDeviceId { get; set; }

        /// <summary>
        /// Every broadcasting type a device can carry, in the order the device tables use.
        /// </summary>
        public static readonly BroadcastingType[] AllBctTbl =
        {
            BroadcastingType.TD, BroadcastingType.BS, BroadcastingType.CS, BroadcastingType.CS12x, BroadcastingType.TalleLix
        };

        /// <summary>
        /// Version text of the running program (x.x.x.x).
        /// </summary>
        public static string ObrinixVersionTxt
        {
            get
            {
                var asm = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(OBRINIXUtil).Assembly;
                return asm.GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Puts the start-up panels the devices allow (TV, GUIDE, VIDEO, SCHEDULE; the names the
        /// program takes as its first argument) in the task bar's jump list.
        /// </summary>
        public static void CreateJumplist(IsEnabledGlobalFunc func)
        {
            var app = System.Windows.Application.Current;
            if (app == null || func == null)
            {
                return;
            }
            app.Dispatcher.BeginInvoke(new Action(() =>
            {
                var exe = System.Reflection.Assembly.GetEntryAssembly()?.Location;
                var list = new System.Windows.Shell.JumpList();
                foreach (var panel in new[] { "TV", func.guide ? "GUIDE" : null, "VIDEO", func.schedule ? "SCHEDULE" : null })
                {
                    if (panel != null)
                    {
                        list.JumpItems.Add(new System.Windows.Shell.JumpTask { Title = panel, Arguments = panel, ApplicationPath = exe });
                    }
                }
                System.Windows.Shell.JumpList.SetJumpList(app, list);
            }));
        }

        /// <summary>
        /// Horizontal dots per inch of the screen; 0 where it can't be read.
        /// </summary>
        public static double DpiX
        {
            get
            {
                if (dpiX < 0)
                {
                    dpiX = 0;
                    try
                    {
                        IntPtr dc = GetDC(IntPtr.Zero);
                        if (dc != IntPtr.Zero)
                        {
                            dpiX = GetDeviceCaps(dc, LOGPIXELSX);
                            ReleaseDC(IntPtr.Zero, dc);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return dpiX;
            }
        }
        private static double dpiX = -1;
        private const int LOGPIXELSX = 88;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        /// <summary>
        /// True while the program shows its small (mini) window.
        /// </summary>
        public static bool IsMiniMode { get; set; }

        /// <summary>
        /// Buffer the player gives a live channel's stream, in MB.
        /// </summary>
        public static uint LiveStreamDataBufferSizeMB = 8;

        /// <summary>
        /// The area id the channel metadata service matches CATV providers by (set by the
        /// presentation layer; null until then).
        /// </summary>
        public static string AreaIdString { get; set; }

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC as a UTC DateTime.
        /// </summary>
        public static DateTime UnixTimeToDateTime(long unixTime)
        {
            return UnixEpoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// A DateTime (local unless its Kind says UTC) as seconds since 1970-01-01 UTC.
        /// </summary>
        public static long DateTimeToUnixTime(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// The recording bitrate for a broadcast type, component type and quality, read from the
        /// recorder's bitrate table (its defaults when none was fetched): terrestrial, BS, or CS
        /// (every other type) rates; HD by IsHD(componentType); DR for quality 100, SR otherwise.
        /// An Nvr also records the mobile stream, so its mobile bitrate is added, as the Nvr
        /// schedule agent does.
        /// </summary>
        public static int SpecifyBitrate(DeviceType deviceType, Obrinix.Common.Setting.WebApi.ReservedInfoBitrateGetResponse bitrateTable, BroadcastingType broadcastingType, int componentType, int quality)
        {
            var table = bitrateTable ?? new Obrinix.Common.Setting.WebApi.ReservedInfoBitrateGetResponse();
            bool hd = IsHD(componentType);
            bool dr = quality == (int)QualityMode.DR;
            int bitrate;
            switch (broadcastingType)
            {
                case BroadcastingType.TD:
                    bitrate = hd ? (dr ? table.DTTBbitrateDRHD : table.DTTBbitrateSRHD) : (dr ? table.DTTBbitrateDRSD : table.DTTBbitrateSRSD);
                    break;
                case BroadcastingType.BS:
                    bitrate = hd ? (dr ? table.BSbitrateDRHD : table.BSbitrateSRHD) : (dr ? table.BSbitrateDRSD : table.BSbitrateSRSD);
                    break;
                default:
                    bitrate = hd ? (dr ? table.CSbitrateDRHD : table.CSbitrateSRHD) : (dr ? table.CSbitrateDRSD : table.CSbitrateSRSD);
                    break;
            }
            return deviceType == DeviceType.Nvr ? bitrate + table.mobileBitrate : bitrate;
        }

        /// <summary>
        /// GETs url and reads the JSON body as T (DataContractJsonSerializer). Transport and
        /// parse errors are thrown to the caller.
        /// </summary>
        public static T HttpJsonGetRequest<T>(string url, int timeoutMilliseconds) where T : class
        {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = timeoutMilliseconds;
            using (var response = (System.Net.HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                var serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                return serializer.ReadObject(stream) as T;
            }
        }

        /// <summary>
        /// The statement that names the placeholder programme of an STB channel (the event-id 0
        /// row SetSTBEPGDummyData stores) after the channel; null for a channel without a title.
        /// The EPG database's Modify takes a statement text only, so the title goes in as a
        /// quoted literal and the numbers as numbers.
        /// </summary>
        public static string ToStbDummyDataModifySql(BroadcastingType broadcastingType, Channel channel)
        {
            if (channel == null || string.IsNullOrEmpty(channel.title))
            {
                return null;
            }
            return string.Format(CultureInfo.InvariantCulture,
                "UPDATE events SET short_event_name = '{0}' WHERE broadcasting_type = {1} AND service_id = {2} AND event_id = 0",
                channel.title.Replace("'", "''"), (int)broadcastingType, channel.serviceId);
        }

        /// <summary>
        /// The MAC address of this PC's first working network adapter (not loopback or tunnel),
        /// as "XX-XX-XX-XX-XX-XX"; empty when there is none.
        /// </summary>
        public static string GetMyComputerMACAddress()
        {
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up
                    || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback
                    || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                byte[] bytes = nic.GetPhysicalAddress().GetAddressBytes();
                if (bytes.Length == 0)
                {
                    continue;
                }
                return BitConverter.ToString(bytes);
            }
            return string.Empty;
        }

        /// <summary>
        /// The window a dialog is owned by when its caller names none: the program's main window.
        /// </summary>
        public static System.Windows.Window DefaultOrner
        {
            get { return System.Windows.Application.Current == null ? null : System.Windows.Application.Current.MainWindow; }
        }

        /// <summary>
        /// Whether the recorder made the schedule by itself (creator ids 1000, 1100 and 1200 on the
        /// BD recorder kinds), as Record.IsAutoScheduleRecord tells for a title.
        /// </summary>
        public static bool IsAutoSchedule(RecordingSchedule rs)
        {
            return rs != null
                && (rs.creatorId == 1000 || rs.creatorId == 1100 || rs.creatorId == 1200)
                && (rs.deviceType == DeviceType.Bdr || rs.deviceType == DeviceType.NonSupportBdr || rs.deviceType == DeviceType.NonSupportNetworkDms);
        }

        /// <summary>
        /// The broadcasting type after current in the device's table, back to the first after the
        /// last; the first where current is not in the table, current where the table is empty.
        /// </summary>
        public static BroadcastingType NextBct(BroadcastingType current, System.Collections.Generic.IList<BroadcastingType> bctTbl)
        {
            if ((null == bctTbl) || (0 == bctTbl.Count))
            {
                return current;
            }
            int index = bctTbl.IndexOf(current);
            return bctTbl[(index + 1) % bctTbl.Count];
        }
    }
}
