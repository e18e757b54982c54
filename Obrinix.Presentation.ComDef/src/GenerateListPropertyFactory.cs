/*
 * Turns recording and schedule fields such as flags, times, durations, sizes, device ids, quality
 * codes, copy counts, condition ids and genre codes into the visibilities, strings, image sources
 * and brushes that list rows display. Every member is static. The shared state that changes at run
 * time is the cached image fields, the device icon tables, the genre JPEG byte arrays and the
 * theme folder name, each filled on first request and kept for the life of the process.
 * Device-dependent methods fetch the device manager from ObrinixPCommonFactory on each call and
 * resolve the device by id before choosing a string or an icon. Device and genre icon paths take
 * their theme folder from the private themeModePath getter, which is fixed at its first read,
 * while the other image getters pick light or dark files only while their own cache field is still
 * empty.
 */
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Business;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.IO;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Static helpers that turn recording and schedule fields into list display values. Every image
    /// is loaded lazily into a static field on first access and reused afterwards. An image
    /// therefore keeps the theme that was active when it was first requested.
    /// </summary>
    public class GenerateListPropertyFactory
    {
        /// <summary>
        /// Shared by the visibility, lock and genre colour methods for their trace lines.
        /// GenerateQualityImage writes through ObrinixObservableCollectionExtension.logger instead.
        /// </summary>
        private static ILogger log = LoggerManager.Create(LoggerConfig.Cmdef);
        /// <summary>
        /// Cached by the DefaultImageSource getter. It is created once and not tied to the theme.
        /// </summary>
        private static BitmapImage _defaultImageSource = null;
        /// <summary>
        /// Classification key used when an item has no genre. It sits in the same key space as the
        /// top nibble that GenerateGenreColor extracts.
        /// </summary>
        private static long GENRE_OTHER = 0x000F;
        /// <summary>
        /// Default valid picture
        /// </summary>
        public static BitmapImage DefaultImageSource
        {
            get
            {
                // Null only before the first read. BeginInit and EndInit must bracket the
                // UriSource assignment, because a BitmapImage accepts its source only inside that
                // pair and starts loading at EndInit.
                if (_defaultImageSource == null)
                {
                    _defaultImageSource = new BitmapImage();
                    _defaultImageSource.BeginInit();
                    _defaultImageSource.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/thumbnail_videoDefault.png");
                    _defaultImageSource.EndInit();
                }
                // Every caller receives the same BitmapImage instance, so all rows that bind to it
                // share one image object instead of loading the file once per row.
                return _defaultImageSource;
            }
        }

        //---------------------------------------------------------------
        // Bitmap image path color theme name
        //---------------------------------------------------------------
        private const string lightThemePath = "UIPartsDictionary";
        /// <summary>
        /// themeModePath chooses one of these two folder names, and the device and genre formats
        /// below receive it as their {0} argument. The quality, copy count, lock, watch later and
        /// schedule getters embed the folder in full literals instead.
        /// </summary>
        private const string darkThemePath = "UIPartsDictionary_Dark";

        //---------------------------------------------------------------
        // Bitmap image path format
        //---------------------------------------------------------------
        private const string pcStorageIdImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/icon_device_pc{1}.png";
        /// <summary>
        /// Every device format takes the theme folder as {0} and a suffix as {1}, which
        /// getDeviceIcon fills with an empty string for slot 0 or "_n" for slot n. For example, the
        /// dark folder with slot 2 gives icon_device_nasne_2.png under
        /// UIPartsDictionary_Dark/VideoPlugin.
        /// </summary>
        private const string nvrStorageIdImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/icon_device_nasne{1}.png";
        /// <summary>
        /// This HDD format is shared: the Nvr, Bdr and Others branches of the storage icon methods
        /// all fill nvrHddStorageIdImage from it whenever their storage test selects the HDD icon.
        /// </summary>
        private const string nvrHddStorageIdImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/icon_device_hdd{1}.png";
        private const string bdrStorageIdImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/icon_device_bdr{1}.png";
        private const string stbStorageIdImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/icon_device_stb{1}.png";
        private const string dmsStorageIdImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/icon_device_dms{1}.png";
        /// <summary>
        /// {1:x} writes the index as lowercase hexadecimal, so genre index 10 loads
        /// thumbnail_genre_a.png and index 15 loads thumbnail_genre_f.png. Indexes 0 to 9 read the
        /// same in decimal and hex.
        /// </summary>
        private const string genreThumbnailImagePath = "pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/{0}/VideoPlugin/thumbnail_genre_{1:x}.png";
        //---------------------------------------------------------------

        //---------------------------------------------------------------
        // Cache bitmap image
        //---------------------------------------------------------------
        private static BitmapImage _qualityLongTimeImage = null;
        /// <summary>
        /// Each of these fields backs one quality getter below and stays null until that getter
        /// first runs. GenerateQualityImage reaches them only through the getters and never reads
        /// the fields directly.
        /// </summary>
        private static BitmapImage _qualityDRImage = null;
        private static BitmapImage _qualityThreeModeImage = null;
        private static BitmapImage _qualityBdrAvcModeImage = null;
        private static BitmapImage _qualityXRModeImage = null;
        private static BitmapImage _qualityXSRModeImage = null;
        private static BitmapImage _qualitySRModeImage = null;
        private static BitmapImage _qualityLSRModeImage = null;
        private static BitmapImage _qualityLRModeImage = null;
        private static BitmapImage _qualityERModeImage = null;
        private static BitmapImage _qualityEERModeImage = null;

        /// <summary>
        /// One slot per device index. Slot 0 is the unsuffixed icon and slot n loads the "_n"
        /// variant. PC and DMS have a single slot, so every index maps to their plain icon.
        /// </summary>
        private static BitmapImage[] pcStorageIdImage = new BitmapImage[1];
        /// <summary>
        /// Nine slots per table means only indexes 1 to 8 can select a numbered file. Index 9
        /// already lands in slot 0 and loads the unsuffixed icon.
        /// </summary>
        private static BitmapImage[] nvrStorageIdImage = new BitmapImage[9];
        /// <summary>
        /// This table is filled by Nvr, Bdr and the Others categories that use the HDD icon.
        /// Whichever branch loads a slot first fills it for the others, and since they all format
        /// from the same path, the image is identical.
        /// </summary>
        private static BitmapImage[] nvrHddStorageIdImage = new BitmapImage[9];
        private static BitmapImage[] bdrStorageIdImage = new BitmapImage[9];
        private static BitmapImage[] stbStorageIdImage = new BitmapImage[9];
        private static BitmapImage[] dmsStorageIdImage = new BitmapImage[1];
        /// <summary>
        /// Null until themeModePath first runs, then holds one of the two folder constants for the
        /// rest of the process. Nothing in this class resets it.
        /// </summary>
        private static string _themeModePath = null;
        /// <summary>
        /// JPEG bytes per first-level genre nibble, 0 to 15. A null slot means the image has not
        /// been encoded yet, or that encoding failed.
        /// </summary>
        private static byte[][] genreThumbnailImage = new byte[16][];
        //---------------------------------------------------------------

        public static System.Windows.Visibility GenerateNewImageVisibility(int playCount, int newFlag, DataSource dataType, DateTime validPeriod)
        {
            // Logged on every call before any branch is taken, including calls that end Collapsed.
            log.Info(string.Format("GenerateNewImageVisibility. DataSource = {0}, NewFlag = {1}, PlayCount = {2}",
                dataType, newFlag, playCount));
            // Local items are judged by expiry and play count, and newFlag is ignored. Every other
            // data source is judged by newFlag alone, and playCount and validPeriod are ignored.
            if (DataSource.DataSource_Local == dataType)
            {
                // DateTime.CompareTo compares ticks only, not DateTimeKind, so validPeriod is
                // compared as if it were on the same clock as DateTime.Now.
                DateTime now = DateTime.Now;
                // An expired local recording never shows as new, even if it has not been played
                // yet.
                if (0 < now.CompareTo(validPeriod))
                {
                    return System.Windows.Visibility.Collapsed; //本地，视频无效
                }
                // A local item counts as new only while it is unplayed and unexpired. Any other
                // play count falls through to Collapsed.
                if (playCount == 0)
                {
                    // Example: playCount 0 with validPeriod one hour ahead returns Visible.
                    // playCount 2 with the same period skips this branch and ends Collapsed at the
                    // final return.
                    return System.Windows.Visibility.Visible; //本地，播放次数为0
                }
            }
            else
            {
                // Only the value 1 marks a non-local item as new. Any other value hides the
                // marker.
                if (1 == newFlag)
                {
                    // Example: an online item with newFlag 1 is Visible whatever its playCount.
                    // newFlag 0 or 2 reaches the final Collapsed.
                    return System.Windows.Visibility.Visible; //非本地，标志为新着信
                }
            }

            // Reached by a local unexpired item that has been played, or by a non-local item whose
            // flag is not 1.
            return System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The marker shows only while recordingFlag is 1 and the recording has not been stopped.
        /// </summary>
        public static System.Windows.Visibility GenerateRecordingImageVisibility(int recordingFlag, bool recordingStopped)
        {
            System.Windows.Visibility ret = System.Windows.Visibility.Collapsed;
            // Both conditions are required. Flag 1 with recordingStopped true stays Collapsed, and
            // so does flag 0 with recordingStopped false.
            if (1 == recordingFlag && !recordingStopped)
            {
                ret = System.Windows.Visibility.Visible;
            }
            return ret;
        }

        /// <summary>
        /// Only local items can show the expired marker.
        /// </summary>
        public static System.Windows.Visibility GenerateValidPeriodImageVisibility(DataSource dataType, System.DateTime validPeriod)
        {
            // Non-local items skip the whole check and return Collapsed, whatever validPeriod
            // holds.
            if (DataSource.DataSource_Local == dataType)
            {
                // DateTime.MinValue means no expiry was set. Without this check, every such item
                // would look expired.
                if (DateTime.MinValue.CompareTo(validPeriod) != 0)
                {
                    DateTime now = DateTime.Now;
                    // CompareTo is positive only when now is strictly later. A period equal to the
                    // current tick therefore still counts as valid, and the marker shows from the
                    // next tick on.
                    if (0 < now.CompareTo(validPeriod))
                    {
                        return System.Windows.Visibility.Visible; //本地，视频过期
                    }
                }
            }
            return System.Windows.Visibility.Collapsed;
        }
        
        /// <summary>
        /// Returns null when there is no device manager or device, or when the logo service has not
        /// completed. After the service completes with no logo for this service, an empty
        /// BitmapImage is returned instead of null.
        /// </summary>
        public static BitmapSource GenerateChannelLogo(int broadcastingType, int serviceId, string deviceId)
        {
            BitmapSource logoChannelImageSource = null;
            // The as cast yields null when the factory's Devicemanager does not implement
            // IDeviceManager. The method then returns null without any lookup.
            IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            if (deviceMgr != null)
            {
                // broadcastingType is cast straight to the BroadcastingType enum without a range
                // check, and serviceId is reinterpreted as uint. In the default unchecked context,
                // -1 becomes 4294967295.
                Obrinix.Common.ChannelLogo channelLogo = deviceMgr.GetChannelLogo(deviceId, (BroadcastingType)broadcastingType, (uint)serviceId);
                // A ChannelLogo whose BitmapSource is null counts the same as no ChannelLogo at
                // all. Both go on to the device status check below.
                if (channelLogo != null && channelLogo.BitmapSource != null)
                {
                    logoChannelImageSource = channelLogo.BitmapSource;
                }
                else
                {
                    // The device is looked up only to read its logo service state. An unknown id
                    // leaves the result null, the same as a service that is still running.
                    DeviceService device = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(deviceId);
                    if (device != null)
                    {
                        if (device.ChannelLogoService != null && device.ChannelLogoService.IsCompleted)
                        {
                            // A new BitmapImage with no source is still non-null. This lets a
                            // caller tell a completed lookup with no logo apart from one that may
                            // still produce a logo.
                            logoChannelImageSource = new BitmapImage();
                        }
                    }
                }
            }
            return logoChannelImageSource;

        }

        /// <summary>
        /// The input packs the channel in the upper digits and a branch in the last digit. Values
        /// are reduced modulo 10000 first. For example, 1231 gives "123-1", 51 gives "005-1", 1230
        /// gives "123", and anything below 10 gives an empty string.
        /// </summary>
        public static string GenerateChannelNumber(int channelNumber)
        {
            string result = string.Empty;
            // Only the low four decimal digits take part, so 51231 is handled exactly like 1231
            // and gives "123-1".
            channelNumber = channelNumber % 10000;
            int serviceId = 0;
            // The last decimal digit becomes the part shown after the dash. For 1231 it is 1.
            serviceId = channelNumber % 10;
            // Removing the last digit and dividing by ten leaves the channel part. For 1231, (1231
            // - 1) / 10 gives 123.
            int nTempChannelNumber = (channelNumber - serviceId) / 10;
            // A zero channel part hides the whole value, last digit included, so 7 gives an empty
            // string rather than "000-7".
            if (nTempChannelNumber == 0)
            {
                return string.Empty;
            }
            // These two checks left-pad the channel to three digits.
            if (nTempChannelNumber / 100 == 0)
            {
                // Three-digit channels skip both pads, two-digit ones get one "0" and one-digit
                // ones get two. So 45 gives "045" and 5 gives "005".
                result += "0";
            }
            if (nTempChannelNumber / 10 == 0)
            {
                result += "0";
            }
            // The modulo above caps the channel part at 999, so at most three digits are ever
            // appended here.
            result += Convert.ToString(nTempChannelNumber);
            // A zero last digit means no suffix, so the dash appears only for digits 1 to 9.
            if (serviceId != 0)
            {
                result = result + "-" + Convert.ToString(serviceId);
            }
            return result;
        }

        /// <summary>
        /// Looks the number up through the device. The result is reduced modulo 1000, left-padded
        /// to three digits, and followed by "-branch" when the branch's last digit is non-zero. For
        /// example, 12 with branch 3 gives "012-3". Returns an empty string for a null id, an
        /// unknown device or channel number 0.
        /// </summary>
        public static string GenerateChannelNumber(int broadcastingType, int serviceId, string deviceId)
        {
            string result = string.Empty;
            // A null id returns before the device manager is touched, so no lookup is made for it.
            if (deviceId == null)
            {
                return string.Empty;
            }

            // The cast result serves all three lookups below: the device, the channel number and
            // the channel.
            IDeviceManager mgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            // mgr is used without a null check, unlike the other lookups in this class.
            Obrinix.Business.DeviceService device = mgr.GetDeviceServiceFromAllDeviceByID(deviceId);
            if (device != null)
            {
                // The displayed number comes from the manager, not from the caller. serviceId only
                // identifies the channel to look up.
                int nTempChannelNumber = mgr.GetChannelNo(device, (Obrinix.Common.BroadcastingType)broadcastingType, serviceId);
                // Only the low three digits are kept, so a number of 1012 shows as "012". Unlike
                // the single-argument overload, no branch digit is packed into this value.
                nTempChannelNumber = nTempChannelNumber % 1000;
                // A zero number returns before the channel lookup, so the branch number is never
                // read for it.
                if (nTempChannelNumber == 0)
                {
                    return string.Empty;
                }
                // Same three-digit padding as the other overload: 7 becomes "007", 42 becomes
                // "042" and 120 stays "120".
                if (nTempChannelNumber / 100 == 0)
                {
                    result += "0";
                }
                if (nTempChannelNumber / 10 == 0)
                {
                    result += "0";
                }
                result += nTempChannelNumber.ToString();
                // A second lookup fetches the Channel for its branch number. If it returns null,
                // the padded number is returned without a suffix.
                Channel channel = mgr.GetChannel(device, (BroadcastingType)broadcastingType, serviceId);
                if (channel != null)
                {
                    // Only the last digit of the branch number is shown. A value of 0 adds no
                    // suffix.
                    int branchNumber = channel.branchNumber % 10;
                    // Example: branchNumber 13 leaves 3 after the modulo and gives "012-3" for
                    // channel 12. branchNumber 20 leaves 0 and adds nothing.
                    if (0 != branchNumber)
                    {
                        result = result + "-" + branchNumber.ToString();
                    }
                }
                return result;
            }
            // An id that the manager does not resolve gives an empty string, the same as the
            // null-id and zero-number cases.
            return string.Empty;
        }

        /// <summary>
        /// Builds the date from resource M_VIDEOLIST_01_10 with year, month, day and a weekday
        /// kanji, followed by "HH:mm - end". The start is converted with CoverLocalTimeToJTime
        /// before anything is derived from it.
        /// </summary>
        public static string GenerateStartDateTime(string startDateTime, int duration, int recordingFlag)
        {
            // The start arrives as a string and is parsed by OBRINIXTool.ConvertToDateTime. This
            // call sits outside the try block below, so anything it throws reaches the caller.
            DateTime dTime = OBRINIXTool.ConvertToDateTime(startDateTime);
            dTime = OBRINIXTool.CoverLocalTimeToJTime(dTime);

            // The end time is start plus duration in seconds, carried field by field. For example,
            // 23:30:00 plus 5400 seconds gives an end of 01:00.
            int longDuaration = Convert.ToInt32(duration);
            // The duration is split into seconds, minutes and hours so that each can be added to
            // the matching clock field. For example, 5400 seconds gives 0 seconds, 30 minutes and
            // 1 hour.
            int second = longDuaration % 60;
            int minute = (longDuaration / 60) % 60;
            // hour is not reduced here, so a duration of 90000 seconds gives 25 before the start
            // hour is added. The wrap further down brings the result back into 0 to 23.
            int hour = longDuaration / 3600;

            second = second + dTime.Second;
            minute = minute + dTime.Minute;
            hour = hour + dTime.Hour;
            // Seconds are never shown; they matter only for the carry. A start of 10:00:50 plus 20
            // seconds therefore prints an end of 10:01.
            if (second >= 60)
            {
                minute++;
                second = second % 60;
            }
            // minute is at most 59 + 59 + 1 = 119 at this point, so a single carry of one hour and
            // a modulo by 60 are enough.
            if (minute >= 60)
            {
                hour++;
                minute = minute % 60;
            }
            // Only the clock hour wraps. The date shown stays the start date even when the end
            // falls on the next day.
            if (hour >= 24)
            {
                // Example: a 22:00 start with 10800 seconds gives 25, and the modulo turns it into
                // 1, shown as "01".
                hour = hour % 24;
            }
            string hourString = hour.ToString();
            // Padding by hand keeps the end hour at two digits, like the HH format used for the
            // start. So 9 becomes "09".
            if (hour < 10)
            {
                hourString = "0" + hour.ToString();
            }
            else
            {
                hourString = hour.ToString();
            }
            // The NUL placeholder is overwritten in both branches below, so it never reaches the
            // returned text.
            string minuteString = "\0";
            if (minute < 10)
            {
                minuteString = "0" + minute.ToString();
            }
            else
            {
                minuteString = minute.ToString();
            }

            // time holds the weekday character, not a clock value. DateTime.DayOfWeek always
            // yields one of the seven cases, so the switch always sets it.
            string time = string.Empty;

            // The weekday kanji comes from the converted start time.
            switch (dTime.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    time = "月";
                    break;
                case DayOfWeek.Tuesday:
                    time = "火";
                    break;
                case DayOfWeek.Wednesday:
                    time = "水";
                    break;
                case DayOfWeek.Thursday:
                    time = "木";
                    break;
                case DayOfWeek.Friday:
                    time = "金";
                    break;
                case DayOfWeek.Saturday:
                    time = "土";
                    break;
                case DayOfWeek.Sunday:
                    time = "日";
                    break;
            }
            string str = string.Empty;
            // Any exception, for example from a missing resource or a format mismatch, is
            // swallowed. The caller then receives whatever str held at that point, possibly an
            // empty string.
            try
            {
                // The resource is a format string that takes the year as {0}, the two-digit month
                // as {1}, the two-digit day as {2} and the weekday character as {3}. Its literal
                // text comes from the application's resource dictionary.
                str = string.Format((string)GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_10"),
                        dTime.Year, dTime.ToString("MM"), dTime.ToString("dd"), time);

                // The start time uses the HH:mm format string, while the end time built above is
                // padded by hand. Both give two-digit 24-hour fields.
                str = str + " " + dTime.ToString("HH:mm") + " - ";

                // While recording (flag 1), the end time is left off and the text ends in " - ".
                if (1 != recordingFlag)
                {
                    // Example: a 21:15 start with 3600 seconds and recordingFlag 0 ends in "21:15
                    // - 22:15". With recordingFlag 1 it ends in "21:15 - ".
                    str = str + hourString + ":" + minuteString;
                }
            }
            catch (System.Exception)
            {
                
            }
            return str;

        }

        /// <summary>
        /// Unlike the three-argument overload, this one applies no time conversion. It also joins
        /// the start and end through resource M_VIDEOLIST_01_11, which takes the start as {0} and
        /// the end as {1}. Resource or format errors propagate to the caller.
        /// </summary>
        public static string GenerateStartDateTime(string startDateTime, int duration)
        {
            // Same parsing as the three-argument overload, but the parsed value is used directly
            // with no CoverLocalTimeToJTime step. Both the date and the times are therefore those
            // of the string.
            DateTime dTime = OBRINIXTool.ConvertToDateTime(startDateTime);

            // Convert.ToInt32 on an int returns it unchanged. The split and carry steps that
            // follow match the other overload step for step.
            int longDuaration = Convert.ToInt32(duration);
            int second = longDuaration % 60;
            int minute = (longDuaration / 60) % 60;
            int hour = longDuaration / 3600;

            second = second + dTime.Second;
            minute = minute + dTime.Minute;
            hour = hour + dTime.Hour;
            // Seconds again only feed the carry into minutes and are not displayed.
            if (second >= 60)
            {
                minute++;
                second = second % 60;
            }
            if (minute >= 60)
            {
                hour++;
                minute = minute % 60;
            }
            // The hour wraps at 24 and the day does not advance, as in the other overload.
            if (hour >= 24)
            {
                hour = hour % 24;
            }
            string hourString = hour.ToString();
            if (hour < 10)
            {
                hourString = "0" + hour.ToString();
            }
            else
            {
                hourString = hour.ToString();
            }
            // As in the other overload, this placeholder is always replaced before it is used.
            string minuteString = "\0";
            if (minute < 10)
            {
                minuteString = "0" + minute.ToString();
            }
            else
            {
                minuteString = minute.ToString();
            }

            //年月日と時間の間
            string time = string.Empty;

            // The weekday here comes from the unconverted start. The two overloads can therefore
            // show different weekdays for the same input if the conversion in the other one moves
            // the time across midnight.
            switch (dTime.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    time = "月";
                    break;
                case DayOfWeek.Tuesday:
                    time = "火";
                    break;
                case DayOfWeek.Wednesday:
                    time = "水";
                    break;
                case DayOfWeek.Thursday:
                    time = "木";
                    break;
                case DayOfWeek.Friday:
                    time = "金";
                    break;
                case DayOfWeek.Saturday:
                    time = "土";
                    break;
                case DayOfWeek.Sunday:
                    time = "日";
                    break;
            }
            // There is no recording flag in this overload, so the end time is always included
            // after the date.
            string str = (string)GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_10");
            str = string.Format(str, dTime.Year, dTime.ToString("MM"), dTime.ToString("dd"), time);
            //時間と時間の間
            string addStr = hourString + ":" + minuteString;
            // The end argument is the hand-padded hour and minute. For a 23:30 start and 5400
            // seconds it is "01:00", while the date before it stays that of the start.
            str = str + " " + string.Format((string)GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_11"), dTime.ToString("HH:mm"), addStr);

            return str;
        }

        /// <summary>
        /// Formats seconds as hours and minutes through M_VIDEOLIST_01_12, with seconds dropped.
        /// For example, 3725 gives "01" and "02". Hours are not wrapped, so 360000 seconds gives
        /// "100". Returns an empty string while recording.
        /// </summary>
        public static string GenerateDuration(int duration, int recordingFlag)
        {
            // While recording (flag 1) the text is empty rather than a partial length. Any other
            // flag value formats the duration.
            if (1 == recordingFlag)
            {
                return string.Empty;
            }

            int longDuaration = Convert.ToInt32(duration);

            // Hours are whole divisions by 3600, and minutes come from the remainder. So 7199
            // seconds gives 1 hour and 59 minutes, and the leftover 59 seconds are dropped.
            int hour = longDuaration / 3600;
            int miniute = (longDuaration % 3600) / 60;

            string hourString = hour.ToString();
            string miniuteString = miniute.ToString();

            // Minutes are padded to two digits and hours to at least two, so 65 seconds gives "00"
            // and "01".
            if (miniute < 10)
            {
                miniuteString = "0" + miniuteString.ToString();
            }
            if (hour < 10)
            {
                hourString = "0" + hourString.ToString();
            }
            // M_VIDEOLIST_01_12 takes the padded hour as {0} and the padded minute as {1}. Both
            // overloads of GenerateDuration use it the same way.
            string resStr = (string)GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_12");
            resStr = string.Format(resStr, hourString, miniuteString);
            return resStr;
        }

        public static string GenerateDuration(int duration)
        {
            // Durations above 999999000 return an empty string instead of a time. Negative values
            // are not filtered here.
            if (999999000 < duration) {
                return string.Empty;
            }

            // The limit above keeps the hour part at most 277777. The boundary value 999999000
            // seconds gives 277777 hours and 30 minutes.
            int longDuaration = Convert.ToInt32(duration);

            int hour = longDuaration / 3600;
            int miniute = (longDuaration % 3600) / 60;

            string hourString = hour.ToString();
            string miniuteString = miniute.ToString();

            if (miniute < 10)
            {
                miniuteString = "0" + miniuteString.ToString();
            }
            if (hour < 10)
            {
                hourString = "0" + hourString.ToString();
            }
            // Apart from the limit check, and having no recording flag, the steps from here match
            // the two-argument overload.
            string resStr = (string)GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_12");
            resStr = string.Format(resStr, hourString, miniuteString);
            return resStr;
        }
        /// <summary>
        /// Returns " - MB" when there is no size object or all three parts are zero. The thumb size
        /// only affects that emptiness test. The formatted total is main plus mobile only, passed
        /// to SizeToString with base 1024.
        /// </summary>
        public static string GenerationContainerSize(Obrinix.Common.Record.ContainerSize containerSize)
        {
            if ((containerSize == null) || ((containerSize.main == 0) && (containerSize.mobile == 0) && (containerSize.thumb == 0)))
            {
                return " - MB";
            }
            double mainSize = Convert.ToDouble(containerSize.main);
            double mobileSize = Convert.ToDouble(containerSize.mobile);
            // Example: main 3000 and mobile 200 give 3200, which is passed on unchanged. A thumb
            // of 500 would make no difference to this total.
            double totalSize = mainSize + mobileSize;

            // Unit choice and text layout come from FileSizeUtility.SizeToString. Both overloads
            // pass 1024 as its second argument.
            return FileSizeUtility.SizeToString(totalSize, 1024);
        }

        public static string GenerationContainerSize(int estimatedSize)
        {
            string retVal = null;

            // The estimate is multiplied by 1024 before formatting. The multiplication is done in
            // double, so large estimates cannot overflow int here.
            double m4byteSize = Convert.ToDouble(estimatedSize * 1024d);
            // Example: an estimate of 2048 becomes 2097152 before formatting.
            retVal = FileSizeUtility.SizeToString(m4byteSize, 1024);

            return retVal;
            
        }

        /// <summary>
        /// Image of DR/one channel long duaration
        /// </summary>
        public static BitmapImage QualityLongTimeImage
        {
            // All ten quality getters share this shape and differ only in field and file name.
            // This one is reached only for a local item with contentQuality 1.
            get
            {
                if (_qualityLongTimeImage == null)
                {
                    _qualityLongTimeImage = new BitmapImage();
                    _qualityLongTimeImage.BeginInit();
                    // The file comes from the WindowCommon folder rather than VideoPlugin. The
                    // light or dark dictionary is chosen by the theme read at this moment.
                    _qualityLongTimeImage.UriSource = new Uri(
                            (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                                "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_long.png" :
                                "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_long.png"));
                    _qualityLongTimeImage.EndInit();
                }
                return _qualityLongTimeImage;
            }
        }
        /// <summary>
        /// DR image
        /// </summary>
        public static BitmapImage QualityDRImage
        {
            // Returned by GenerateQualityImage for quality 100.
            get
            {
                if (_qualityDRImage == null)
                {
                    _qualityDRImage = new BitmapImage();
                    _qualityDRImage.BeginInit();
                    _qualityDRImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_dr.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_dr.png"));
                    _qualityDRImage.EndInit();
                }
                return _qualityDRImage;
            }
        }

        /// <summary>
        /// ThreeMode image
        /// </summary>
        public static BitmapImage QualityThreeModeImage
        {
            // Returned by GenerateQualityImage for quality 101.
            get
            {
                if (_qualityThreeModeImage == null)
                {
                    _qualityThreeModeImage = new BitmapImage();
                    _qualityThreeModeImage.BeginInit();
                    _qualityThreeModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_3bai.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_3bai.png"));
                    _qualityThreeModeImage.EndInit();
                }
                return _qualityThreeModeImage;
            }
        }

        /// <summary>
        /// AVC image
        /// </summary>
        public static BitmapImage QualityBdrAvcModeImage
        {
            // Returned by GenerateQualityImage for quality 500, the only code above 300 that has
            // an icon.
            get
            {
                if (_qualityBdrAvcModeImage == null)
                {
                    _qualityBdrAvcModeImage = new BitmapImage();
                    _qualityBdrAvcModeImage.BeginInit();
                    _qualityBdrAvcModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_avc.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_avc.png"));
                    _qualityBdrAvcModeImage.EndInit();
                }
                return _qualityBdrAvcModeImage;
            }
        }

        /// <summary>
        /// XR mode image
        /// </summary>
        public static BitmapImage QualityXRModeImage
        {
            // Returned by GenerateQualityImage for quality 210, the first of the codes that step
            // by ten.
            get
            {
                if (_qualityXRModeImage == null)
                {
                    _qualityXRModeImage = new BitmapImage();
                    _qualityXRModeImage.BeginInit();
                    _qualityXRModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_xr.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_xr.png"));
                    _qualityXRModeImage.EndInit();
                }
                return _qualityXRModeImage;
            }
        }

        /// <summary>
        /// XSR mode image
        /// </summary>
        public static BitmapImage QualityXSRModeImage
        {
            // Returned by GenerateQualityImage for quality 220.
            get
            {
                if (_qualityXSRModeImage == null)
                {
                    _qualityXSRModeImage = new BitmapImage();
                    _qualityXSRModeImage.BeginInit();
                    _qualityXSRModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_xsr.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_xsr.png"));
                    _qualityXSRModeImage.EndInit();
                }
                return _qualityXSRModeImage;
            }
        }

        /// <summary>
        /// SR mode image
        /// </summary>
        public static BitmapImage QualitySRModeImage
        {
            // Returned by GenerateQualityImage for quality 230.
            get
            {
                if (_qualitySRModeImage == null)
                {
                    _qualitySRModeImage = new BitmapImage();
                    _qualitySRModeImage.BeginInit();
                    _qualitySRModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_sr.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_sr.png"));
                    _qualitySRModeImage.EndInit();
                }
                return _qualitySRModeImage;
            }
        }

        /// <summary>
        /// LSR mode image
        /// </summary>
        public static BitmapImage QualityLSRModeImage
        {
            // Returned by GenerateQualityImage for quality 240.
            get
            {
                if (_qualityLSRModeImage == null)
                {
                    _qualityLSRModeImage = new BitmapImage();
                    _qualityLSRModeImage.BeginInit();
                    _qualityLSRModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_lsr.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_lsr.png"));
                    _qualityLSRModeImage.EndInit();
                }
                return _qualityLSRModeImage;
            }
        }

        /// <summary>
        /// LR mode image
        /// </summary>
        public static BitmapImage QualityLRModeImage
        {
            // Returned by GenerateQualityImage for quality 250.
            get
            {
                if (_qualityLRModeImage == null)
                {
                    _qualityLRModeImage = new BitmapImage();
                    _qualityLRModeImage.BeginInit();
                    _qualityLRModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_lr.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_lr.png"));
                    _qualityLRModeImage.EndInit();
                }
                return _qualityLRModeImage;
            }
        }

        /// <summary>
        /// ER mode image
        /// </summary>
        public static BitmapImage QualityERModeImage
        {
            // Returned by GenerateQualityImage for quality 260.
            get
            {
                if (_qualityERModeImage == null)
                {
                    _qualityERModeImage = new BitmapImage();
                    _qualityERModeImage.BeginInit();
                    _qualityERModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_er.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_er.png"));
                    _qualityERModeImage.EndInit();
                }
                return _qualityERModeImage;
            }
        }

        /// <summary>
        /// EER mode image
        /// </summary>
        public static BitmapImage QualityEERModeImage
        {
            // Returned by GenerateQualityImage for quality 270, the highest code in the stepped
            // range.
            get
            {
                if (_qualityEERModeImage == null)
                {
                    _qualityEERModeImage = new BitmapImage();
                    _qualityEERModeImage.BeginInit();
                    _qualityEERModeImage.UriSource = new Uri(
                        (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light ?
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_mode_eer.png" :
                            "pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_mode_eer.png"));
                    _qualityEERModeImage.EndInit();
                }
                return _qualityEERModeImage;
            }
        }
        
        /// <summary>
        /// Generate quality image source by quality
        /// </summary>
        /// <param name="quality"></param>
        /// <param name="contentQuality"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static BitmapSource GenerateQualityImage(int quality, int contentQuality = 0, DataSource dataType = DataSource.DataSource_Online)
        {
            //------------------------------------------------------------------------
            // DataType, 0:Local, 1:Nw. ContentQuality, 0:Normal, 1:LongTime. 
            //------------------------------------------------------------------------
            ObrinixObservableCollectionExtension.logger.Info(string.Format("RefreshQualityImage : Function-->GenerateQualityImage. contentQuality is {0}", contentQuality));
            // Both inputs are logged on every call, before the long-time check. The quality value
            // itself is logged only when it falls to the default case.
            ObrinixObservableCollectionExtension.logger.Info(string.Format("RefreshQualityImage : Function-->GenerateQualityImage. dataType is {0}", dataType));
            // For a local item flagged long-time (contentQuality 1), the long-time icon takes
            // precedence and quality is ignored.
            if (DataSource.DataSource_Local == dataType && 1 == contentQuality)
            {
                //Return one channel longtime image
                return QualityLongTimeImage;
            }

            // Quality codes are not contiguous: 100, 101 and 500 stand alone, and 210 to 270 step
            // by ten. A value such as 225 or 102 therefore falls to the default.
            switch (quality)
            { 
                case 100://画質:DR
                {
                    return QualityDRImage;
                }
                case 101://画質:3倍モード
                {
                    return QualityThreeModeImage;
                }
                case 500://画質:AVC
                {
                    return QualityBdrAvcModeImage;
                }
                case 210://画質:XR
                {
                    return QualityXRModeImage;
                }
                case 220://画質:XSR
                {
                    return QualityXSRModeImage;
                }
                case 230://画質:SR
                {
                    return QualitySRModeImage;
                }
                case 240://画質:LSR
                {
                    return QualityLSRModeImage;
                }
                case 250://画質:LR
                {
                    return QualityLRModeImage;
                }
                case 260://画質:ER
                {
                    return QualityERModeImage;
                }
                case 270://画質:EER
                {
                    return QualityEERModeImage;
                }
                default:
                {
                    ObrinixObservableCollectionExtension.logger.Info(string.Format("RefreshQualityImage : Function-->GenerateQualityImage. [ERROR] quality is {0}", quality));
                    // Null means no quality icon. The log line carries the unmatched value; it is
                    // marked [ERROR] but written at Info level.
                    return null;
                }
            }
        }

        /// <summary>
        /// The theme folder is resolved once per process and used for all device and genre icons
        /// after that.
        /// </summary>
        private static string themeModePath
        {
            get
            {
                // The theme is read at the first device or genre icon request. Switching themes
                // afterwards does not change these paths, and the per-slot caches keep their
                // images in any case.
                if (_themeModePath == null)
                {
                    _themeModePath = (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light) ? lightThemePath : darkThemePath;
                }
                return _themeModePath;
            }
        }

        /// <summary>
        /// Builds an image from an already formatted URI. getDeviceIcon and
        /// GenerateGenreThumbnaiImage both go through it, while the public image getters repeat the
        /// same four steps inline.
        /// </summary>
        private static BitmapImage createBitmapImage(string uriString)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // new Uri throws UriFormatException for a string that is not a valid URI. The genre
            // path catches that exception, and getDeviceIcon does not.
            bitmapImage.UriSource = new Uri(uriString);
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// deviceIndex values outside the table fall back to slot 0, the unsuffixed icon. For
        /// example, index 12 with a 9-slot table loads the plain icon. Index 3 formats the file
        /// suffix as "_3".
        /// </summary>
        private static BitmapSource getDeviceIcon(int deviceIndex, BitmapImage[] imageTbl, string imagePathFmt)
        {
            // Negative indexes also map to slot 0, so -1 loads the same unsuffixed icon as 0.
            int index = ((deviceIndex < 0) || (imageTbl.Length <= deviceIndex)) ? 0 : deviceIndex;
            // Each slot is filled once and then returned as is. Different tables never share
            // slots, but one table can be filled by several device types.
            if (imageTbl[index] == null)
            {
                // Slot 0 formats an empty suffix and slot n formats "_n", matching the {1}
                // placeholder in each device path.
                string path = string.Format(imagePathFmt, themeModePath, ((index == 0) ? "" : string.Format("_{0}", index)));
                imageTbl[index] = createBitmapImage(path);
            }
            return imageTbl[index];
        }

        // Used by main window list and detail window
        public static BitmapSource GenerateStorageIdImage(string deviceId, int storageId, int deviceIndex)
        {
            // Stays null unless a device type case assigns it.
            BitmapSource retImageSource = null;

            IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            if (deviceMgr != null)
            {
                // The id is resolved through GetDeviceServiceFromAllDeviceByID, and a null result
                // leaves the method returning null.
                DeviceService device = deviceMgr.GetDeviceServiceFromAllDeviceByID(deviceId);
                if (device != null)
                {
                    // Returns null for an unknown manager, an unknown device, or an unlisted
                    // device type.
                    switch (device.Properties.DeviceType)
                    {
                        // PC ignores storageId, so every storage on a PC shows the PC icon for its
                        // device index.
                        case DeviceType.Pc:
                            {
                                retImageSource = getDeviceIcon(deviceIndex, pcStorageIdImage, pcStorageIdImagePath);
                                break;
                            }
                        case DeviceType.Nvr:
                            {
                                // storageId 0 selects the device's own icon. Any other value
                                // selects the HDD icon.
                                retImageSource = (storageId == 0) ?
                                    getDeviceIcon(deviceIndex, nvrStorageIdImage, nvrStorageIdImagePath) :
                                    getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                                break;
                            }
                        case DeviceType.Bdr:
                            {
                                // Bdr and the listed Others categories share the NVR HDD icon
                                // table for non-zero storage.
                                retImageSource = (storageId == 0) ?
                                    getDeviceIcon(deviceIndex, bdrStorageIdImage, bdrStorageIdImagePath) :
                                    getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                                break;
                            }
                        // Stb and Dms ignore storageId too. Only Nvr, Bdr and three Others
                        // categories switch to the HDD icon.
                        case DeviceType.Stb:
                            {
                                retImageSource = getDeviceIcon(deviceIndex, stbStorageIdImage, stbStorageIdImagePath);
                                break;
                            }
                        case DeviceType.Dms:
                            {
                                retImageSource = getDeviceIcon(deviceIndex, dmsStorageIdImage, dmsStorageIdImagePath);
                                break;
                            }
                        case DeviceType.Others:
                            {
                                // Only the category bits of the flags take part in the match.
                                // Unlisted categories get the DMS icon.
                                switch (device.Properties.DeviceTypeFlags & DeviceTypeFlags.CategoryMask)
                                {
                                    // These three categories are drawn like Bdr: the BDR table for
                                    // storage 0 and the shared HDD table otherwise.
                                    case DeviceTypeFlags.NN_RM:
                                    case DeviceTypeFlags.NN_46:
                                    case DeviceTypeFlags.NN_8_REC:
                                        {
                                            retImageSource = (storageId == 0) ?
                                                getDeviceIcon(deviceIndex, bdrStorageIdImage, bdrStorageIdImagePath) :
                                                getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                                            break;
                                        }
                                    // These two categories use the STB table regardless of
                                    // storageId.
                                    case DeviceTypeFlags.NN_B90:
                                    case DeviceTypeFlags.NN_FLEX:
                                        {
                                            retImageSource = getDeviceIcon(deviceIndex, stbStorageIdImage, stbStorageIdImagePath);
                                            break;
                                        }
                                    default:
                                        {
                                            retImageSource = getDeviceIcon(deviceIndex, dmsStorageIdImage, dmsStorageIdImagePath);
                                            break;
                                        }
                                }
                                break;
                            }
                        // A device type outside the listed cases leaves retImageSource null.
                        default:
                            break;
                    }
                }
            }
            return retImageSource;
        }


        // Used by main window schedule tab, detail window schedule tab, schedule record window and schedule copy window
        public static BitmapSource GenerateScheduleStorageIdImage(string deviceId, int storageId, int externalHddStatus, int deviceIndex)
        {
            // Same manager and device lookup as GenerateStorageIdImage, but each case returns
            // directly. The Nvr rule is the one that differs.
            IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            if (deviceMgr != null)
            {
                DeviceService device = deviceMgr.GetDeviceServiceFromAllDeviceByID(deviceId);
                if (device != null)
                {
                    switch (device.Properties.DeviceType)
                    {
                        case DeviceType.Pc:
                            return getDeviceIcon(deviceIndex, pcStorageIdImage, pcStorageIdImagePath);
                        case DeviceType.Nvr:
                            {
                                // The HDD icon is chosen only when storageId is 1 and
                                // externalHddStatus is 1. Example: storageId 1 with status 0 shows
                                // the device icon, and so does storageId 2, whereas
                                // GenerateStorageIdImage shows the HDD icon for any non-zero
                                // storage.
                                return (storageId != 1 || externalHddStatus != 1) ?
                                    getDeviceIcon(deviceIndex, nvrStorageIdImage, nvrStorageIdImagePath) :
                                    getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                            }
                        // Bdr keeps the list rule and ignores externalHddStatus, so any non-zero
                        // storageId selects the HDD icon.
                        case DeviceType.Bdr:
                            {
                                return (storageId == 0) ?
                                    getDeviceIcon(deviceIndex, bdrStorageIdImage, bdrStorageIdImagePath) :
                                    getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                            }
                        case DeviceType.Stb:
                            return getDeviceIcon(deviceIndex, stbStorageIdImage, stbStorageIdImagePath);
                        case DeviceType.Dms:
                            return getDeviceIcon(deviceIndex, dmsStorageIdImage, dmsStorageIdImagePath);
                        case DeviceType.Others:
                            // The Others mapping matches GenerateStorageIdImage, including the DMS
                            // table for unlisted categories.
                            switch (device.Properties.DeviceTypeFlags & DeviceTypeFlags.CategoryMask)
                            {
                                case DeviceTypeFlags.NN_RM:
                                case DeviceTypeFlags.NN_46:
                                case DeviceTypeFlags.NN_8_REC:
                                    {
                                        return (storageId == 0) ?
                                                getDeviceIcon(deviceIndex, bdrStorageIdImage, bdrStorageIdImagePath) :
                                                getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                                    }
                                case DeviceTypeFlags.NN_B90:
                                case DeviceTypeFlags.NN_FLEX:
                                    {
                                        return getDeviceIcon(deviceIndex, stbStorageIdImage, stbStorageIdImagePath);
                                    }
                                default:
                                    {
                                        return getDeviceIcon(deviceIndex, dmsStorageIdImage, dmsStorageIdImagePath);
                                    }
                            }
                        default:
                            break;
                    }
                }
            }
            // Reached for a null manager, an unknown device, or a device type with no case.
            return null;
        }

        /// <summary>
        /// Nvr uses the HDD icon only when storageId is 1 and the shared HDD registry records 1 for
        /// this device. A device that is missing from the registry gets the device icon.
        /// </summary>
        public static BitmapSource GenerateScheduleStorageIdImage(string deviceId, int storageId, int deviceIndex)
        {
            // The HDD state comes from the DeviceServiceWithHddInfo singleton instead of a
            // parameter. The other device types follow the same rules as the four-argument
            // overload.
            IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            if (deviceMgr != null)
            {
                DeviceService device = deviceMgr.GetDeviceServiceFromAllDeviceByID(deviceId);
                if (device != null)
                {
                    switch (device.Properties.DeviceType)
                    {
                        case DeviceType.Pc:
                            return getDeviceIcon(deviceIndex, pcStorageIdImage, pcStorageIdImagePath);
                        case DeviceType.Nvr:
                        {
                            if (storageId == 1)
                            {
                                // ContainsKey runs first, so the indexer is read only for a device
                                // that has an entry. The dictionary is keyed by the DeviceService
                                // object returned above, not by the id string.
                                if (DeviceServiceWithHddInfo.GetInstance().DeviceServiceInfo.ContainsKey(device) 
                                    && DeviceServiceWithHddInfo.GetInstance().DeviceServiceInfo[device] == 1)
                                {
                                    return getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                                }
                                else
                                 {
                                    // Display Storage Icon
                                    return getDeviceIcon(deviceIndex, nvrStorageIdImage, nvrStorageIdImagePath);
                                }
                            }
                            else
                            {
                                // Display Storage Icon
                                return getDeviceIcon(deviceIndex, nvrStorageIdImage, nvrStorageIdImagePath);
                            }
                        }
                        // Bdr does not consult the registry and uses the HDD icon for any non-zero
                        // storageId.
                        case DeviceType.Bdr:
                        {
                            return (storageId == 0) ?
                                getDeviceIcon(deviceIndex, bdrStorageIdImage, bdrStorageIdImagePath) :
                                getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                        }
                        case DeviceType.Stb:
                            return getDeviceIcon(deviceIndex, stbStorageIdImage, stbStorageIdImagePath);
                        case DeviceType.Dms:
                            return getDeviceIcon(deviceIndex, dmsStorageIdImage, dmsStorageIdImagePath);
                        case DeviceType.Others:
                            switch (device.Properties.DeviceTypeFlags & DeviceTypeFlags.CategoryMask)
                            {
                                case DeviceTypeFlags.NN_RM:
                                case DeviceTypeFlags.NN_46:
                                case DeviceTypeFlags.NN_8_REC:
                                    {
                                        return (storageId == 0) ?
                                                getDeviceIcon(deviceIndex, bdrStorageIdImage, bdrStorageIdImagePath) :
                                                getDeviceIcon(deviceIndex, nvrHddStorageIdImage, nvrHddStorageIdImagePath);
                                    }
                                case DeviceTypeFlags.NN_B90:
                                case DeviceTypeFlags.NN_FLEX:
                                    {
                                        return getDeviceIcon(deviceIndex, stbStorageIdImage, stbStorageIdImagePath);
                                    }
                                default:
                                    {
                                        return getDeviceIcon(deviceIndex, dmsStorageIdImage, dmsStorageIdImagePath);
                                    }
                            }
                        default:
                            break;
                    }
                }
            }

            // Reached for a null manager, an unknown device, or an unlisted device type, as in the
            // other overload.
            return null;
        }

        // Used by tooltip on device icon both list and detail window
        public static string GenerateStorageIdTooltipContent(string deviceId)
        {
            // There are three outcomes. No manager gives an empty string, an unknown id gives "",
            // and a known device gives its Properties.Name.
            string tooltipString = string.Empty;
            IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            if (deviceMgr != null)
            {
                DeviceService device = deviceMgr.GetDeviceServiceFromAllDeviceByID(deviceId);
                if (device == null)
                {
                    tooltipString = "";
                }
                else
                {
                    //put devicename on tooltip
                    tooltipString = device.Properties.Name;
                }

            }
            return tooltipString;
        }

        /// <summary>
        /// Generate device by device id
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static DeviceService GenerateCurrentDevice(string deviceId)
        {
            // Uses the same manager lookup as the icon and tooltip methods, so an id that yields a
            // device icon there yields the same DeviceService here.
            IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as IDeviceManager;
            return deviceMgr.GetDeviceServiceFromAllDeviceByID(deviceId);
        }

        // Used by detail window schedule tab
        public static byte[] GenerateGenreThumbnaiImage(int genreNibbleLevel1)
        {
            // Out-of-range values fold to 15 rather than 0. For example, -1 and 16 both load
            // thumbnail_genre_f.png.
            int index = ((genreNibbleLevel1 < 0) || (15 < genreNibbleLevel1)) ? 15 : genreNibbleLevel1;
            // A failed attempt leaves the slot null, so the next call for that index loads and
            // encodes the file again.
            if (genreThumbnailImage[index] == null)
            {
                try
                {
                    // themeModePath supplies the folder, so genre thumbnails follow the first-read
                    // theme just like the device icons.
                    string path = string.Format(genreThumbnailImagePath, themeModePath, index);
                    // The PNG is re-encoded as JPEG bytes, and callers receive the byte array
                    // rather than an image.
                    BitmapSource bitmapSource = createBitmapImage(path);
                    using (MemoryStream outstream = new MemoryStream())
                    {
                        // One frame is added from the loaded image. The encoder keeps its default
                        // JPEG settings because none are set here.
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder
                        {
                            Frames = { BitmapFrame.Create(bitmapSource) }
                        };
                        // Save writes the whole encoded image into the memory stream. An exception
                        // from the load or the encode lands in the catch below, and nothing is
                        // cached.
                        encoder.Save(outstream);
                        // ToArray copies the stream into a new array, and that single array is
                        // returned to every later caller for this index. A caller that writes into
                        // it changes what the others receive.
                        genreThumbnailImage[index] = outstream.ToArray();
                        outstream.Close();
                    }
                }
                catch (System.Exception)
                {
                    //do nothing
                }
            }

            // Null when the load or the encode failed on this call.
            return genreThumbnailImage[index];
        }

        /// <summary>
        /// Number of copy is 1
        /// </summary>
        private static BitmapImage _copyCount_1Image = null;
        /// <summary>
        /// Number of copy is 2
        /// </summary>
        private static BitmapImage _copyCount_2Image = null;
        /// <summary>
        /// Number of copy is 3
        /// </summary>
        private static BitmapImage _copyCount_3Image = null;
        /// <summary>
        /// Number of copy is 4
        /// </summary>
        private static BitmapImage _copyCount_4Image = null;
        /// <summary>
        /// Number of copy is 5
        /// </summary>
        private static BitmapImage _copyCount_5Image = null;
        /// <summary>
        /// Number of copy is 6
        /// </summary>
        private static BitmapImage _copyCount_6Image = null;
        /// <summary>
        /// Number of copy is 7
        /// </summary>
        private static BitmapImage _copyCount_7Image = null;
        /// <summary>
        /// Number of copy is 8
        /// </summary>
        private static BitmapImage _copyCount_8Image = null;
        /// <summary>
        /// Number of copy is 9
        /// </summary>
        private static BitmapImage _copyCount_9Image = null;
        /// <summary>
        /// Number of copy is 10
        /// </summary>
        private static BitmapImage _copyCount_10Image = null;
        /// <summary>
        /// Number of copy is n
        /// </summary>
        private static BitmapImage _copyCount_nImage = null;

        /// <summary>
        /// Image of Number of copy is 1
        /// </summary>
        public static BitmapImage CopyCount_1Image
        {
            get
            {
                // The theme is read on every call but matters only while the field is still null;
                // after that both branches return the same cached image. Count 1 loads
                // icon_move_last.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_1Image == null)
                    {
                        _copyCount_1Image = new BitmapImage();
                        _copyCount_1Image.BeginInit();
                        _copyCount_1Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_last.png");
                        _copyCount_1Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_1Image == null)
                    {
                        _copyCount_1Image = new BitmapImage();
                        _copyCount_1Image.BeginInit();
                        _copyCount_1Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_last.png");
                        _copyCount_1Image.EndInit();
                    }
                }

                return _copyCount_1Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is 2
        /// </summary>
        public static BitmapImage CopyCount_2Image
        {
            get
            {
                // Count 2 loads icon_move_1, and each later count n loads icon_move_(n-1), up to
                // count 10 loading icon_move_9.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_2Image == null)
                    {
                        _copyCount_2Image = new BitmapImage();
                        _copyCount_2Image.BeginInit();
                        _copyCount_2Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_1.png");
                        _copyCount_2Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_2Image == null)
                    {
                        _copyCount_2Image = new BitmapImage();
                        _copyCount_2Image.BeginInit();
                        _copyCount_2Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_1.png");
                        _copyCount_2Image.EndInit();
                    }
                }

                return _copyCount_2Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is 3
        /// </summary>
        public static BitmapImage CopyCount_3Image
        {
            get
            {
                // Count 3 loads icon_move_2, with the same theme handling as CopyCount_1Image.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_3Image == null)
                    {
                        _copyCount_3Image = new BitmapImage();
                        _copyCount_3Image.BeginInit();
                        _copyCount_3Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_2.png");
                        _copyCount_3Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_3Image == null)
                    {
                        _copyCount_3Image = new BitmapImage();
                        _copyCount_3Image.BeginInit();
                        _copyCount_3Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_2.png");
                        _copyCount_3Image.EndInit();
                    }
                }

                return _copyCount_3Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is 4
        /// </summary>
        public static BitmapImage CopyCount_4Image
        {
            get
            {
                // Count 4 loads icon_move_3.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_4Image == null)
                    {
                        _copyCount_4Image = new BitmapImage();
                        _copyCount_4Image.BeginInit();
                        _copyCount_4Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_3.png");
                        _copyCount_4Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_4Image == null)
                    {
                        _copyCount_4Image = new BitmapImage();
                        _copyCount_4Image.BeginInit();
                        _copyCount_4Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_3.png");
                        _copyCount_4Image.EndInit();
                    }
                }


                return _copyCount_4Image;
            }
        }
    
        /// <summary>
        /// Image of Number of copy is 5
        /// </summary>
        public static BitmapImage CopyCount_5Image
        {
            get
            {
                // Count 5 loads icon_move_4.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_5Image == null)
                    {
                        _copyCount_5Image = new BitmapImage();
                        _copyCount_5Image.BeginInit();
                        _copyCount_5Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_4.png");
                        _copyCount_5Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_5Image == null)
                    {
                        _copyCount_5Image = new BitmapImage();
                        _copyCount_5Image.BeginInit();
                        _copyCount_5Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_4.png");
                        _copyCount_5Image.EndInit();
                    }
                }

                return _copyCount_5Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is 6
        /// </summary>
        public static BitmapImage CopyCount_6Image
        {
            get
            {
                // Count 6 loads icon_move_5.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_6Image == null)
                    {
                        _copyCount_6Image = new BitmapImage();
                        _copyCount_6Image.BeginInit();
                        _copyCount_6Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_5.png");
                        _copyCount_6Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_6Image == null)
                    {
                        _copyCount_6Image = new BitmapImage();
                        _copyCount_6Image.BeginInit();
                        _copyCount_6Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_5.png");
                        _copyCount_6Image.EndInit();
                    }
                }

                return _copyCount_6Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is 7
        /// </summary>
        public static BitmapImage CopyCount_7Image
        {
            get
            {
                // Count 7 loads icon_move_6.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_7Image == null)
                    {
                        _copyCount_7Image = new BitmapImage();
                        _copyCount_7Image.BeginInit();
                        _copyCount_7Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_6.png");
                        _copyCount_7Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_7Image == null)
                    {
                        _copyCount_7Image = new BitmapImage();
                        _copyCount_7Image.BeginInit();
                        _copyCount_7Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_6.png");
                        _copyCount_7Image.EndInit();
                    }
                }
                return _copyCount_7Image;

            }
        }


        /// <summary>
        /// Image of Number of copy is 8
        /// </summary>
        public static BitmapImage CopyCount_8Image
        {
            get
            {
                // Count 8 loads icon_move_7.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_8Image == null)
                    {
                        _copyCount_8Image = new BitmapImage();
                        _copyCount_8Image.BeginInit();
                        _copyCount_8Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_7.png");
                        _copyCount_8Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_8Image == null)
                    {
                        _copyCount_8Image = new BitmapImage();
                        _copyCount_8Image.BeginInit();
                        _copyCount_8Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_7.png");
                        _copyCount_8Image.EndInit();
                    }
                }

                return _copyCount_8Image;

            }
        }

        /// <summary>
        /// Image of Number of copy is 9
        /// </summary>
        public static BitmapImage CopyCount_9Image
        {
            get
            {
                // Count 9 loads icon_move_8.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_9Image == null)
                    {
                        _copyCount_9Image = new BitmapImage();
                        _copyCount_9Image.BeginInit();
                        _copyCount_9Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_8.png");
                        _copyCount_9Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_9Image == null)
                    {
                        _copyCount_9Image = new BitmapImage();
                        _copyCount_9Image.BeginInit();
                        _copyCount_9Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_8.png");
                        _copyCount_9Image.EndInit();
                    }
                }
                return _copyCount_9Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is 10
        /// </summary>
        public static BitmapImage CopyCount_10Image
        {
            get
            {
                // Count 10 loads icon_move_9, the last numbered file.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_copyCount_10Image == null)
                    {
                        _copyCount_10Image = new BitmapImage();
                        _copyCount_10Image.BeginInit();
                        _copyCount_10Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_9.png");
                        _copyCount_10Image.EndInit();
                    }
                }
                else
                {
                    if (_copyCount_10Image == null)
                    {
                        _copyCount_10Image = new BitmapImage();
                        _copyCount_10Image.BeginInit();
                        _copyCount_10Image.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_9.png");
                        _copyCount_10Image.EndInit();
                    }
                }

                return _copyCount_10Image;
            }
        }

        /// <summary>
        /// Image of Number of copy is n
        /// </summary>
        public static BitmapImage CopyCount_nImage
        {
            get
            {
                // Unlike the numbered getters, this one reads the theme only inside the null
                // check. The outcome is the same, since in both shapes the first theme decides the
                // file.
                if (_copyCount_nImage == null)
                {
                    _copyCount_nImage = new BitmapImage();
                    _copyCount_nImage.BeginInit();
                    _copyCount_nImage.UriSource = (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light) 
                                                ? new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_n.png") 
                                                : new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_n.png");
                    _copyCount_nImage.EndInit();
                }
                return _copyCount_nImage;
            }
        }
        /// <summary>
        /// Counts 1 to 10 have their own icon, and -2 selects the "n" icon. Zero, other negatives
        /// and counts above 10 return null, which means no icon.
        /// </summary>
        public static BitmapSource GenerateCopyCountImage(int copyCount)
        {
            int _copyCount = copyCount;
            // Each case goes through its getter, so the image for a count is created the first
            // time that count is requested.
            switch (_copyCount)
            {
                case 1:
                    return CopyCount_1Image;
                case 2:
                    return CopyCount_2Image;
                case 3:
                    return CopyCount_3Image;
                case 4:
                    return CopyCount_4Image;
                case 5:
                    return CopyCount_5Image;
                case 6:
                    return CopyCount_6Image;
                case 7:
                    return CopyCount_7Image;
                case 8:
                    return CopyCount_8Image;
                case 9:
                    return CopyCount_9Image;
                case 10:
                    return CopyCount_10Image;
                // -(2) is the integer -2 written with parentheses. It is the one negative value
                // that has an icon.
                case -(2):
                    return CopyCount_nImage;
                default:
                    return null;
            }

        }

        /// <summary>
        /// Locked or not
        /// </summary>
        private static BitmapImage _lockImageSource = null;
        public static BitmapImage LockImageSource
        {
            get
            {
                // Same theme handling as the copy count getters: the branch decides the folder
                // only while the field is null.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_lockImageSource == null)
                    {
                        _lockImageSource = new BitmapImage();
                        _lockImageSource.BeginInit();
                        _lockImageSource.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_lock.png");
                        _lockImageSource.EndInit();
                    }
                }
                else
                {
                    if (_lockImageSource == null)
                    {
                        _lockImageSource = new BitmapImage();
                        _lockImageSource.BeginInit();
                        _lockImageSource.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_lock.png");
                        _lockImageSource.EndInit();
                    }
                }

                return _lockImageSource;
            }
        }
        /// <summary>
        /// Only protectFlag 1 shows the lock. Every other value returns null.
        /// </summary>
        public static BitmapSource GenerateLockImage(int protectFlag)
        {
            // Logged on every call, whatever the flag value.
            log.Info(string.Format("GenerateLockImage. protectFlag = {0}", protectFlag));
            // A local constant. Any value other than exactly 1, including 2 or -1, returns null.
            const int lockFlag = 1;
            if (lockFlag == protectFlag)
            {
                return LockImageSource;
            }
            return null;
        }

        /// <summary>
        /// Watched later or not
        /// </summary>
        private static BitmapImage _watchLaterImageSource = null;
        public static BitmapImage WatchLaterImageSource
        {
            get
            {
                // Same theme handling as the lock image. Both load from the VideoPlugin folder of
                // the theme that is active at first access.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_watchLaterImageSource == null)
                    {
                        _watchLaterImageSource = new BitmapImage();
                        _watchLaterImageSource.BeginInit();
                        _watchLaterImageSource.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_bookmark.png");
                        _watchLaterImageSource.EndInit();
                    }
                }
                else
                {
                    if (_watchLaterImageSource == null)
                    {
                        _watchLaterImageSource = new BitmapImage();
                        _watchLaterImageSource.BeginInit();
                        _watchLaterImageSource.UriSource = new Uri("pack://application:,,,../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_bookmark.png");
                        _watchLaterImageSource.EndInit();
                    }
                }
                
                return _watchLaterImageSource;
            }
        }

        /// <summary>
        /// The flag is not consulted, so this always returns the bookmark image. Visibility has to
        /// be decided elsewhere, for example through GenerateIsWatchLater.
        /// </summary>
        public static BitmapSource GenerateWatchLaterImage(bool isWatchLater)
        {
            return WatchLaterImageSource;
        }

        /// <summary>
        /// Returns its argument unchanged. GenerateWatchLaterImage ignores the same flag, so this
        /// is where the flag's value reaches the caller.
        /// </summary>
        public static bool GenerateIsWatchLater(bool isWatchLater)
        {
            // is watch later
            return isWatchLater;
        }

        /// <summary>
        /// Falls back to 0.9 when the setting is absent. When the lookup succeeds, the value is
        /// read through an "as" cast with no null check.
        /// </summary>
        public static double GenerateOpacity()
        {
            object settingvalue = null;
            // 0.9 is kept when GetSettingValue returns false, and settingvalue is then ignored.
            double opacityValue = 0.9;
            bool result = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OPACITYVALUE, out settingvalue);
            if (result)
            {
                var appOpacity = settingvalue as AppOpacityValue;
                // The stored OpacityValue is returned as is, with no clamping to a range.
                opacityValue = appOpacity.OpacityValue;
            }
            return opacityValue;
        }

        //Conflict warning image visibility
        public static System.Windows.Visibility GenerateConflictWarningImageVisiblity(int conflictid)
        {
            // Only state 2, conflict, shows the warning. The other states and unknown values keep
            // the icon hidden.
            System.Windows.Visibility conflictWarningVisibility = Visibility.Collapsed;
            //1:Uninvolved in conflict, 2:Conflict, 3:Leaves behind the conflict, 4:Omits the conflict
            if (2 == conflictid)
            {
                conflictWarningVisibility = Visibility.Visible;
            }
            return conflictWarningVisibility;
        }

        /// <summary>
        /// Six cached images for the schedule condition icons, all from the SchedulePlugin folder.
        /// GenerateConditionImage selects among them.
        /// </summary>
        private static BitmapImage _scheduleEverydayImageSource = null;
        private static BitmapImage _scheduleEveryweekImageSource = null;
        private static BitmapImage _scheduleMToFDayImageSource = null;
        private static BitmapImage _scheduleMToSDayImageSource = null;
        private static BitmapImage _scheduleBangumimeiImageSource = null;
        private static BitmapImage _scheduleAutoImageSource = null;

        /// <summary>
        /// Image of ScheduleEveryday
        /// </summary>
        public static BitmapImage ScheduleEverydayImageSource
        {
            get
            {
                // Returned for condition "d". The theme check sits outside the null check, as in
                // the copy count getters, so the first theme still decides the file.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_scheduleEverydayImageSource == null)
                    {
                        _scheduleEverydayImageSource = new BitmapImage();
                        _scheduleEverydayImageSource.BeginInit();
                        _scheduleEverydayImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_schedule_everyday.png");
                        _scheduleEverydayImageSource.EndInit();
                    }
                }
                else
                {
                    if (_scheduleEverydayImageSource == null)
                    {
                        _scheduleEverydayImageSource = new BitmapImage();
                        _scheduleEverydayImageSource.BeginInit();
                        _scheduleEverydayImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_schedule_everyday.png");
                        _scheduleEverydayImageSource.EndInit();
                    }
                }

                return _scheduleEverydayImageSource;
            }
        }

        /// <summary>
        /// Image of ScheduleEveryweek
        /// </summary>
        public static BitmapImage ScheduleEveryweekImageSource
        {
            get
            {
                // Returned for conditions w1 to w7, which all share this one icon.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_scheduleEveryweekImageSource == null)
                    {
                        _scheduleEveryweekImageSource = new BitmapImage();
                        _scheduleEveryweekImageSource.BeginInit();
                        _scheduleEveryweekImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_schedule_everyweek.png");
                        _scheduleEveryweekImageSource.EndInit();
                    }
                }
                else
                {
                    if (_scheduleEveryweekImageSource == null)
                    {
                        _scheduleEveryweekImageSource = new BitmapImage();
                        _scheduleEveryweekImageSource.BeginInit();
                        _scheduleEveryweekImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_schedule_everyweek.png");
                        _scheduleEveryweekImageSource.EndInit();
                    }
                }
                
                return _scheduleEveryweekImageSource;
            }
        }

        /// <summary>
        /// Image of Monday to Friday
        /// </summary>
        public static BitmapImage ScheduleMToFDayImageSource
        {
            get
            {
                // Returned for condition w15.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_scheduleMToFDayImageSource == null)
                    {
                        _scheduleMToFDayImageSource = new BitmapImage();
                        _scheduleMToFDayImageSource.BeginInit();
                        _scheduleMToFDayImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_schedule_mondayFriday.png");
                        _scheduleMToFDayImageSource.EndInit();
                    }
                }
                else
                {
                    if (_scheduleMToFDayImageSource == null)
                    {
                        _scheduleMToFDayImageSource = new BitmapImage();
                        _scheduleMToFDayImageSource.BeginInit();
                        _scheduleMToFDayImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_schedule_mondayFriday.png");
                        _scheduleMToFDayImageSource.EndInit();
                    }
                }

                return _scheduleMToFDayImageSource;
            }
        }

        /// <summary>
        /// Image of Monday to Saturday
        /// </summary>
        public static BitmapImage ScheduleMToSDayImageSource
        {
            get
            {
                // Returned for condition w16.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    if (_scheduleMToSDayImageSource == null)
                    {
                        _scheduleMToSDayImageSource = new BitmapImage();
                        _scheduleMToSDayImageSource.BeginInit();
                        _scheduleMToSDayImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_schedule_mondaySaturday.png");
                        _scheduleMToSDayImageSource.EndInit();
                    }
                }
                else
                {
                    if (_scheduleMToSDayImageSource == null)
                    {
                        _scheduleMToSDayImageSource = new BitmapImage();
                        _scheduleMToSDayImageSource.BeginInit();
                        _scheduleMToSDayImageSource.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_schedule_mondaySaturday.png");
                        _scheduleMToSDayImageSource.EndInit();
                    }
                }

                return _scheduleMToSDayImageSource;
            }
        }

        /// <summary>
        /// Image of Bangumimei
        /// </summary>
        public static BitmapImage ScheduleBangumimeiImageSource
        {
            // Like CopyCount_nImage, this picks the theme inside the null check, so the first
            // theme also sticks here.
            get
            {
                if (_scheduleBangumimeiImageSource == null)
                {
                    _scheduleBangumimeiImageSource = new BitmapImage();
                    _scheduleBangumimeiImageSource.BeginInit();
                    _scheduleBangumimeiImageSource.UriSource = (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                        ? new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_schedule_bangumimei.png")
                        : new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_schedule_bangumimei.png");
                    _scheduleBangumimeiImageSource.EndInit();
                }
                return _scheduleBangumimeiImageSource;
            }
        }

        /// <summary>
        /// Image of Auto
        /// </summary>
        public static BitmapImage ScheduleAutoImageSource
        {
            get
            {
                // Returned only when Conditionid is "1" and creatorId is 1000, 1100 or 1200.
                if (_scheduleAutoImageSource == null)
                {
                    _scheduleAutoImageSource = new BitmapImage();
                    _scheduleAutoImageSource.BeginInit();
                    _scheduleAutoImageSource.UriSource = (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                        ? new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_schedule_auto.png")
                        : new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_schedule_auto.png");
                    _scheduleAutoImageSource.EndInit();
                }
                return _scheduleAutoImageSource;
            }
        }

        /// <summary>
        /// Conditionid "1" shows the auto icon only for creator ids 1000, 1100 and 1200, and no
        /// icon otherwise. Any other id goes through the pattern switch. A null Conditionid throws
        /// at the Equals call.
        /// </summary>
        public static BitmapSource GenerateConditionImage(string Conditionid, int creatorId)
        {
            //Reservation condition icon display
            if (Conditionid.Equals("1"))
            {
                // Creator ids are matched exactly, so 1001 or 1300 fall out of the switch to the
                // null below.
                switch (creatorId)
                {
                    case 1000:
                    case 1100:
                    case 1200:
                        {
                            //Auto
                            return ScheduleAutoImageSource;
                        }
                }
                //This case shows no icon
                return null;
            }
            else
            { 
                // The string switch is exact and case-sensitive, so "W1", "w8" or "w1 " return
                // null.
                switch (Conditionid)
                {
                    //Every Day: d
                    case "d":
                        {
                            return ScheduleEverydayImageSource;
                        }
                    //Weekday:w1-w7 Regular playback
                    case "w1":
                    case "w2":
                    case "w3":
                    case "w4":
                    case "w5":
                    case "w6":
                    case "w7":
                        {
                            return ScheduleEveryweekImageSource;
                        }
                    //Monday to Friday: w15,Monday to Saturday: w16
                    case "w15":
                        {
                            return ScheduleMToFDayImageSource;
                        }
                    case "w16":
                        {
                            return ScheduleMToSDayImageSource;
                        }
                    //Bangumimei (programme related): S001
                    case "S001":
                        {
                            return ScheduleBangumimeiImageSource;
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
        }
        /// <summary>
        /// Returns null when the item is unchecked, or when the colour table has no entry for the
        /// key.
        /// </summary>
        public static LinearGradientBrush GenerateGenreColor(long? firstGenre,bool isChecked)
        {
           // Unchecked items get no brush at all, before the genre is looked at.
           if (!isChecked)
            {
                return null;
            }
            // An item without a genre uses the GENRE_OTHER colour, if the table defines it.
            if (!firstGenre.HasValue)
            {
                // When the table has no GENRE_OTHER entry, a genre-less item falls through to the
                // final log line and returns null.
                if (ClassificationColor.GetInstance().LargeClassificationColor.ContainsKey(GENRE_OTHER))
                {
                    log.Info("GenerateGenreColor. Item Has no genre, return Other color");
                    // The as cast returns null when the stored entry is not a LinearGradientBrush,
                    // so an entry of another brush type also yields null.
                    return ClassificationColor.GetInstance().LargeClassificationColor[GENRE_OTHER] as LinearGradientBrush;
                }

            }
            else
            {
                // The top nibble of the 16-bit genre code is the table key. For example, 0x1234
                // shifted right by 12 gives 0x1.
                firstGenre = firstGenre >> 12;
                // Values above 0xFFFF give keys above 0xF after the shift. For example, 0x12345
                // gives 0x12, and that key is looked up as it stands.
                if (ClassificationColor.GetInstance().LargeClassificationColor.ContainsKey(firstGenre.Value))
                {
                    log.Info("GenerateGenreColor. Item Has genre, return genre color");
                    return ClassificationColor.GetInstance().LargeClassificationColor[firstGenre.Value] as LinearGradientBrush;
                }
            }
            // Shared end for both branches: the table had no entry for GENRE_OTHER or for the
            // shifted genre.
            log.Info("GenerateGenreColor. LargeClassificationColor has no this genre color");
            return null;
        }
        /// <summary>
        /// Same key rules as GenerateGenreColor, applied to the hover colour table.
        /// </summary>
        public static LinearGradientBrush GenerateGenreHoverColor(long? firstGenre, bool isChecked)
        {
            // Same early exit for unchecked items as GenerateGenreColor.
            if (!isChecked)
            {
                return null;
            }
            if (!firstGenre.HasValue)
            {
                // Reads ClassificationHoverColor, a separate singleton table. A key present in the
                // normal colour table may be absent here, which gives an item a colour but no
                // hover colour.
                if (ClassificationHoverColor.GetInstance().LargeClassificationHoverColor.ContainsKey(GENRE_OTHER))
                {
                    log.Info("GenerateGenreHoverColor. Item Has no genre, return Other color");
                    return ClassificationHoverColor.GetInstance().LargeClassificationHoverColor[GENRE_OTHER] as LinearGradientBrush;
                }

            }
            else
            {
                // The top nibble is extracted here as well. For example, 0xF000 gives the key 0xF,
                // the same key as GENRE_OTHER.
                firstGenre = firstGenre >> 12;
                if (ClassificationHoverColor.GetInstance().LargeClassificationHoverColor.ContainsKey(firstGenre.Value))
                {
                    log.Info("GenerateGenreHoverColor. Item Has genre, return genre hover color");
                    // As in the normal colour method, an entry that is not a LinearGradientBrush
                    // comes back as null.
                    return ClassificationHoverColor.GetInstance().LargeClassificationHoverColor[firstGenre.Value] as LinearGradientBrush;
                }
            }
            log.Info("GenerateGenreHoverColor. LargeClassificationHoverColor has no this genre hover color");
            // Reached when the hover table has no entry for the key that was tried.
            return null;
        }
    }
}
