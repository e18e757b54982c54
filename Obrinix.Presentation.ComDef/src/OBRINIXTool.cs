using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Helpers of the screens: time conversion between the recorder's (Japan) time, the PC's time
    /// and the EPG database's text form, channel filters and order, search strings, the program's
    /// path, version and restart.
    /// </summary>
    public static partial class OBRINIXTool
    {
        /// <summary>Text form of times in the EPG database (Japan time).</summary>
        private const string DBTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly TimeSpan JapanOffset = TimeSpan.FromHours(9);

        #region product, program

        /// <summary>
        /// The product variant this build runs as: the appSettings value "ProductType" (a
        /// ProductType name), NONERELEASE when none is given.
        /// </summary>
        public static ProductType CurrentProduct
        {
            get
            {
                ProductType type;
                string value = ConfigurationManager.AppSettings["ProductType"];
                return Enum.TryParse(value, out type) ? type : ProductType.NONERELEASE;
            }
        }

        /// <summary>
        /// True while recordings are being moved to the PC.
        /// </summary>
        public static bool IsMoving
        {
            get
            {
                var move = BusinessFactoryGetter.Instance.PcMove;
                return move != null && move.IsMoving;
            }
        }

        /// <summary>
        /// Folder of the program (no trailing separator).
        /// </summary>
        public static string GetObrinixExecutePath()
        {
            var asm = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(OBRINIXTool).Assembly;
            return Path.GetDirectoryName(asm.Location);
        }

        /// <summary>
        /// Version of the program, x.x.x.x.
        /// </summary>
        public static bool GetVersionNumber(out string versionNumber)
        {
            versionNumber = OBRINIXUtil.ObrinixVersionTxt;
            return !string.IsNullOrEmpty(versionNumber);
        }

        /// <summary>
        /// Starts a new instance of the program; the caller closes this one.
        /// </summary>
        public static void RestartApp()
        {
            var asm = System.Reflection.Assembly.GetEntryAssembly();
            string exe = (asm != null) ? asm.Location : Process.GetCurrentProcess().MainModule.FileName;
            Process.Start(exe);
        }

        /// <summary>
        /// MAC address (aa:bb:cc:dd:ee:ff) of the adapter that holds the default gateway, empty
        /// when there is none.
        /// </summary>
        public static string GetPCMacAddress()
        {
            var nic = UpAdapters().FirstOrDefault(n => n.GetIPProperties().GatewayAddresses.Count > 0);
            return (nic != null) ? FormatMac(nic.GetPhysicalAddress()) : string.Empty;
        }

        /// <summary>
        /// MAC addresses of every adapter that is up, in the order the system lists them.
        /// </summary>
        public static List<string> GetPCAllMacAddress()
        {
            return UpAdapters().Select(n => FormatMac(n.GetPhysicalAddress())).Where(m => m.Length > 0).ToList();
        }

        private static IEnumerable<NetworkInterface> UpAdapters()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(n =>
                n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
        }

        private static string FormatMac(PhysicalAddress address)
        {
            return string.Join(":", address.GetAddressBytes().Select(b => b.ToString("x2")));
        }

        #endregion

        #region colours

        /// <summary>
        /// Colour channel of the dark theme for a light-theme channel value (its complement).
        /// </summary>
        public static byte ConvertColorFromThemeLightToDark(byte value)
        {
            return (byte)(0xFF - value);
        }

        #endregion

        #region time

        /// <summary>
        /// A recorder time text (ISO 8601, with or without offset) as the PC's local time;
        /// MinValue when it can't be read.
        /// </summary>
        public static DateTime ConvertToDateTime(string dateTime)
        {
            DateTime result;
            if (string.IsNullOrEmpty(dateTime)
                || !DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
            {
                return DateTime.MinValue;
            }
            return result;
        }

        /// <summary>
        /// PC local time to Japan time (UTC+9, no daylight saving).
        /// </summary>
        public static DateTime CovertDateTimeToJDataTime(DateTime localTime)
        {
            if (localTime == DateTime.MinValue || localTime == DateTime.MaxValue)
            {
                return localTime;
            }
            return DateTime.SpecifyKind(localTime.ToUniversalTime() + JapanOffset, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Same as CovertDateTimeToJDataTime.
        /// </summary>
        public static DateTime CoverLocalTimeToJTime(DateTime localTime)
        {
            return CovertDateTimeToJDataTime(localTime);
        }

        /// <summary>
        /// A Japan-time text (an offset in the text is honoured) as the PC's local time.
        /// </summary>
        public static DateTime CoverJTimeToLocalTime(string jTime)
        {
            DateTimeOffset offsetTime;
            if (string.IsNullOrEmpty(jTime))
            {
                return DateTime.MinValue;
            }
            if (Regex.IsMatch(jTime.Trim(), @"(Z|[+-]\d\d:?\d\d)$"))
            {
                return DateTimeOffset.TryParse(jTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out offsetTime)
                    ? offsetTime.LocalDateTime : DateTime.MinValue;
            }
            DateTime plain;
            if (!DateTime.TryParse(jTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out plain))
            {
                return DateTime.MinValue;
            }
            return new DateTimeOffset(DateTime.SpecifyKind(plain, DateTimeKind.Unspecified), JapanOffset).LocalDateTime;
        }

        /// <summary>
        /// Time in the EPG database's text form.
        /// </summary>
        public static string DateTimeToString(DateTime time)
        {
            return time.ToString(DBTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same form as DateTimeToString.
        /// </summary>
        public static string DateTimeToDBString(DateTime time)
        {
            return DateTimeToString(time);
        }

        /// <summary>
        /// The minute of the time in database form: its first second (start = true) or its last.
        /// </summary>
        public static string DateTimeToStringNoSecond(DateTime time, bool start)
        {
            return time.ToString(start ? "yyyy-MM-dd HH:mm:00" : "yyyy-MM-dd HH:mm:59", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A database time text in the form Convert.ToDateTime reads in any culture.
        /// </summary>
        public static string DBTimeToSystemTime(string dbTime)
        {
            DateTime time;
            if (DateTime.TryParseExact(dbTime, DBTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return time.ToString("s", CultureInfo.InvariantCulture);
            }
            return dbTime;
        }

        /// <summary>
        /// Seconds as h:mm:ss.
        /// </summary>
        public static string SecondFormatTime(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            return string.Format("{0}:{1:D2}:{2:D2}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
        }

        #endregion

        #region strings

        /// <summary>
        /// Width- and case-folded form used for every keyword comparison.
        /// </summary>
        public static string GetEqualityString(string text)
        {
            return OBRINIXUtil.GetEqualityString(text);
        }

        /// <summary>
        /// A keyword as it may stand inside a quoted SQL LIKE text.
        /// </summary>
        public static string GetChangeString(string keyword)
        {
            return (keyword ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Whether text holds word, compared in the folded form.
        /// </summary>
        public static bool IsContainsString(string text, object word)
        {
            string w = word as string;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(w))
            {
                return false;
            }
            return GetEqualityString(text).Contains(GetEqualityString(w));
        }

        /// <summary>
        /// Order of two words in the folded form; 0 when they are the same.
        /// </summary>
        public static int CompareString(string x, string y)
        {
            return string.CompareOrdinal(GetEqualityString(x), GetEqualityString(y));
        }

        /// <summary>
        /// Genres whose name holds the keyword: (major, -1) for a major genre, (major, minor) for
        /// a minor one.
        /// </summary>
        public static List<KeyValuePair<long, long>> GetGener(string keyword)
        {
            var list = new List<KeyValuePair<long, long>>();
            string key = GetEqualityString(keyword);
            if (key.Length == 0)
            {
                return list;
            }
            var table = Classification.GetInstance();
            foreach (var large in table.LargeClassification)
            {
                if (GetEqualityString(large.Value).Contains(key))
                {
                    list.Add(new KeyValuePair<long, long>(large.Key, -1));
                    continue;
                }
                Dictionary<long, string> middle;
                if (table.MiddleClassification.TryGetValue(large.Key, out middle))
                {
                    foreach (var item in middle)
                    {
                        if (GetEqualityString(item.Value).Contains(key))
                        {
                            list.Add(new KeyValuePair<long, long>(large.Key, item.Key));
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Words of a text (names, places, quoted titles) found by the description analyser.
        /// </summary>
        public static IList<string> Analyze(string text, ModeName name)
        {
            var words = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return words;
            }
            foreach (var w in BusinessFactoryGetter.Instance.DescriptionAnalyzer.Extract(text))
            {
                if (!string.IsNullOrEmpty(w.Keyword) && !words.Contains(w.Keyword))
                {
                    words.Add(w.Keyword);
                }
            }
            return words;
        }

        #endregion

        #region channels

        /// <summary>
        /// Service types shown as channels: television, temporary video and promotion video.
        /// </summary>
        public static bool IsValidChannel(int serviceType)
        {
            return serviceType == (int)ServiceType.Digital_television_service
                || serviceType == (int)ServiceType.Special_video_service
                || serviceType == (int)ServiceType.Promotion_video_service;
        }

        /// <summary>
        /// Channels shown when the user chose none: the valid ones, and for terrestrial only the
        /// first service of each physical channel (transport stream).
        /// </summary>
        public static List<Channel> FileChannel(IList<Channel> channels, BroadcastingType bct)
        {
            var list = new List<Channel>();
            if (channels == null)
            {
                return list;
            }
            var seenStreams = new HashSet<int>();
            foreach (var ch in channels.OrderBy(c => c, Comparer<Channel>.Create(SortChannel)))
            {
                if (!IsValidChannel(ch.serviceType))
                {
                    continue;
                }
                if (bct == BroadcastingType.TD && !seenStreams.Add(ch.transportStreamId))
                {
                    continue;
                }
                list.Add(ch);
            }
            return list;
        }

        /// <summary>
        /// My-channels when the user chose none: the channels shown by default.
        /// </summary>
        public static List<Channel> FileMyChannel(IList<Channel> channels, BroadcastingType bct)
        {
            return FileChannel(channels, bct);
        }

        /// <summary>
        /// Channel order: three-digit number, then branch number, then service id.
        /// </summary>
        public static int SortChannel(Channel x, Channel y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            int r = x.channelNumber.CompareTo(y.channelNumber);
            if (r == 0) r = x.branchNumber.CompareTo(y.branchNumber);
            if (r == 0) r = x.serviceId.CompareTo(y.serviceId);
            return r;
        }

        /// <summary>
        /// Channel number as shown: "012", or "007-2" with a branch number.
        /// </summary>
        public static string ConvertChannelNum(Channel channel)
        {
            if (channel == null)
            {
                return string.Empty;
            }
            return (channel.branchNumber != 0)
                ? string.Format("{0:D3}-{1}", channel.channelNumber, channel.branchNumber)
                : string.Format("{0:D3}", channel.channelNumber);
        }

        #endregion
    }
}
