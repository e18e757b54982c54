/*
 * Builds the DetailItem that a detail dialog shows, either from a recorded video
 * (SetVideoDetailItem) or from a programme guide entry and its optional reservation
 * (GetDetailInfoItem, which ShowEPGDetail calls before opening the dialog modally). The
 * recorded-video path first copies fields straight from the record. Private helpers then write the
 * channel, genre and audio data into the same item. Device, storage and logo lookups all go
 * through the shared device manager from ObrinixPCommonFactory, and display strings come from the
 * resource dictionary or the Classification tables. GetQualityText and GetStorageInfo are public
 * and are reused for reservation data.
 */
namespace Obrinix.Presentation.ScheduleDialog
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrinix.Business;
    using Obrinix.Common;
    using Obrinix.Presentation.ComDef;

    /// <summary>
    /// The detail info util.
    /// </summary>
    public class DetailInfoUtil
    {
        /// <summary>
        /// The HIG h_ hd d_ loca l_ data.
        /// </summary>
        private const int HIGH_HDD_LOCAL_DATA = 1;

        /// <summary>
        /// 将数据转换为详细数据。
        /// </summary>
        /// <param name="pluginId">插件ID。</param>
        /// <param name="obrinixRecord">内容数据。</param>
        /// <param name="detailitem">输出数据。</param>
        public static void SetVideoDetailItem(PLUGINID pluginId, ObrinixRecord obrinixRecord, ref DetailItem detailitem)
        {
            var record = obrinixRecord.Record;

            // If the record is missing, the method returns before assigning detailitem, so the
            // caller keeps whatever item it passed in.
            if (null == record)
            {
                return;
            }

            // A fresh item replaces the caller's, so no values from an earlier call survive; the
            // ref parameter is what hands it back.
            detailitem = new DetailItem();

            detailitem.Plugin = pluginId;

            // The device attached to the wrapper wins; only when it or its properties are absent
            // is the device searched for by the record's DeviceId among all known devices. If
            // neither finds one, ObrinixDeviceType and DeviceProperties keep their defaults, which
            // affects the capacity check further down.
            if (obrinixRecord.CurrentDevice != null && obrinixRecord.CurrentDevice.Properties != null)
            {
                // record所在设备的类型以及该设备自身的属性（如FirmwareVersion）
                detailitem.ObrinixDeviceType = obrinixRecord.CurrentDevice.Properties.DeviceType;

                detailitem.DeviceProperties = obrinixRecord.CurrentDevice.Properties;
            }
            else if (!string.IsNullOrEmpty(obrinixRecord.Record.DeviceId))
            {
                var deviceServices = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.AllDeviceCollection;
                var deviceWhereRecordIsFrom =
                    deviceServices.FirstOrDefault(d => d.Properties != null && d.Properties.Id == obrinixRecord.Record.DeviceId);

                if (deviceWhereRecordIsFrom != null)
                {
                    // record所在设备的类型以及该设备自身的属性（如FirmwareVersion）
                    detailitem.ObrinixDeviceType = deviceWhereRecordIsFrom.Properties.DeviceType;

                    detailitem.DeviceProperties = deviceWhereRecordIsFrom.Properties;
                }
            }

            detailitem.CanMove = record.CanMove;
            detailitem.BroadcastingType = (BroadcastingType)record.broadcastingType;
            // This raw number holds only until GetChannelInfo below, which overwrites
            // ChannelNumber with the main channel part whenever a device manager is available.
            detailitem.ChannelNumber = record.channelNumber;
            detailitem.RecordingFlag = record.recordingFlag;

            detailitem.StartDate = OBRINIXTool.ConvertToDateTime(record.startDateTime);
            detailitem.Title = record.title;

            detailitem.DigitalCopyControl = record.copyControl;
            detailitem.ParentalRating = record.parentalRating;
            detailitem.Subtitle = record.captionInfo;
            detailitem.Summary = record.description;

            var information = new List<string> { record.descriptionLong };

            // Passes false so the external HDD connection is not checked, and the record's outer
            // storage name, when set, is used as is instead of a search.
            detailitem.ScheduleListDevice = GetStorageInfo(record.DeviceId, record.storageId, false, record.outerStorageName);

            detailitem.Information = information;
            detailitem.VideoFormat = record.componentType;
            detailitem.DubbingNumberImagePath = obrinixRecord.CopyCountImage;
            detailitem.DubbingNumberToolTip = obrinixRecord.CopyCountToolTip;

            var videoInformation = new List<long>
                                   {
                                       record.componentType
                                   };

            detailitem.VideoInformation = videoInformation;

            // Both are derived from the record's start time and its duration in seconds;
            // GetEndTime and GetTimeSpan show how minutes carry and hours wrap.
            detailitem.EndDate = GetEndTime(record);
            detailitem.Duration = GetTimeSpan(record);

            // A zero total size shows "- MB", except on the BRAVIA_TV and simulator device types,
            // where zero is formatted like any other size.
            if (record.containerSize.main + record.containerSize.mobile == 0 && detailitem.ObrinixDeviceType != DeviceType.BRAVIA_TV && detailitem.ObrinixDeviceType != DeviceType.SoapClientDeviceSimulator)
            {
                detailitem.ScheduleListCapacity = "- MB";
            }
            else
            {
                // The main and mobile container sizes are summed and formatted with 1024 as the
                // step between units.
                detailitem.ScheduleListCapacity = FileSizeUtility.SizeToString(
                    record.containerSize.main + record.containerSize.mobile, 1024);
            }

            var isLocalData = false;
            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Needs at least one local device, since First throws on an empty collection. The
            // record counts as local data only when its device equals this first local device,
            // which lets GetQualityText pick the high-quality local label.
            var localDevice = deviceManager.LocalDeviceCollection.First();
            var deviceOfTheRecord = deviceManager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);

            if (localDevice.Equals(deviceOfTheRecord))
            {
                isLocalData = true;
            }

            detailitem.ScheduleListInfo = GetQualityText(record.quality, isLocalData, record.contentQuality);

            // Runs after the direct copies because it replaces ChannelNumber and adds the branch,
            // service name and logo; the genre and audio helpers then fill their lists in the same
            // item.
            GetChannelInfo(record, ref detailitem);
            GetClassification(record, detailitem);
            GetAudioInformation(record, detailitem);

            detailitem.OpacityValue = obrinixRecord.VideoOpacity;
        }

        /// <summary>
        /// 終了時刻を取得。
        /// </summary>
        /// <param name="record">レコード</param>
        /// <returns>終了時刻。</returns>
        private static DateTime GetEndTime(Record record)
        {
            // Only the hour and minute of the start are used, and leftover duration seconds are
            // dropped. Example: a 22:50 start with 5400 s gives hour 23 and minute 80, which
            // carries to 24:20 and wraps to 0:20.
            var starttime = OBRINIXTool.ConvertToDateTime(record.startDateTime);
            DateTime endtime;
            endtime = default(DateTime);
            var hour = starttime.Hour;
            var min = starttime.Minute;
            var durationSeconds = record.duration;
            hour += durationSeconds / 3600; // 算出された秒数を秒で除算し、加算
            min += (durationSeconds % 3600) / 60; // 秒に加算後の総秒数～3600で除算して60を超えている場合は分に加算
            if (min > 59)
            {
                hour += min / 60;
                min %= 60;
            }

            if (hour > 23)
            {
                hour %= 24;
            }

            // The string holds a time without a date, so the parsed DateTime carries the current
            // date rather than the programme's date.
            endtime = Convert.ToDateTime(hour + ":" + min + ":00");
            return endtime;
        }

        private static TimeSpan GetTimeSpan(Record record)
        {
            // Splits the duration in seconds into hours, minutes and seconds, and hours wrap
            // modulo 24. Example: 90061 s (25 h 1 min 1 s) becomes 01:01:01, so whole days are
            // lost.
            var hour = record.duration / 3600;
            var min = (record.duration % 3600) / 60;
            var sec = record.duration % 60;

            if (min > 59)
            {
                hour += min / 60;
                min %= 60;
            }

            if (hour > 23)
            {
                hour %= 24;
            }

            return new TimeSpan(hour, min, sec);
        }

        /// <summary>
        /// 品質情報文字列を取得。
        /// </summary>
        /// <returns>品質情報文字列。</returns>
        /// <param name="recordQuality">品質。</param>
        /// <param name="isLocalData">ローカル録画データかどうか。</param>
        /// <param name="contentQuality">ローカル録画データの場合の画質。</param>
        public static string GetQualityText(int recordQuality, bool isLocalData = false, int contentQuality = 0)
        {
            // 品質情報文字列
            string qualityText = string.Empty;

            // ローカル録画データの場合かつ、画質が高の場合
            if (isLocalData && HIGH_HDD_LOCAL_DATA == contentQuality)
            {
                // Local recordings whose content quality equals HIGH_HDD_LOCAL_DATA get the
                // D_DETAIL_22_3 label whatever recordQuality is; all other cases go through the
                // recordQuality switch.
                qualityText =
                    (string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_3");
            }
            else
            {
                // デフォルト値を設定
                string key = "D_DETAIL_22_2";

                // 品質値を文字列化する
                switch (recordQuality)
                {
                    // The value 101 and any unlisted value keep the default key D_DETAIL_22_2, so
                    // every quality maps to some resource key. Example: 220 selects D_DETAIL_22_6.
                    case 100:
                        key = "D_DETAIL_22_1";
                        break;
                    case 101:
                        break;
                    case 210:
                        key = "D_DETAIL_22_5";
                        break;
                    case 220:
                        key = "D_DETAIL_22_6";
                        break;
                    case 230:
                        key = "D_DETAIL_22_7";
                        break;
                    case 500:
                        key = "D_DETAIL_22_4";
                        break;
                    case 240:
                        key = "D_DETAIL_22_8";
                        break;
                    case 250:
                        key = "D_DETAIL_22_9";
                        break;
                    case 260:
                        key = "D_DETAIL_22_10";
                        break;
                    case 270:
                        key = "D_DETAIL_22_11";
                        break;
                    default:
                        // ないのでしない
                        break;
                }

                // The resource is cast to string, so the dictionary entry for the key is expected
                // to be a string.
                qualityText = (string)GetString.GetResourceFromResourceDictionary(key);
            }

            return qualityText;
        }

        /// <summary>
        /// 録画データ・放送番組のストレージ情報を取得
        /// </summary>
        /// <param name="deviceid">ID</param>
        /// <param name="storageid">用途情報</param>
        /// <param name="checkConnectingOfNasneOuterHdd">Nasneの外付けHDD以外の設定の場合、接続確認の有無</param>
        /// <param name="outerStorageName">Nasneの外付けHDDのストレージ名 null以外の場合は検索を行わず、outerStorageNameを利用する</param>
        /// <returns>ストレージ名</returns>
        public static string GetStorageInfo(string deviceid, int storageid, bool checkConnectingOfNasneOuterHdd = true, string outerStorageName = null)
        {
            // Returns null when there is no device manager or no device with this id. Otherwise it
            // starts from an empty string, and appending a null name still leaves an empty string,
            // so a found device never yields null.
            string result = null;

            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (deviceManager != null)
            {
                var service = deviceManager.GetDeviceServiceFromAllDeviceByID(deviceid);

                if (service != null)
                {
                    result = string.Empty;
                    result +=
                        DeviceServiceWithHddInfo.GetInstance().StorageIdToName(
                            service, storageid, checkConnectingOfNasneOuterHdd, outerStorageName);
                }
            }

            return result;
        }

        /// <summary>
        /// チャンネル表示情報取得
        /// </summary>
        /// <param name="record">番組情報</param>
        /// <param name="detailitem">チャンネル表示情報の設定先</param>
        private static void GetChannelInfo(Record record, ref DetailItem detailitem)
        {
            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (deviceManager != null)
            {
                // 先頭の2桁を削除し、残りを
                // DigitalChannelNumber = "0101"の場合、下記を設定
                // ChannelNumber = 10;
                // BranchNumber = 1;
                var channel = record.channelNumber;
                // Keeps only the last four digits, then splits off the final digit as the branch.
                // Example: 1234567 becomes 4567, giving branch 7 and main channel 456.
                channel = channel % 10000;
                var subChannel = channel % 10;
                var mainChannel = (channel - subChannel) / 10;
                detailitem.ChannelNumber = mainChannel;
                detailitem.BranchNumber = subChannel;

                detailitem.ServiceName = record.channelName;

                // The logo is looked up by device, broadcasting type and service id; without a
                // logo or bitmap, the item's existing ChannelBitmapSource is left unchanged.
                var logo = deviceManager.GetChannelLogo(record.DeviceId, (BroadcastingType)record.broadcastingType, (uint)record.serviceId);

                if (logo != null && logo.BitmapSource != null)
                {
                    detailitem.ChannelBitmapSource = logo.BitmapSource;
                }
            }
        }

        /// <summary>
        /// シャンル情報取得
        /// </summary>
        /// <param name="record">シャンル情報の取得を行う番組情報</param>
        /// <param name="detailitem">シャンル情報の設定先</param>
        private static void GetClassification(Record record, DetailItem detailitem)
        {
            // The two lists are filled in step, so index i of each belongs to the same genre
            // entry; entries failing IsValidGenreId are skipped.
            List<int> mainGenreIds = new List<int>();
            List<int> subGenreIds = new List<int>();
            if (record.genre != null)
            {
                // 使用可能なジャンルのIndexを取得する
                foreach (var genre in record.genre)
                {
                    if (genre.IsValidGenreId)
                    {
                        mainGenreIds.Add(genre.MainGenreId);
                        subGenreIds.Add(genre.SubGenreId);
                    }
                }
            }

            var mainGenres = new List<string>();
            var subGenres = new List<string>();

            // 一件も使用可能なジャンルが無い場合はジャンル情報は未設定
            if (mainGenreIds.Count > 0)
            {
                var data = Classification.GetInstance();
                for (int i = 0; i < mainGenreIds.Count; i++)
                {
                    var mainGenreId = mainGenreIds[i];
                    var subGenreId = subGenreIds[i];
                    // The main id indexes the large table directly, and together with the sub id
                    // it indexes the nested middle table.
                    mainGenres.Add(data.LargeClassification[mainGenreId]);
                    subGenres.Add(data.MiddleClassification[mainGenreId][subGenreId]);
                }
            }
            else
            {
                // With no valid genre ids, the stored genre names are joined with "、" into a
                // single main-genre entry, e.g. ["A","B"] gives "A、B", while the middle list stays
                // empty.
                if ((null != record.genreNameFoRepairLocalVideo) && (0 < record.genreNameFoRepairLocalVideo.Length))
                {
                    var buf = string.Empty;
                    foreach (var str in record.genreNameFoRepairLocalVideo)
                    {
                        if (!string.IsNullOrEmpty(buf))
                        {
                            buf += "、";
                        }

                        buf += str;
                    }

                    mainGenres.Add(buf);
                }
                else
                {
                    //// デフォルト
                    mainGenres.Add("その他");
                    // With neither valid ids nor stored names, both lists get one "その他" entry.
                    subGenres.Add("その他");
                }
            }

            // リストに詰まっている情報を取得
            detailitem.LargeClassification = mainGenres;
            detailitem.MiddleClassification = subGenres;
        }

        /// <summary>
        /// 音声情報取得
        /// </summary>
        /// <param name="record">音声情報の取得を行う番組情報</param>
        /// <param name="detailitem">音声情報の設定先</param>
        private static void GetAudioInformation(Record record, DetailItem detailitem)
        {
            //// 音声情報取得
            var info = new List<long>();
            // Audio types are paired by index with audioInfo, and only those whose component tag
            // lies from 16 to 47 are kept. Example: tags 16 and 50 keep just the first type. A
            // type without a matching audioInfo entry is skipped.
            if (record.audioComponentTypes != null && record.audioComponentTypes.Length > 0)
            {
                var length = record.audioComponentTypes.Length;
                for (int i = 0; i < length; i++)
                {
                    //// componentTagが16～47の値時情報を取得
                    if (null != record.audioInfo && i < record.audioInfo.Length && 16 <= record.audioInfo[i].componentTag && 47 >= record.audioInfo[i].componentTag)
                    {
                        info.Add((long)record.audioComponentTypes[i]);
                    }
                }

                //// [録画予約-音声前処理]対象の音声情報が無い場合は全ての音声情報を付与
                if (0 == info.Count)
                {
                    // If the filter kept nothing, all types are added, so a non-empty input always
                    // yields a non-empty list.
                    for (int i = 0; i < length; i++)
                    {
                        info.Add((long)record.audioComponentTypes[i]);
                    }
                }
            }

            // A record without audio component types yields an empty list.
            detailitem.AudioInformation = info;
        }

        /// <summary>
        /// Opens the detail of a programme and of its reservation rs (or null): the dialog's
        /// reserve button opens the reservation editor, its delete button deletes rs.
        /// </summary>
        public static void ShowEPGDetail(EPGItem epgItem, RecordingSchedule rs, PLUGINID plugin)
        {
            List<ChannelItem> channels = null;
            // Channels are grouped by broadcasting type; a missing dictionary or a missing type
            // leaves channels null.
            var allChannels = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetAllChannelItem(GuideChannelMode.AllService);
            if (allChannels != null)
            {
                allChannels.TryGetValue(epgItem.BroadcastingType, out channels);
            }
            DetailItem detailItem = new DetailItem();
            // An empty list is passed when no channels were found, so the channel search in
            // GetDetailInfoItem finds nothing; isScheduled is 1 exactly when a reservation was
            // given.
            GetDetailInfoItem(detailItem, epgItem, channels ?? new List<ChannelItem>(), Classification.GetInstance(), rs, (rs == null) ? 0 : 1);
            // ShowDialog blocks until the user closes the dialog, which is owned by the
            // application's main window.
            new ObrinixDetailInformation(detailItem, plugin, epgItem, rs)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                // The dialog hands rs on for the schedule list only; for the guide its change
                // and delete take rs here (its reserve button shows only where rs is null).
                ReservedDelegate = schedule => ScheduleCommon.CreateRecordingSchedule(plugin == PLUGINID.SCHEDULE ? schedule : rs, epgItem, null),
                ReservedDelDelegate = schedule => ScheduleCommon.Delete(schedule ?? rs),
            }.ShowDialog();
        }

        /// <summary>
        ///  detailItemへepg情報を格納する。
        /// </summary>
        /// <param name="detailItem">詳細情報格納クラス.</param>
        /// <param name="epgItem">番組情報.</param>
        /// <param name="channelList">チャンネル情報.</param>
        /// <param name="classification">classification.</param>
        public static void GetDetailInfoItem(
            DetailItem detailItem,
            EPGItem epgItem,
            IList<ChannelItem> channelList,
            Classification classification,
            RecordingSchedule recordingSchedule,
            int isScheduled)
        {
            if (null != recordingSchedule)
            {
                // Reservation fields are set only when a schedule is given. Its estimated size is
                // multiplied by 1024 before being formatted with 1024 as the unit step.
                detailItem.RecordingFlag = recordingSchedule.recordingFlag;
                detailItem.ScheduleListDevice = DetailInfoUtil.GetStorageInfo(recordingSchedule.DeviceId, recordingSchedule.storageId);
                detailItem.ScheduleListInfo = DetailInfoUtil.GetQualityText(recordingSchedule.quality);
                detailItem.ScheduleListCapacity = FileSizeUtility.SizeToString(recordingSchedule.estimatedSize * 1024.0, 1024.0);
            }

            // チャンネル情報内より、PopEPG情報と合致するものを採用。採用したら出ます。
            foreach (ChannelItem channel in channelList)
            {
                // The first channel whose service id matches supplies the logo, number, branch and
                // name; with no match, these fields keep their earlier values.
                if (epgItem.ServiceId == channel.channel.serviceId)
                {
                    detailItem.ChannelBitmapSource = channel.BitmapSource;
                    detailItem.ChannelNumber = channel.channel.channelNumber;
                    detailItem.BranchNumber = channel.channel.branchNumber;
                    detailItem.ServiceName = channel.channel.serviceName;

                    break;
                }
            }

            detailItem.BroadcastingType = epgItem.BroadcastingType;
            detailItem.FreeCAmode = epgItem.Free_CA_mode;
            detailItem.Title = epgItem.Title;
            detailItem.StartDate = epgItem.StartDate;
            detailItem.EndDate = epgItem.EndDate;
            detailItem.Duration = epgItem.Duration;
            detailItem.DigitalCopyControl = epgItem.Digital_copy_control_copy_control_type;
            detailItem.ParentalRating = epgItem.Parental_rating;

            detailItem.IsScheduled = isScheduled;
            
            List<EPGItem.ContentDescriptor> buffer = epgItem.ContentList;
            List<string> LargeClassification = new List<string>();
            List<string> MiddleClassification = new List<string>();

            // With no content descriptors, both genre lists get one "その他"; otherwise each
            // descriptor's two nibble levels index the large table and the nested middle table.
            if (buffer.Count == 0)
            {
                LargeClassification.Add("その他");
                MiddleClassification.Add("その他");
            }

            foreach (EPGItem.ContentDescriptor item in buffer)
            {
                LargeClassification.Add(classification.LargeClassification[item.ContentNibbleLevel1]);                
                MiddleClassification.Add(classification.MiddleClassification[item.ContentNibbleLevel1][item.ContentNibbleLevel2]);
            }

            detailItem.LargeClassification = LargeClassification;
            detailItem.MiddleClassification = MiddleClassification;

            detailItem.Summary = epgItem.Detail;

            List<EPGItem.ExtendedEventDescriptor> Info = epgItem.ExtendList;
            List<string> GetInformation = new List<string>();
            foreach (EPGItem.ExtendedEventDescriptor item in Info)
            {
                // Each extended item becomes its description and its text, each followed by a
                // newline.
                GetInformation.Add(string.Format("{0}\n{1}\n", item.ItemDescriptionChar, item.ItemChar));
            }

            detailItem.Information = GetInformation;

            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // The programme counts as over when its end is before the main device's current time,
            // not the PC clock.
            if (epgItem.EndDate < deviceManager.GetDeviceTime(deviceManager.MainDevice))
            {
                detailItem.IsTimeOver = true;
            }
            else
            {
                detailItem.IsTimeOver = false;
            }

            // Subtitle is 1 only for data component id 8, and 0 otherwise.
            detailItem.Subtitle = (epgItem.Data_component_id == 8) ? 1 : 0;
            detailItem.VideoFormat = epgItem.Video_component;

            // Audio and video values are appended to the lists detailItem already holds rather
            // than replacing them. The item must therefore come with those lists created, and a
            // reused item would accumulate entries.
            foreach (EPGItem.AudioComponentDescriptor audioDescriptor in epgItem.AudioList)
            {
                detailItem.AudioInformation.Add(audioDescriptor.ComponentType);
            }

            detailItem.VideoInformation.Add(epgItem.Video_component);
        }
    }
}
