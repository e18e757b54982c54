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
        /// Bytes per second (in KB) that a recording of the given quality takes: DR (and the
        /// recorder's AVC mode) and the 3x mode come from the device's table by broadcasting type
        /// and HD/SD, the long modes have fixed rates. Without a table the defaults are used.
        /// </summary>
        public static int SpecifyBitrate(DeviceType deviceType, Setting.WebApi.ReservedInfoBitrateGetResponse bitrateTable, BroadcastingType bct, int componentType, int quality)
        {
            var t = bitrateTable ?? new Setting.WebApi.ReservedInfoBitrateGetResponse();
            bool hd = IsHD(componentType);
            switch ((QualityMode)quality)
            {
                case QualityMode.DR:
                case QualityMode.BdrAVC:
                    if (bct == BroadcastingType.TD) return hd ? t.DTTBbitrateDRHD : t.DTTBbitrateDRSD;
                    if (bct == BroadcastingType.BS) return hd ? t.BSbitrateDRHD : t.BSbitrateDRSD;
                    return hd ? t.CSbitrateDRHD : t.CSbitrateDRSD;
                case QualityMode.Three:
                    if (bct == BroadcastingType.TD) return hd ? t.DTTBbitrateSRHD : t.DTTBbitrateSRSD;
                    if (bct == BroadcastingType.BS) return hd ? t.BSbitrateSRHD : t.BSbitrateSRSD;
                    return hd ? t.CSbitrateSRHD : t.CSbitrateSRSD;
                case QualityMode.XR: return t.XRbitrate;
                case QualityMode.XSR: return t.XSRbitrate;
                case QualityMode.SR: return t.SRbitrate;
                case QualityMode.LSR: return t.LSRbitrate;
                case QualityMode.LR: return t.LRbitrate;
                case QualityMode.ER: return t.ERbitrate;
                case QualityMode.EER: return t.EERbitrate;
                default: return 0;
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

    }
}
