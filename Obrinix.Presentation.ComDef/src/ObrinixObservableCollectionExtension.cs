/*
 * Extension methods on ObservableCollection that sort rows and fill display properties of
 * recorded-video, recording-schedule and failed-recording rows from their underlying records. The
 * Depose methods walk a collection and derive logos, channel numbers, times, sizes, images,
 * tooltips, opacity and genre brushes through GenerateListPropertyFactory. Most of these are
 * filled only while empty, but visibility and status values are recomputed on every pass. The
 * Refresh methods redo a single aspect, optionally only for rows whose record's DeviceId matches a
 * given id. Genre brushes read the static S_AppGenreColor, which the Depose methods load only
 * while it is null and the two ChangeColor methods reload on every call, while
 * DeposeScheduleCollection fills its rows only after DeviceServiceWithHddInfo raises its
 * completion event.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Holds its state in public static fields, so every caller of these extensions shares the same
    /// colour setting and logger; every method changes the passed collection's items or their order
    /// in place rather than building new rows.
    /// </summary>
    public static class ObrinixObservableCollectionExtension
    {
        /// <summary>
        /// Shared logger used for the start and end messages of the refresh methods and for the
        /// per-row lock-image message in DeposeVideoCollection.
        /// </summary>
        public static ILogger logger = LoggerManager.Create(LoggerConfig.PresentationLib);
        /// <summary>
        /// Gets and set user program genre color setting.
        /// </summary>
        public static AppGenreColorSetting S_AppGenreColor = null;
        /// <summary>
        /// Gets and sets offline device list.
        /// </summary>
        public static List<DeviceService> S_OfflineDevices = new List<DeviceService>();
        /// <summary>
        /// Sort the specified collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">The specified collection</param>
        /// <param name="comparer">The specified comparer</param>
        /// <param name="sortDirection">The specified direction</param>
        public static void Sort<T>(this ObservableCollection<T> collection, IComparer<T> comparer, ListSortDirection sortDirection = ListSortDirection.Descending)
        {
            // Selection sort in place: for each position i the inner loop keeps in temp the index
            // of the best remaining element (largest for Descending, smallest for Ascending, as
            // judged by comparer), then swaps it into i. Example, descending on [3,1,2]: i=0 keeps
            // 3; at i=1 Compare(1,2) < 0, so temp becomes 2 and the swap gives [3,2,1]. It makes
            // O(n²) comparisons, and each swap writes through the indexer, so ObservableCollection
            // raises two Replace notifications per swap.
            int i = 0;
            int j = 0;
            int temp = 0;
            // An empty or one-element collection makes no comparisons and no swaps.
            for (i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                temp = i;
                for (j = i + 1; j < collection.Count; j++)
                {
                    // Compare(best so far, candidate) < 0 means the candidate ranks higher, so in
                    // descending mode it becomes the new best; a result of 0 never replaces the
                    // best, so the first of several equal elements stays chosen.
                    if (ListSortDirection.Descending == sortDirection && 0 > comparer.Compare(collection[temp], collection[j]))
                    {
                        temp = j;
                    }
                    else if (ListSortDirection.Ascending == sortDirection && 0 < comparer.Compare(collection[temp], collection[j]))
                    {
                        temp = j;
                    }
                }
                // item still holds the old value at i, so writing the best into i and item into
                // temp completes the swap; nothing is written when i already holds the best.
                if (temp != i)
                {
                    collection[i] = collection[temp];
                    collection[temp] = item;
                }
            }
        }

        /// <summary>
        /// Two-key sort: the first pass is the same selection sort by comparer1, and the second
        /// pass reorders elements that comparer1 finds equal by comparer2, in the same direction.
        /// The input is reordered in place, and a new collection holding the same elements in that
        /// final order is also returned.
        /// </summary>
        public static ObservableCollection<T> Sort<T>(this ObservableCollection<T> collection, IComparer<T> comparer1, IComparer<T> comparer2, ListSortDirection sortDirection = ListSortDirection.Descending)
        {
            int i = 0;
            int j = 0;
            int temp = 0;
            for (i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                temp = i;
                for (j = i + 1; j < collection.Count; j++)
                {
                    // comparer1(primary comparer)
                    if (ListSortDirection.Descending == sortDirection && 0 > comparer1.Compare(collection[temp], collection[j]))
                    {
                        temp = j;
                    }
                    else if (ListSortDirection.Ascending == sortDirection && 0 < comparer1.Compare(collection[temp], collection[j]))
                    {
                        temp = j;
                    }
                }
                if (temp != i)
                {
                    collection[i] = collection[temp];
                    collection[temp] = item;
                }
            }
            // Second pass: for each i, only later elements with comparer1.Compare(item,
            // collection[j]) == 0 are candidates, and the best of them by comparer2 is swapped
            // into i. Example, descending, after pass one [(5,a1),(5,a3),(2,b)]: at i=0 the keys
            // are equal and comparer2(a1,a3) < 0, so temp becomes 1 and the list starts with
            // (5,a3).
            for (i = 0; i < collection.Count; i++)
            {
                T item = collection[i];
                temp = i;
                for (j = i + 1; j < collection.Count; j++)
                {
                    // comparer1(primary comparer)
                    if (0 == comparer1.Compare(item, collection[j]))
                    {
                        if (ListSortDirection.Descending == sortDirection && 0 > comparer2.Compare(collection[temp], collection[j]))
                        {
                            temp = j;
                        }
                        else if (ListSortDirection.Ascending == sortDirection && 0 < comparer2.Compare(collection[temp], collection[j]))
                        {
                            temp = j;
                        }
                    }
                }
                if (temp != i)
                {
                    collection[i] = collection[temp];
                    collection[temp] = item;
                }
            }
            // The returned collection holds the same elements as the sorted input, in the same
            // order; later changes to one collection's order do not move the other's.
            ObservableCollection<T> result = new ObservableCollection<T>();
            foreach (T resultItem in collection)
            {
                result.Add(resultItem);
            }
            return result;
        }

        /// <summary>
        /// (suppliment)
        /// set the Video parameter to display UI
        /// E.g. spliced LogoImage etc.
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="ds"></param>
        public static void DeposeVideoCollection(this ObservableCollection<ObrinixRecord> collection, DeviceService ds)
        {
            // The whole fill pass runs inside a PfCheckInOut built from a format string, the
            // collection count (or "null") and a device label. mio.Result() is reached only when
            // the loop finishes, not on the null-collection return.
            using (var mio = new PfCheckInOut("[ObrinixObservableCollectionExtension] DeposeVideoCollection({0}, {1})", 
                collection == null ? "null" : string.Format("collection.Count={0}", collection.Count), ds == null ? "ds" : ds.Properties.Name))
            {
                if (collection == null)
                {
                    return;
                }
                // The colour setting is loaded here only while the shared static is null; later
                // passes reuse it until a ChangeColor method reloads it. The genre step at the end
                // of each row reads S_AppGenreColor.filterAreaValue.VideoArea.
                if (null == S_AppGenreColor)
                {
                    AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out S_AppGenreColor);
                }
                // Both classification colour tables are set on every call, before any row is
                // handled, even when the collection is empty.
                ClassificationColor.GetInstance().SetLargeClassificationColor();
                ClassificationHoverColor.GetInstance().SetLargeClassificationHoverColor();

                // Opacity and its title brush are computed once per call and applied to every row
                // whose VideoOpacity differs, so all processed rows end with the same pair.
                double opacity = GenerateListPropertyFactory.GenerateOpacity();
                SolidColorBrush titleColor = ObrinixTitleColor.GetTitleColor(opacity);
                foreach (var item in collection)
                {
                    // When a device with a non-empty Id is given, only rows whose record's
                    // DeviceId equals that Id (static object Equals, so a missing record counts as
                    // no match) are processed. When ds is null or its Id is empty, rows from every
                    // device are processed.
                    if (ds != null && ds.Properties != null && !string.IsNullOrEmpty(ds.Properties.Id) && !Equals(item?.Record?.DeviceId, ds.Properties.Id))
                    {
                        continue;
                    }
                    // Null rows and rows without a Record are skipped here; the null-conditional
                    // in the device check above lets them reach this line without throwing.
                    if (item == null || item.Record == null)
                    {
                        continue;
                    }
                    // Change tracking applies only when a device is given. A row whose
                    // ChangedCount equals the count stored at its last pass is skipped, and the
                    // stored count is updated before filling, so a repeat call skips the row until
                    // ChangedCount moves. Example: ChangedCount 4, stored 3, so the row is filled
                    // and the stored count becomes 4; the next call skips it. Calls with ds null
                    // fill every row and leave the stored count untouched.
                    if (ds != null)
                    {
                        if (item.ChangedCount == item.ChangedCountAtLastDepose)
                        {
                            continue;
                        }
                        item.ChangedCountAtLastDepose = item.ChangedCount;
                    }

                    // Logo generation has its own try with an empty catch, so an exception leaves
                    // ChannelLogo as it was and the rest of the row is still filled. A null logo
                    // also keeps the old value, which leaves it null and retried on the next pass.
                    try
                    {
                        if (item.ChannelLogo == null)
                        {
                            var logo = GenerateListPropertyFactory.GenerateChannelLogo(item.Record.broadcastingType, item.Record.serviceId, item.Record.DeviceId);
                            if (logo != null)
                            {
                                item.ChannelLogo = logo;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // These three visibilities are recomputed on every pass, unlike most of the
                    // properties below, which are generated only while empty.
                    item.NewImageVisibility = GenerateListPropertyFactory.GenerateNewImageVisibility(item.Record.playCount, item.Record.newFlag, item.DataType, item.Record.ValidPeriod);
                    item.RecordingImageVisibility = GenerateListPropertyFactory.GenerateRecordingImageVisibility(item.Record.recordingFlag, item.Record.recordingStopped);
                    item.ValidPeriodImageVisibility = GenerateListPropertyFactory.GenerateValidPeriodImageVisibility(item.DataType, item.Record.ValidPeriod);

                    // ChannelNumber and Duration count as missing when they are null or an empty
                    // string.
                    if (string.IsNullOrEmpty(item.ChannelNumber))
                    {
                        item.ChannelNumber = GenerateListPropertyFactory.GenerateChannelNumber(item.Record.channelNumber);
                    }
                    // Start time is regenerated when it is null or Duration is still empty;
                    // because Duration is filled right after, the first pass fills both and later
                    // passes keep them.
                    if (item.StartDateTime == null || string.IsNullOrEmpty(item.Duration))
                    {
                        item.StartDateTime = GenerateListPropertyFactory.GenerateStartDateTime(item.Record.startDateTime, item.Record.duration, item.Record.recordingFlag);
                    }
                    if (string.IsNullOrEmpty(item.Duration))
                    {
                        item.Duration = GenerateListPropertyFactory.GenerateDuration(item.Record.duration, item.Record.recordingFlag);
                    }
                    // Container size is filled only when recordingFlag is not 1, and is
                    // regenerated while it is null or the text "0MB", so a size that was zero on
                    // an earlier pass can still be replaced.
                    if (1 != item.Record.recordingFlag)
                    {
                        if (item.ContainerSize == null || item.ContainerSize == "0MB")
                        {
                            item.ContainerSize = GenerateListPropertyFactory.GenerationContainerSize(item.Record.containerSize);
                        }
                    }
                    // Quality image, storage image, storage tooltip and current device are
                    // generated once while null and then kept on later passes, even if the
                    // record's values change.
                    if (item.QualityImage == null)
                    {
                        item.QualityImage = GenerateListPropertyFactory.GenerateQualityImage(item.Record.quality, item.Record.contentQuality, item.DataType);
                    }
                    if (item.StorageIdImage == null)
                    {
                        item.StorageIdImage = GenerateListPropertyFactory.GenerateStorageIdImage(item.Record.DeviceId, item.Record.storageId, item.DeviceIndex);
                    }
                    if (item.StorageIdTooltipContent == null)
                    {
                        item.StorageIdTooltipContent = GenerateListPropertyFactory.GenerateStorageIdTooltipContent(item.Record.DeviceId);
                    }
                    if (item.CurrentDevice == null)
                    {
                        item.CurrentDevice = GenerateListPropertyFactory.GenerateCurrentDevice(item.Record.DeviceId);
                    }
                    // Copy image and tooltip are handled only for copyCount -2 and for values of 0
                    // or above; any other negative count leaves both unchanged. The tooltip is
                    // rebuilt only when the newly generated image differs from the current one by
                    // !=.
                    if (0 <= item.Record.copyCount || item.Record.copyCount == -2)
                    {
                        var copyCountImage = GenerateListPropertyFactory.GenerateCopyCountImage(item.Record.copyCount);
                        if (copyCountImage != item.CopyCountImage)
                        {
                            item.CopyCountImage = copyCountImage;
                            string tooltipText = string.Empty;
                            // Tooltip choice: -2 and 1 each map to a fixed resource string; 2
                            // through 10 format D_VIDEO_TOOPTIP_01 with copyCount - 1 (copyCount 5
                            // gives 4); 0, 15, and 11 or more fall to default and keep the empty
                            // tooltip.
                            switch (item.Record.copyCount)
                            {
                                // Free(icon: VIDEO_10075.png).
                                case -2:
                                    tooltipText = GetString.GetResourceFromResourceDictionary("D_VIDEO_TOOPTIP_04") as string;
                                    break;
                                // One-Copy(icon: VIDEO_10072.png).
                                case 1:
                                    tooltipText = GetString.GetResourceFromResourceDictionary("D_VIDEO_TOOPTIP_00") as string;
                                    break;
                                // No-Copy(icon: VIDEO_10076.png).
                                case -1:
                                    break;
                                // Unknown or other. icon: without icon
                                case 0:
                                case 15:
                                default:
                                    if (1 < item.Record.copyCount && item.Record.copyCount <= 10)
                                    {
                                        // Copy-Left-{0}(between 2-10)(icon: VIDEO_10073.png).
                                        tooltipText = string.Format(GetString.GetResourceFromResourceDictionary("D_VIDEO_TOOPTIP_01") as string, item.Record.copyCount - 1);
                                    }
                                    break;
                            }
                            item.CopyCountToolTip = tooltipText;
                        }
                    }
                    // The lock image is regenerated only when its presence disagrees with
                    // protectFlag: no image while protectFlag is 1, or an image while it is
                    // anything but 1. Otherwise the existing image and tooltip are kept and an
                    // info line is logged for that row.
                    if ((null == item.LockImage && 1 == item.Record.protectFlag) ||
                        (null != item.LockImage && 1 != item.Record.protectFlag))
                    {
                        item.LockImage = GenerateListPropertyFactory.GenerateLockImage(item.Record.protectFlag);
                        if (1 == item.Record.protectFlag)
                        {
                            item.LockToolTip = GetString.GetResourceFromResourceDictionary("D_VIDEO_TOOPTIP_02") as string;
                        }
                        else
                        {
                            item.LockToolTip = string.Empty;
                        }
                    }
                    else
                    {
                        logger.Info("DeposeVideoCollection. Don't update LockImage");
                    }
                    // WatchLaterImage is generated once while null, whereas IsWatchLater is
                    // recomputed from the record on every pass.
                    if (item.WatchLaterImage == null)
                    {
                        item.WatchLaterImage = GenerateListPropertyFactory.GenerateWatchLaterImage(item.Record.IsWatchLater);
                    }
                    item.IsWatchLater = GenerateListPropertyFactory.GenerateIsWatchLater(item.Record.IsWatchLater);
                    // Opacity and title brush are written together, and only when the opacity
                    // changed, so rows already at the current value are not set again.
                    if (opacity != item.VideoOpacity)
                    {
                        item.VideoOpacity = opacity;
                        item.TitleColor = titleColor;
                    }

                    // With no genres the factory gets a null id. Otherwise the GenreId of the
                    // first genre whose MainGenreId is not 12, 13 or 14 is used, and both brushes
                    // become white if every genre has one of those main ids. Example: genres with
                    // main ids 13 and then 5 use the second genre's GenreId.
                    if (item.Record.genre == null || item.Record.genre.Length == 0)
                    {
                        item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(null, S_AppGenreColor.filterAreaValue.VideoArea);
                        item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(null, S_AppGenreColor.filterAreaValue.VideoArea);
                    }
                    else
                    {
                        long? tempId = null;
                        foreach (Obrinix.Common.Record.Genre genre in item.Record.genre)
                        {
                            int lv1 = genre.MainGenreId;
                            if (12 != lv1 &&
                                13 != lv1 &&
                                14 != lv1)
                            {
                                tempId = genre.GenreId;
                                break;
                            }
                        }
                        if (!tempId.HasValue)
                        {
                            item.GenreColor = System.Windows.Media.Brushes.White;
                            item.GenreHoverColor = System.Windows.Media.Brushes.White;
                        }
                        else
                        {
                            item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(tempId, S_AppGenreColor.filterAreaValue.VideoArea);
                            item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(tempId, S_AppGenreColor.filterAreaValue.VideoArea);
                        }
                    }
                }
                mio.Result();
            }
        }

        /// <summary>
        /// Refresh Video Watch Later Image status.
        /// </summary>
        /// <param name="collection">The specified collection</param>
        /// <param name="pos">The specified postion</param>
        /// <param name="isWatchLater">The specified status</param>
        public static void RefreshVideoCollectionWatchLaterImage(this ObservableCollection<ObrinixRecord> collection, int pos, bool isWatchLater)
        {
            // pos + 1 <= Count is the same as pos < Count, so a position past the end does
            // nothing. Only the IsWatchLater flag is set; WatchLaterImage is not regenerated here,
            // and a row whose Record is null is left alone.
            if (collection == null)
            {
                return;
            }
            if (pos + 1 <= collection.Count && collection[pos].Record != null)
            {
                collection[pos].IsWatchLater = isWatchLater;
            }
        }

        /// <summary>
        /// Refresh Video Channel Logo.
        /// </summary>
        /// <param name="collection">The specified collection</param>
        /// <param name="deviceId">The specified device id</param>
        public static void RefreshVideoChannelLogo(this ObservableCollection<ObrinixRecord> collection, string deviceId)
        {
            // The start message is logged on every call, but a null collection returns before the
            // finish message.
            logger.Info("UI Video : Start refresh channel logo.");
            if (collection == null)
            {
                return;
            }
            // A null deviceId refreshes every row; otherwise only rows whose record's DeviceId
            // equals it by string == are refreshed. In both branches the logo is replaced only
            // when the factory returns a BitmapImage with a StreamSource; a result of another type
            // becomes null through 'as' and is ignored, so the old logo stays.
            if (deviceId == null)
            {
                foreach (ObrinixRecord item in collection)
                {
                    if (item != null && item.Record != null)
                    {
                        var channelLogo =
                            GenerateListPropertyFactory.GenerateChannelLogo(item.Record.broadcastingType, item.Record.serviceId, item.Record.DeviceId) as BitmapImage;
                        if (channelLogo != null && channelLogo.StreamSource != null) //网络无法连接，显示默认LOGO
                        {
                            item.ChannelLogo = channelLogo;
                        }
                    }
                }
            }
            else
            {
                foreach (ObrinixRecord item in collection)
                {
                    if (item != null && item.Record != null && item.Record.DeviceId == deviceId)
                    {
                        var channelLogo =
                            GenerateListPropertyFactory.GenerateChannelLogo(item.Record.broadcastingType, item.Record.serviceId, item.Record.DeviceId) as BitmapImage;
                        if (channelLogo != null && channelLogo.StreamSource != null) //网络无法连接，显示默认LOGO
                        {
                            item.ChannelLogo = channelLogo;
                        }
                    }
                }
            }
            logger.Info("UI Video : Finish refresh channel logo.");
        }

        /// <summary>
        /// Refresh the genre color of video record.
        /// (not include separator genre color)
        /// </summary>
        /// <param name="Collection">The specified collection</param>
        public static void RefreshVideoChangeColor(this ObservableCollection<ObrinixRecord> Collection)
        {
            // Reloads the colour setting on every call, overwriting the shared static the Depose
            // methods read, and returns without touching any row if the load gives null. The loop
            // expects every item and its Record to be non-null, and it chooses genres as
            // DeposeVideoCollection does.
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out S_AppGenreColor);
            if (null == S_AppGenreColor)
            {
                return;
            }
            if (Collection != null)
            {
                foreach (var item in Collection)
                {
                    if (item.Record.genre == null || item.Record.genre.Length == 0)
                    {
                        item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(null, S_AppGenreColor.filterAreaValue.VideoArea);
                        item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(null, S_AppGenreColor.filterAreaValue.VideoArea);
                    }
                    else
                    {
                        long? tempId = null;
                        foreach (Obrinix.Common.Record.Genre genre in item.Record.genre)
                        {
                            int lv1 = genre.MainGenreId;
                            if (12 != lv1
                                && 13 != lv1
                                && 14 != lv1)
                            {
                                tempId = genre.GenreId;
                                break;
                            }
                        }
                        if (!tempId.HasValue)
                        {
                            item.GenreColor = System.Windows.Media.Brushes.White;
                            item.GenreHoverColor = System.Windows.Media.Brushes.White;
                        }
                        else
                        {
                            item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(tempId, S_AppGenreColor.filterAreaValue.VideoArea);
                            item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(tempId, S_AppGenreColor.filterAreaValue.VideoArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// (supplement)
        /// Change Schedule data convert to property on UI for display.
        /// </summary>
        /// <param name="collection">The specified collection</param>
        /// <param name="prepared">Called once the rows have their values (after the devices' HDD information)</param>
        public static void DeposeScheduleCollection(this ObservableCollection<ObrinixRecordingSchedule> collection, Action prepared = null)
        {
            // A null collection returns without subscribing to the completion event and without
            // invoking prepared.
            if (collection == null)
            {
                return;
            }
            if (null == S_AppGenreColor)
            {
                AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out S_AppGenreColor);
            }

            #region Async Event
            // handler starts as null so that the lambda can refer to itself and unsubscribe on its
            // first run; each call of this method therefore handles at most one completion event.
            EventHandler<AsyncEventWithNoDataArgs> handler = null;

            handler += (s, e) =>
            {
                // Unsubscribing first keeps later completions from running this fill again for the
                // same collection.
                DeviceServiceWithHddInfo.GetInstance().SetDeviceServiceInfoCompleted -= handler;

                // The collection is captured and read only when the event fires, so rows added or
                // removed between the call and completion are seen, and opacity is computed at
                // that moment.
                double opacity = GenerateListPropertyFactory.GenerateOpacity();
                foreach (var item in collection)
                {
                    if (item == null || item.RecordingSchedule == null)
                    {
                        continue;
                    }
                    var schedule = item.RecordingSchedule;
                    // Status fields (conflict warning, program not found, HDD warning when
                    // mediaRemainAlertId is non-zero, STB sync error and status) are recomputed on
                    // every run, while logo, channel number, start time, duration and size below
                    // are filled only while null.
                    item.ConflictWarningImageVisiblity =
                        GenerateListPropertyFactory.GenerateConflictWarningImageVisiblity(schedule.conflictId);
                    item.IsNextProgramNotFound =
                        RecordingSchedule.IsNotFoundProgramSchedule(schedule);
                    item.IsWarningHddSize =
                        (0 != schedule.mediaRemainAlertId) ? true : false;
                    item.StbSyncErrorReason = schedule.stbSyncErrorReason;
                    item.StbSyncStatus = schedule.stbSyncStatus;
                    if (item.ScheduleOpacity != opacity)
                    {
                        item.ScheduleOpacity = opacity;
                    }
                    if (item.ChannelLogo == null)
                    {
                        item.ChannelLogo = GenerateListPropertyFactory.GenerateChannelLogo(schedule.broadcastingType, schedule.serviceId, schedule.DeviceId);
                    }
                    if (item.ChannelNumber == null)
                    {
                        item.ChannelNumber = GenerateListPropertyFactory.GenerateChannelNumber(schedule.channelNumber);
                    }
                    if (item.StartDateTime == null)
                    {
                        item.StartDateTime = GenerateListPropertyFactory.GenerateStartDateTime(schedule.startDateTime, schedule.duration);
                    }
                    // Condition image, quality image, storage image, its tooltip and current
                    // device are regenerated on every run; quality always passes content quality 0
                    // and the online data source.
                    item.ConditionImage = GenerateListPropertyFactory.GenerateConditionImage(schedule.conditionId, schedule.creatorId);
                    if (item.Duration == null)
                    {
                        item.Duration = GenerateListPropertyFactory.GenerateDuration(schedule.duration);
                    }
                    if (item.ContainerSize == null)
                    {
                        item.ContainerSize = GenerateListPropertyFactory.GenerationContainerSize(schedule.estimatedSize);
                    }
                    item.QualityImage = GenerateListPropertyFactory.GenerateQualityImage(schedule.quality, 0, DataSource.DataSource_Online);
                    item.StorageIdImage = GenerateListPropertyFactory.GenerateScheduleStorageIdImage(schedule.DeviceId, schedule.storageId, item.DeviceIndex);
                    item.StorageIdTooltipContent = GenerateListPropertyFactory.GenerateStorageIdTooltipContent(schedule.DeviceId);
                    item.CurrentDevice = GenerateListPropertyFactory.GenerateCurrentDevice(schedule.DeviceId);
                    // The main level is taken as genre.id >> 12: id 0x3002 gives 3 and is used,
                    // while an id whose shifted value is 12, 13 or 14 (for non-negative ids,
                    // 0xC000 through 0xEFFF) is passed over. With none usable both brushes are
                    // white, and with no genres the factory gets a null id; colours come from
                    // ScheduleArea.
                    if (schedule.genre == null || schedule.genre.Length == 0)
                    {
                        item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(null, S_AppGenreColor.filterAreaValue.ScheduleArea);
                        item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(null, S_AppGenreColor.filterAreaValue.ScheduleArea);
                    }
                    else
                    {
                        long? tempId = null;
                        foreach (Obrinix.Common.RecordingSchedule.Genre genre in schedule.genre)
                        {
                            if (12 != (genre.id >> 12)
                                && 13 != (genre.id >> 12)
                                && 14 != (genre.id >> 12))
                            {
                                tempId = genre.id;
                                break;
                            }
                        }
                        if (!tempId.HasValue)
                        {
                            item.GenreColor = System.Windows.Media.Brushes.White;
                            item.GenreHoverColor = System.Windows.Media.Brushes.White;
                        }
                        else
                        {
                            item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(tempId, S_AppGenreColor.filterAreaValue.ScheduleArea);
                            item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(tempId, S_AppGenreColor.filterAreaValue.ScheduleArea);
                        }
                    }
                }
                // prepared runs inside the handler after every row is filled, so a caller that
                // needs the filled rows must wait for this callback rather than for the method's
                // return.
                prepared?.Invoke();
            };
            // Subscribing before SetDeviceServiceInfo means the completion is caught even if it is
            // raised during that call; unless it is raised that way, this method returns before
            // any row is filled.
            DeviceServiceWithHddInfo.GetInstance().SetDeviceServiceInfoCompleted += handler;
            DeviceServiceWithHddInfo.GetInstance().SetDeviceServiceInfo();
            #endregion Async Event
        }

        /// <summary>
        /// Refresh Schedule channel logo.
        /// </summary>
        /// <param name="collection">The specified collection</param>
        /// <param name="deviceId">The specified device Id</param>
        public static void RefreshScheduleChannelLogo(this ObservableCollection<ObrinixRecordingSchedule> collection, string deviceId)
        {
            // Uses the same device filter as the video version (a null deviceId means every row),
            // but assigns the factory result without any check, so a null result clears an
            // existing logo.
            logger.Info("UI Schedule : Start refresh channel logo.");
            if (collection == null)
            {
                return;
            }
            if (deviceId == null)
            {
                foreach (ObrinixRecordingSchedule item in collection)
                {
                    if (item != null && item.RecordingSchedule != null)
                    {
                        item.ChannelLogo =
                            GenerateListPropertyFactory.GenerateChannelLogo(item.RecordingSchedule.broadcastingType, item.RecordingSchedule.serviceId, item.RecordingSchedule.DeviceId);
                    }
                }
            }
            else
            {
                foreach (ObrinixRecordingSchedule item in collection)
                {
                    if (item != null && item.RecordingSchedule != null && item.RecordingSchedule.DeviceId == deviceId)
                    {
                        item.ChannelLogo =
                            GenerateListPropertyFactory.GenerateChannelLogo(item.RecordingSchedule.broadcastingType, item.RecordingSchedule.serviceId, item.RecordingSchedule.DeviceId);
                    }
                }
            }
            logger.Info("UI Schedule : Finish refresh channel logo.");
        }

        /// <summary>
        /// Refresh the genre color of schedule record.
        /// </summary>
        /// <param name="Collection">The specified collection</param>
        public static void RefreshScheduleChangeColor(this ObservableCollection<ObrinixRecordingSchedule> Collection)
        {
            // Reloads the shared colour setting on every call and returns if it is null. The loop
            // expects every item and its RecordingSchedule to be non-null, and it uses the same id
            // >> 12 genre choice as DeposeScheduleCollection, with ScheduleArea colours.
            AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out S_AppGenreColor);
            if (null == S_AppGenreColor)
            {
                return;
            }
            if (Collection != null)
            {
                foreach (var item in Collection)
                {
                    if (item.RecordingSchedule.genre == null || item.RecordingSchedule.genre.Length == 0)
                    {
                        item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(null, S_AppGenreColor.filterAreaValue.ScheduleArea);
                        item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(null, S_AppGenreColor.filterAreaValue.ScheduleArea);
                    }
                    else
                    {
                        long? tempId = null;
                        foreach (Obrinix.Common.RecordingSchedule.Genre genre in item.RecordingSchedule.genre)
                        {
                            if (12 != (genre.id >> 12)
                                && 13 != (genre.id >> 12)
                                && 14 != (genre.id >> 12))
                            {
                                tempId = genre.id;
                                break;
                            }
                        }
                        if (!tempId.HasValue)
                        {
                            item.GenreColor = System.Windows.Media.Brushes.White;
                            item.GenreHoverColor = System.Windows.Media.Brushes.White;
                        }
                        else
                        {
                            item.GenreColor = GenerateListPropertyFactory.GenerateGenreColor(tempId, S_AppGenreColor.filterAreaValue.ScheduleArea);
                            item.GenreHoverColor = GenerateListPropertyFactory.GenerateGenreHoverColor(tempId, S_AppGenreColor.filterAreaValue.ScheduleArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Change Failed data convert to property for display on UI.
        /// </summary>
        /// <param name="collection">The specified collection</param>
        public static void DeposeFailedCollection(this ObservableCollection<ObrinixFailRecord> collection)
        {
            // Fills failed rows synchronously: only opacity is updated on every pass (when it
            // differs), and every other property is generated only while null, so existing values
            // are never replaced here. No genre colour or device filter applies, and the logo and
            // channel-number reads expect desiredMatchingID to be non-null.
            if (collection == null)
            {
                return;
            }
            double opacity = GenerateListPropertyFactory.GenerateOpacity();//背景色
            foreach (var item in collection)
            {
                if (item == null || item.FailRecord == null)
                {
                    continue;
                }
                if (item.ScheduleOpacity != opacity)
                {
                    item.ScheduleOpacity = opacity;
                }
                if (item.ChannelLogo == null)
                {
                    item.ChannelLogo = GenerateListPropertyFactory.GenerateChannelLogo(item.FailRecord.broadcastingType, item.FailRecord.desiredMatchingID.serviceId, item.FailRecord.DeviceId);
                }
                if (item.ChannelNumber == null)
                {
                    // The channel number is looked up from broadcasting type, service id and
                    // device, unlike the video and schedule paths, which format a stored channel
                    // number; RefreshFailChannelNumber repeats this lookup for one device.
                    item.ChannelNumber = GenerateListPropertyFactory.GenerateChannelNumber(item.FailRecord.broadcastingType, item.FailRecord.desiredMatchingID.serviceId, item.FailRecord.DeviceId);
                }
                if (item.StartDateTime == null)
                {
                    item.StartDateTime = GenerateListPropertyFactory.GenerateStartDateTime(item.FailRecord.scheduledStartDateTime, item.FailRecord.scheduledDuration);
                }
                if (item.ConditionImage == null)
                {
                    item.ConditionImage = GenerateListPropertyFactory.GenerateConditionImage(item.FailRecord.scheduledConditionID, item.FailRecord.reservationCreatorID);
                }
                if (item.Duration == null)
                {
                    item.Duration = GenerateListPropertyFactory.GenerateDuration(item.FailRecord.scheduledDuration);
                }
                if (item.QualityImage == null)
                {
                    // Quality uses desiredQualityMode with content quality 0 and the online
                    // source, as for schedules.
                    item.QualityImage = GenerateListPropertyFactory.GenerateQualityImage(item.FailRecord.desiredQualityMode, 0, DataSource.DataSource_Online);
                }
                if (item.StorageIdImage == null)
                {
                    item.StorageIdImage = GenerateListPropertyFactory.GenerateStorageIdImage(item.FailRecord.DeviceId, item.FailRecord.recordDestinationID, item.DeviceIndex);
                }
                if (item.StorageIdTooltipContent == null)
                {
                    item.StorageIdTooltipContent = GenerateListPropertyFactory.GenerateStorageIdTooltipContent(item.FailRecord.DeviceId);
                }
                if (item.CurrentDevice == null)
                {
                    item.CurrentDevice = GenerateListPropertyFactory.GenerateCurrentDevice(item.FailRecord.DeviceId);
                }
            }
        }

        /// <summary>
        /// Refresh Fail channel number.
        /// </summary>
        /// <param name="collection">The collection which need to refresh</param>
        /// <param name="deviceId">The specified device id</param>
        public static void RefreshFailChannelNumber(this ObservableCollection<ObrinixFailRecord> collection, string deviceId)
        {
            // Only logs when the collection is null or empty or deviceId is null or empty, so
            // there is no all-devices mode here. Rows need a non-null FailRecord and
            // desiredMatchingID and a DeviceId equal to deviceId, and their ChannelNumber is
            // overwritten even if already set.
            logger.Info(string.Format("Function-->RefreshFailChannelNumber In. ds ID = {0}", deviceId));
            if (collection != null && collection.Count != 0 && deviceId != null && string.Empty != deviceId)
            {
                foreach (ObrinixFailRecord item in collection)
                {
                    if (item != null && item.FailRecord != null && item.FailRecord.desiredMatchingID != null && item.FailRecord.DeviceId == deviceId)
                    {
                        item.ChannelNumber = GenerateListPropertyFactory.GenerateChannelNumber(item.FailRecord.broadcastingType, item.FailRecord.desiredMatchingID.serviceId, item.FailRecord.DeviceId);
                    }
                }
            }
            logger.Info("Function-->RefreshFailChannelNumber Out");
        }

        /// <summary>
        /// Refresh Fail channel logo.
        /// </summary>
        /// <param name="collection">The collection which need to refresh</param>
        /// <param name="deviceId">The specified device id</param>
        public static void RefreshFailChannelLogo(this ObservableCollection<ObrinixFailRecord> collection, string deviceId)
        {
            // A null deviceId refreshes every row that has a desiredMatchingID, while an empty
            // string matches only rows whose DeviceId is also empty. As in the schedule version,
            // the result is assigned without a null check.
            logger.Info("UI Fail : Start refresh channel logo.");
            if (collection == null)
            {
                return;
            }
            if (deviceId == null)
            {
                foreach (ObrinixFailRecord item in collection)
                {
                    if (item != null && item.FailRecord != null && item.FailRecord.desiredMatchingID != null)
                    {
                        item.ChannelLogo = GenerateListPropertyFactory.GenerateChannelLogo(item.FailRecord.broadcastingType, item.FailRecord.desiredMatchingID.serviceId, item.FailRecord.DeviceId);
                    }
                }
            }
            else
            {
                foreach (ObrinixFailRecord item in collection)
                {
                    if (item != null && item.FailRecord != null && item.FailRecord.desiredMatchingID != null && item.FailRecord.DeviceId == deviceId)
                    {
                        item.ChannelLogo = GenerateListPropertyFactory.GenerateChannelLogo(item.FailRecord.broadcastingType, item.FailRecord.desiredMatchingID.serviceId, item.FailRecord.DeviceId);
                    }
                }
            }
            logger.Info("UI Fail : Finish refresh channel logo.");
        }
    }
}
