/*
 * Filters the video list and runs the commands that act on its records. The list filter combines
 * one flag check with the detail-search criteria: genre, start-time slot, broadcasting type,
 * channel and keywords. Grid columns are rebuilt from a set of column ids that a header context
 * menu toggles. Command availability and execution share one path: getSelectedRecords refreshes
 * the selection order table, drops deleted records and splits the rest into connected records and
 * records that isForCommandRecord accepts for the command, and command_CanExecute then applies
 * count and device rules. The flag-changing handlers never edit a record in place; they build a
 * partial copy with one field flipped through CopyRecordasCondition and pass originals and copies
 * to modifyUnderlyingDataHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.BDDVDMovePlugin;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.HDDMovePlugin;

namespace Obrinix.Presentation.VideoPlugin
{
    public partial class VideoPluginView : UserControl
    {
        /// <summary>
        /// Filter predicate for the list view. Items that are not ObrinixRecord, or that have no
        /// Record, are always hidden. Each flag filter first checks its own flag and then applies
        /// the shared detail-search criteria; any other filter id hides everything.
        /// </summary>
        private bool ShowOnlyDetailSearchBarginFilter(object item)
        {
            // Items of any other type become null here and end at the final return false.
            Obrinix.Presentation.ComDef.ObrinixRecord obrinixRecord = item as Obrinix.Presentation.ComDef.ObrinixRecord;
            Obrinix.Common.Record record = null;
            if (obrinixRecord != null)
            {
                record = obrinixRecord.Record;
            }
            if (record != null)
            {
                // FilterTargetPropertyName picks which flag is checked, and FilterTargetValue
                // holds the value, converted per case to an int or a bool.
                switch (this.FilterTargetPropertyName)
                {
                    // Date and important filters have no flag test of their own, so only the
                    // detail-search criteria decide.
                    case FILTERLISTID.DATEFILTER:
                    case FILTERLISTID.IMPORTANT:
                        return this.MultiKeyFilter(record);
                    case FILTERLISTID.NEWFILTER:
                    case FILTERLISTID.NEWFILTERLIST:
                        {
                            // Convert.ToInt32 turns a null FilterTargetValue into 0, so only
                            // records with newFlag 0 would pass.
                            int newFlagValue = Convert.ToInt32(this.FilterTargetValue);
                            // A record is shown only when its newFlag equals the target; for
                            // example, a target of "1" shows records whose newFlag is 1.
                            if (record.newFlag != newFlagValue)
                            {
                                return false;
                            }
                            return this.MultiKeyFilter(record);
                        }
                    case FILTERLISTID.LOCKFILTER:
                    case FILTERLISTID.LOCKFILTERLIST:
                        {
                            int protectFlagValue = Convert.ToInt32(this.FilterTargetValue);
                            // Here a match hides the record: with a target of 1, only records
                            // whose protectFlag is not 1 reach MultiKeyFilter.
                            if (record.protectFlag == protectFlagValue)
                            {
                                return false;
                            }
                            return this.MultiKeyFilter(record);
                        }
                    case FILTERLISTID.WATCHLATERFILTER:
                    case FILTERLISTID.WATCHLATERFILTERLIST:
                        {
                            // Convert.ToBoolean accepts a bool or text such as "True"; null gives
                            // false, which shows records not marked watch later.
                            bool watchLaterValue = Convert.ToBoolean(this.FilterTargetValue);
                            if (record.IsWatchLater != watchLaterValue)
                            {
                                return false;
                            }
                            return this.MultiKeyFilter(record);
                        }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Applies the DetailSearchFilterValue criteria in the order genre, start-time slot,
        /// broadcasting type, channel, then keywords. The first failed criterion returns false at
        /// once, and the keyword result is the final answer.
        /// </summary>
        private bool MultiKeyFilter(Obrinix.Common.Record record)
        {
            // The genre test runs only when a category other than ALL is chosen and the record has
            // a genre list; a record with a null genre skips it and passes.
            if (ContentSort.ALL != this.DetailSearchFilterValue.Category && record.genre != null)
            {
                bool genreMatched = false;
                using (IEnumerator<Obrinix.Common.Record.Genre> enumerator = ((IEnumerable<Obrinix.Common.Record.Genre>)record.genre).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                         // Only the main genre id is compared, against the integer value of the
                         // category enum. Any one matching genre is enough.
                         if (enumerator.Current.MainGenreId == (int)this.DetailSearchFilterValue.Category)
                        {
                            genreMatched = true;
                            break;
                        }
                    }
                }
                if (!genreMatched)
                {
                    return false;
                }
            }

            {
                TimeSpan slotStart;
                TimeSpan slotEnd;
                // TimePeriod.All skips the time test. Each slot is a closed range of start time of
                // day, and neighbouring slots overlap: 11:30 passes both Race (5:00–12:00) and
                // Kache (11:00–18:00).
                if (TimePeriod.All != this.DetailSearchFilterValue.TimeSlot)
                {
                    bool slotCrossesMidnight = false;
                    slotStart = default(System.TimeSpan);
                    slotEnd = default(System.TimeSpan);
                    // A TimeSlot value not listed here leaves both bounds at zero, so only records
                    // starting at exactly 00:00 pass.
                    switch (this.DetailSearchFilterValue.TimeSlot)
                    {
                        case TimePeriod.Race:
                            slotStart = new TimeSpan(5, 0, 0);
                            slotEnd = new TimeSpan(12, 0, 0);
                            break;
                        case TimePeriod.Kache:
                            slotStart = new TimeSpan(11, 0, 0);
                            slotEnd = new TimeSpan(18, 0, 0);
                            break;
                        case TimePeriod.NightTime:
                            slotStart = new TimeSpan(17, 0, 0);
                            // Twenty-four hours is one full day, which is above every start time
                            // built below (at most 23:59), so this slot covers 17:00 onwards.
                            slotEnd = new TimeSpan(24, 0, 0);
                            break;
                        case TimePeriod.NightTimeToRace:
                            // This slot wraps past midnight, so its end is earlier than its start
                            // and it needs the separate test further down.
                            slotStart = new TimeSpan(23, 0, 0);
                            slotEnd = new TimeSpan(5, 0, 0);
                            slotCrossesMidnight = true;
                            break;
                    }

                    {
                        // The start time is cut down to hour and minute, and seconds are dropped;
                        // for example, 18:45:30 becomes 18:45.
                        string vTimeSpan = Convert.ToDateTime(record.startDateTime).ToString("HH:mm");
                        int startHour = Convert.ToInt32(vTimeSpan.Substring(0, 2));
                        int startMinute = Convert.ToInt32(vTimeSpan.Substring(3, 2));
                        TimeSpan startTime = new TimeSpan(startHour, startMinute, 0);
                        if (!slotCrossesMidnight)
                        {
                            // A record is hidden if its start is after both bounds or before both;
                            // a start equal to either bound passes. With Race, 12:00 passes, 12:01
                            // fails (both bounds lower) and 04:59 fails (both bounds higher).
                            if (TimeSpan.Compare(slotStart, startTime) == -1 && TimeSpan.Compare(slotEnd, startTime) == -1)
                            {
                                return false;
                            }
                            if (TimeSpan.Compare(slotStart, startTime) == 1 && TimeSpan.Compare(slotEnd, startTime) == 1)
                            {
                                return false;
                            }
                        }
                        else if (TimeSpan.Compare(slotStart, startTime) == 1 && TimeSpan.Compare(slotEnd, startTime) == -1)
                        {
                            return false;
                        }
                    }
                }
            }

            {
                // BroadcastingType.None turns off the broadcasting test; otherwise the record's
                // integer broadcastingType must equal the enum value.
                if (Obrinix.Common.BroadcastingType.None != this.DetailSearchFilterValue.Broadcasting && record.broadcastingType != (int)this.DetailSearchFilterValue.Broadcasting)
                {
                    return false;
                }
                // The channel test is an exact string comparison of channelName with the selected
                // channel's serviceName. It is skipped when no channel is selected or the
                // serviceName is null.
                if (this.DetailSearchFilterValue.ChannelItemInfo != null && this.DetailSearchFilterValue.ChannelItemInfo.channel.serviceName != null && record.channelName != this.DetailSearchFilterValue.ChannelItemInfo.channel.serviceName)
                {
                    return false;
                }

                {
                    bool keywordMatched;
                    // NarrowDown searches title and description with the first key only, unsplit,
                    // so it needs at least one entry in SearchKey.
                    if (SearchMode.NarrowDown == this.DetailSearchFilterValue.Mode)
                    {
                        keywordMatched = ObrinixSearchTool.Search(SearchKeyWordSplitMode.NOSPLIT, SearchMode.AndSearch, this.DetailSearchFilterValue.SearchKey[0], new KeyValuePair<SearchDomainType, string>[]
						{
							new KeyValuePair<SearchDomainType, string>(SearchDomainType.TITLE, record.title),
							new KeyValuePair<SearchDomainType, string>(SearchDomainType.DESCRIPTION, record.description)
						});
                    }
                    else
                    {
                        // The other modes OR the keys together: the first key whose split AND
                        // search matches ends the loop. An empty SearchKey list leaves keywordMatched
                        // false, so every record is hidden.
                        keywordMatched = false;
                        for (int i = 0; i < this.DetailSearchFilterValue.SearchKey.Count; i++)
                        {
                            // Each key here is searched in SPLIT mode, unlike the NOSPLIT search
                            // that NarrowDown uses.
                            keywordMatched = ObrinixSearchTool.Search(SearchKeyWordSplitMode.SPLIT, SearchMode.AndSearch, this.DetailSearchFilterValue.SearchKey[i], new KeyValuePair<SearchDomainType, string>[]
							{
								new KeyValuePair<SearchDomainType, string>(SearchDomainType.TITLE, record.title),
								new KeyValuePair<SearchDomainType, string>(SearchDomainType.DESCRIPTION, record.description)
							});
                            if (keywordMatched)
                            {
                                break;
                            }
                        }
                    }
                    return keywordMatched;
                }
            }
        }

        /// <summary>
        /// Replaces the channel column's cell template with the ChannelGridViewColumnTemplate
        /// resource when it can be found. A missing resource leaves the template unchanged, and a
        /// resource that is not a DataTemplate sets it to null.
        /// </summary>
        public void LoadChannelLogo()
        {
            if (this.TryFindResource("ChannelGridViewColumnTemplate") != null)
            {
                this.GridViewHeaderChannelColumn.CellTemplate = (this.TryFindResource("ChannelGridViewColumnTemplate") as DataTemplate);
            }
        }

        private void ListHeaderContextMenuCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter carries a column id as text, which must parse as an int.
            int columnId = Convert.ToInt32(e.Parameter.ToString());
            this.StorageListColumn(columnId);
            // The column set is changed before the grid is rebuilt, so the rebuild reads the new
            // set.
            this.RefreshListViewColumn();
        }

        /// <summary>
        /// Toggles an id in ListColumns. Adding re-sorts the list and removing keeps its order, so
        /// the list stays ascending and columns appear in id order. For example, {0,2,5} becomes
        /// {0,2,3,5} when 3 is toggled, then {0,3,5} when 2 is toggled.
        /// </summary>
        private void StorageListColumn(int columnId)
        {
            if (this.ListColumns.Contains(columnId))
            {
                this.ListColumns.Remove(columnId);
                return;
            }
            this.ListColumns.Add(columnId);
            this.ListColumns.Sort();
        }

        private void RefreshListViewColumn()
        {
            // The count is taken first because each RemoveAt(0) shrinks the collection; the loop
            // empties the grid before the columns are re-added in the new order.
            int count = this.VideoGridView.Columns.Count;
            for (int i = 0; i < count; i++)
            {
                this.VideoGridView.Columns.RemoveAt(0);
            }
            // Each id is used to look up its column in VideoListColumns, so every id in
            // ListColumns must exist there.
            foreach (int current in this.ListColumns)
            {
                this.VideoGridView.Columns.Add(this.VideoListColumns[current]);
            }
            {
                ICollectionView collectionView = null;
                if (this.MainVideoListViewControl != null)
                {
                    collectionView = CollectionViewSource.GetDefaultView(this.MainVideoListViewControl.ItemsSource);
                    if (collectionView != null)
                    {
                        // Refreshing the default view runs the filter and sorting again after the
                        // columns change.
                        collectionView.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether one record qualifies for the named command. Commands not listed,
        /// including a null name, fall to the default case and qualify.
        /// </summary>
        private bool isForCommandRecord(string cmd, Obrinix.Presentation.ComDef.ObrinixRecord connectedRecord)
        {
            bool result = false;
            switch (cmd)
            {
                case "StopRecord":
                    // StopRecord qualifies only for a record that is currently recording on a
                    // device with schedule support.
                    if (connectedRecord.CurrentDevice.Properties.IsScheduleSupport && connectedRecord.Record != null && connectedRecord.Record.recordingFlag == (int)RecordingFlag.ON)
                    {
                        result = true;
                    }
                    break;
                case "UpdateValidPeriod":
                    if (connectedRecord.DataType == DataSource.Database)
                    {
                        result = true;
                    }
                    break;
                case "Unlock":
                case "Lock":
                case "ReName":
                case "DeleteVideo":
                    // Lock, unlock, rename and delete share a device test: device type ST_DMSD or
                    // ST_HNAS, or title-update support together with a non-empty xsrsId. Only then
                    // does the per-command check below run.
                    if (connectedRecord.CurrentDevice.Properties.DeviceType == DeviceType.ST_DMSD || connectedRecord.CurrentDevice.Properties.DeviceType == DeviceType.ST_HNAS || (connectedRecord.CurrentDevice.Properties.IsUpdateTitleSupport && !string.IsNullOrEmpty(connectedRecord.Record.xsrsId)))
                    {
                        switch (cmd)
                        {
                            case "Unlock":
                                if (connectedRecord.Record != null && connectedRecord.Record.protectFlag == (int)PROTECT_STATE.STATE_ON)
                                {
                                    result = true;
                                }
                                break;
                            case "Lock":
                                if (connectedRecord.Record != null && connectedRecord.Record.protectFlag == (int)PROTECT_STATE.STATE_OFF)
                                {
                                    result = true;
                                }
                                break;
                            case "ReName":
                                // Rename is refused for DV_Phone devices even when the device test
                                // passes.
                                if (connectedRecord.CurrentDevice.Properties.DeviceType != DeviceType.DV_Phone)
                                {
                                    result = true;
                                }
                                break;
                            case "DeleteVideo":
                                if (!connectedRecord.Record.deleted)
                                {
                                    result = true;
                                }
                                break;
                        }
                    }
                    break;
                case "SetNewFlag":
                    // Set applies only where newFlag is 0 and reset only where it is 1, so any
                    // other value qualifies for neither.
                    if (connectedRecord.Record != null && connectedRecord.Record.newFlag == 0)
                    {
                        result = true;
                    }
                    break;
                case "ResetNewFlag":
                    if (connectedRecord.Record != null && connectedRecord.Record.newFlag == 1)
                    {
                        result = true;
                    }
                    break;
                case "WatchLater":
                    if (connectedRecord.Record != null && !connectedRecord.Record.IsWatchLater)
                    {
                        result = true;
                    }
                    break;
                case "UnWatchLater":
                    if (connectedRecord.Record != null && connectedRecord.Record.IsWatchLater)
                    {
                        result = true;
                    }
                    break;
                case "Information":
                case "PlayOnBRAVIA":
                case "WriteOut":
                case "DiskWriteOut":
                default:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Splits the current selection into three lists. The returned list holds the non-deleted
        /// records, connectedRecords is the part of it whose device is connected, and
        /// recodsForCommand is the part of the connected records that isForCommandRecord accepts.
        /// The out lists are never null. For example, three selected items with one deleted and one
        /// on a disconnected device give 2, 1, and then 0 or 1.
        /// </summary>
        private List<Obrinix.Presentation.ComDef.ObrinixRecord> getSelectedRecords(string cmd, out List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords, out List<Obrinix.Presentation.ComDef.ObrinixRecord> recodsForCommand)
        {
            recodsForCommand = new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
            connectedRecords = new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
            List<Obrinix.Presentation.ComDef.ObrinixRecord> list = null;
            VideoPluginViewModel videoPluginViewModel = base.DataContext as VideoPluginViewModel;
            if (videoPluginViewModel != null)
            {
                // This is called before SelectionOrderItems is read, so the lists follow the
                // current selection.
                updateSelectedOrderTbl();
                list = videoPluginViewModel.SelectionOrderItems.FindMatchedAll(delegate (Obrinix.Presentation.ComDef.ObrinixRecord r)
                {
                    // Items without a Record are kept; only deleted records are dropped.
                    return r.Record == null || (r.Record != null && !r.Record.deleted);
                });
                foreach (Obrinix.Presentation.ComDef.ObrinixRecord current in list)
                {
                    if (Obrinix.Presentation.ComDef.ObrinixRecord.IsDeviceConnected(current))
                    {
                        connectedRecords.Add(current);
                        if (this.isForCommandRecord(cmd, current))
                        {
                            recodsForCommand.Add(current);
                        }
                    }
                }
            }
            // Without a view model, all three lists are empty.
            return list ?? new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
        }

        /// <summary>
        /// This group variant reads the ListView's SelectedItems directly and does not filter out
        /// deleted records. Group header items are kept out of the lists and returned through
        /// groupHeaderRecord; if several headers are selected, the last one wins.
        /// </summary>
        private List<Obrinix.Presentation.ComDef.ObrinixRecord> getSelectedGroupRecords(string cmd, out List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords, out List<Obrinix.Presentation.ComDef.ObrinixRecord> recodsForCommand, out Obrinix.Presentation.ComDef.ObrinixRecord groupHeaderRecord)
        {
            recodsForCommand = new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
            connectedRecords = new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
            groupHeaderRecord = null;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> list = new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
            foreach (Obrinix.Presentation.ComDef.ObrinixRecord current in this.MainVideoListViewControl.SelectedItems)
            {
                if (current.ItemType == VideoItemType.GROUP_HEADER)
                {
                    groupHeaderRecord = current;
                }
                else
                {
                    list.Add(current);
                    if (Obrinix.Presentation.ComDef.ObrinixRecord.IsDeviceConnected(current))
                    {
                        connectedRecords.Add(current);
                        if (this.isForCommandRecord(cmd, current))
                        {
                            recodsForCommand.Add(current);
                        }
                    }
                }
            }
            return list;
        }

        private bool command_CanExecute(string cmd, List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedRecords, List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords, List<Obrinix.Presentation.ComDef.ObrinixRecord> targetRecords)
        {
            bool result = false;
            // All three lists must be non-empty. A selection of disconnected records only, or of
            // records none of which qualify for the command, disables it.
            if (0 < selectedRecords.Count && 0 < connectedRecords.Count && 0 < targetRecords.Count)
            {
                switch (cmd)
                {
                    case "PlayOnBRAVIA":
                        {
                            // This command also needs at least one device in the device manager's
                            // DmrDeviceServiceCollection, whatever is selected.
                            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            if (0 < deviceManager.DmrDeviceServiceCollection.Count)
                            {
                                result = true;
                            }
                            break;
                        }
                    case "Information":
                    case "StopRecord":
                    case "ReName":
                        // These single-item commands count every selected non-deleted record, not
                        // only connected ones, so two selected items with one disconnected still
                        // disable them.
                        result = (selectedRecords.Count == 1);
                        break;
                    case "WriteOut":
                    case "DiskWriteOut":
                    case "DeleteVideo":
                    case "UpdateValidPeriod":
                    case "Unlock":
                    case "Lock":
                    case "SetNewFlag":
                    case "ResetNewFlag":
                    default:
                        result = true;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// This runs on each WPF command requery, so the selection refresh and the split are
        /// repeated every time.
        /// </summary>
        private void Command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            // The command name comes from the command parameter as a string; any other type gives
            // null, which the default cases handle.
            string cmd = (e != null) ? (e.Parameter as string) : null;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> targetRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedRecords = this.getSelectedRecords(cmd, out connectedRecords, out targetRecords);
            // With no connected record, the command stays disabled.
            if (0 < connectedRecords.Count)
            {
                e.CanExecute = this.command_CanExecute(cmd, selectedRecords, connectedRecords, targetRecords);
            }
        }

        /// <summary>
        /// Builds two parallel lists, the originals and copies with the flag flipped, at matching
        /// indices, and passes both to modifyUnderlyingDataHandler. This relies on the filter having included only records
        /// whose newFlag is 0.
        /// </summary>
        private void SetNewFlag_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> source;
            // Only recodsForCommand is used. Every target has newFlag 0, so every copy carries 1.
            this.getSelectedRecords("SetNewFlag", out connectedRecords, out source);
            List<Obrinix.Common.Record> newRecords = new List<Obrinix.Common.Record>();
            List<Obrinix.Common.Record> records = new List<Obrinix.Common.Record>();
            foreach (Obrinix.Presentation.ComDef.ObrinixRecord current in source)
            {
                Obrinix.Common.Record record = current.Record;
                Obrinix.Common.Record newRecord;
                this.CopyRecordasCondition(ModifyField.NewFlag, record, out newRecord);
                records.Add(record);
                newRecords.Add(newRecord);
            }
            // Without a handler, the copies are built and thrown away and nothing changes.
            if (this.modifyUnderlyingDataHandler != null)
            {
                this.modifyUnderlyingDataHandler(records, newRecords, ModifyField.NewFlag, false);
            }
        }

        /// <summary>
        /// Works like SetNewFlag_Execute, but the targets have newFlag 1, which
        /// CopyRecordasCondition turns into 0.
        /// </summary>
        private void ResetNewFlag_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> source;
            this.getSelectedRecords("ResetNewFlag", out connectedRecords, out source);
            List<Obrinix.Common.Record> newRecords = new List<Obrinix.Common.Record>();
            List<Obrinix.Common.Record> records = new List<Obrinix.Common.Record>();
            foreach (Obrinix.Presentation.ComDef.ObrinixRecord current in source)
            {
                Obrinix.Common.Record record = current.Record;
                Obrinix.Common.Record newRecord;
                this.CopyRecordasCondition(ModifyField.NewFlag, record, out newRecord);
                records.Add(record);
                newRecords.Add(newRecord);
            }
            if (this.modifyUnderlyingDataHandler != null)
            {
                this.modifyUnderlyingDataHandler(records, newRecords, ModifyField.NewFlag, false);
            }
        }

        private void DeleteVideo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedRecords;
            this.getSelectedRecords("DeleteVideo", out connectedRecords, out selectedRecords);
            // Telemetry is sent before the delete, and TrackEvent records the target count even
            // when it is 0.
            Obrinix.Presentation.ComDef.ImprovementTools.SubmitEventAsync("Videolist", "Click", "Delete");
            this.TrackEvent("Delete", TriggerType.Click, "Count", selectedRecords.Count, null, null, null, null);
            if (0 < selectedRecords.Count)
            {
                // DoDelete receives connected, non-deleted records that passed the delete device
                // test.
                this.DoDelete(selectedRecords);
            }
            e.Handled = true;
        }

        private void UpdateValidPeriod_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedTargetRecords;
            this.getSelectedRecords("UpdateValidPeriod", out connectedRecords, out selectedTargetRecords);
            (base.DataContext as VideoPluginViewModel).DoUpdateValidPeriod(selectedTargetRecords);
            e.Handled = true;
        }

        /// <summary>
        /// The target device comes from the Header of the clicked menu item, which must be a
        /// DeviceService with an Id. When commandHandler is null nothing happens, not even
        /// telemetry.
        /// </summary>
        public void BRAVIAMenuClick(object sender, RoutedEventArgs e)
        {
            if (this.commandHandler != null)
            {
                List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
                List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedTargets;
                this.getSelectedRecords("PlayOnBRAVIA", out connectedRecords, out selectedTargets);
                string braviaUUID = null;
                DeviceService deviceService = (e.OriginalSource as MenuItem).Header as DeviceService;
                if (deviceService != null && deviceService.Properties != null && deviceService.Properties.Id != null)
                {
                    braviaUUID = deviceService.Properties.Id;
                }
                Obrinix.Presentation.ComDef.ImprovementTools.SubmitEventAsync("Videolist", "Right Click", "Throw");
                // This is tracked even when there is no device id, and in that case no play
                // command is sent.
                this.TrackEvent("Throw", TriggerType.RightClick, "Count", selectedTargets.Count, "ThrowTo", braviaUUID, null, null);
                if (braviaUUID != null)
                {
                    this.commandHandler(selectedTargets, Command_Enum.BRAVIA_Play, braviaUUID);
                }
            }
        }

        private void DiskWriteOut_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.commandHandler != null)
            {
                List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
                List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedTargets;
                this.getSelectedRecords("DiskWriteOut", out connectedRecords, out selectedTargets);
                // A click on a Button and a context-menu click are told apart by the type of the
                // event's original source, and the result is recorded as the trigger.
                Button button = e.OriginalSource as Button;
                string triggerName = (button != null) ? "Click" : "Right Click";
                TriggerType triggerType = (button != null) ? TriggerType.Click : TriggerType.RightClick;
                Obrinix.Presentation.ComDef.ImprovementTools.SubmitEventAsync("Videolist", triggerName, "ODD Exporter");
                this.TrackEvent("ODDExporter", triggerType, "Count", selectedTargets.Count, null, null, null, null);
                // The handler is called even when the target list is empty, with an empty string
                // as its extra argument.
                this.commandHandler(selectedTargets, Command_Enum.Disk_Writeout, string.Empty);
            }
        }

        /// <summary>
        /// The command is enabled only when the event comes from a ToggleButton, and the event is
        /// marked handled either way.
        /// </summary>
        private void LockFavoriteWatchLButtonDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            if (toggleButton != null)
            {
                e.CanExecute = true;
            }
            e.Handled = true;
        }

        private void LockLButtonDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Checked items are cleared first, and the row holding the toggle is selected before
            // SelectedItem is read.
            this.ClearCheckedItems();
            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }
            ListViewItem listViewItem = VisualTreeUtilities.FindVisualParent<ListViewItem>(toggleButton);
            if (listViewItem == null)
            {
                return;
            }
            listViewItem.IsSelected = true;
            Obrinix.Presentation.ComDef.ObrinixRecord obrinixRecord = this.MainVideoListViewControl.SelectedItem as Obrinix.Presentation.ComDef.ObrinixRecord;
            Obrinix.Common.Record record = null;
            // This applies the same device test as the lock commands in isForCommandRecord, plus a
            // connection check; otherwise nothing is sent. The copy turns protectFlag 0 into 1 and
            // any other value into 0.
            if (obrinixRecord != null && Obrinix.Presentation.ComDef.ObrinixRecord.IsDeviceConnected(obrinixRecord) && (obrinixRecord.CurrentDevice.Properties.DeviceType == DeviceType.ST_DMSD || obrinixRecord.CurrentDevice.Properties.DeviceType == DeviceType.ST_HNAS || (obrinixRecord.CurrentDevice.Properties.IsUpdateTitleSupport && !string.IsNullOrEmpty(obrinixRecord.Record.xsrsId))))
            {
                record = obrinixRecord.Record;
            }
            if (record != null)
            {
                Obrinix.Common.Record newRecord;
                this.CopyRecordasCondition(ModifyField.ProtectFlag, record, out newRecord);
                if (this.modifyUnderlyingDataHandler != null)
                {
                    this.modifyUnderlyingDataHandler(new List<Obrinix.Common.Record>
					{
						record
					}, new List<Obrinix.Common.Record>
					{
						newRecord
					}, ModifyField.ProtectFlag, false);
                }
            }
        }

        /// <summary>
        /// Acts on the current SelectedItem without selecting the button's row and without a device
        /// connection check, and sends a copy with IsFavorite inverted.
        /// </summary>
        private void FavoriteLButtonDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Obrinix.Presentation.ComDef.ObrinixRecord obrinixRecord = this.MainVideoListViewControl.SelectedItem as Obrinix.Presentation.ComDef.ObrinixRecord;
            Obrinix.Common.Record record = null;
            if (obrinixRecord != null)
            {
                record = obrinixRecord.Record;
            }
            if (record != null)
            {
                Obrinix.Common.Record newRecord;
                this.CopyRecordasCondition(ModifyField.IsFavourite, record, out newRecord);
                if (this.modifyUnderlyingDataHandler != null)
                {
                    this.modifyUnderlyingDataHandler(new List<Obrinix.Common.Record>
					{
						record
					}, new List<Obrinix.Common.Record>
					{
						newRecord
					}, ModifyField.IsFavourite, false);
                }
            }
        }

        private void WatchLButtonDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string feature = "Later";
            string triggerName = "Click";
            TriggerType triggerType = TriggerType.Click;
            // SubmitEventAsync runs before any check, so it is sent even when the handler returns
            // early; TrackEvent at the end runs only once a row has been found.
            Obrinix.Presentation.ComDef.ImprovementTools.SubmitEventAsync("Videolist", triggerName, feature);
            this.ClearCheckedItems();
            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }
            ListViewItem listViewItem = VisualTreeUtilities.FindVisualParent<ListViewItem>(toggleButton);
            if (listViewItem == null)
            {
                return;
            }
            listViewItem.IsSelected = true;
            Obrinix.Presentation.ComDef.ObrinixRecord obrinixRecord = this.MainVideoListViewControl.SelectedItem as Obrinix.Presentation.ComDef.ObrinixRecord;
            Obrinix.Common.Record record = null;
            bool oldValue = false;
            bool newValue = false;
            if (obrinixRecord != null)
            {
                // Both flags start at the current value. newValue takes the new value only when modifyUnderlyingDataHandler
                // runs, so the telemetry count is 1 only if a change was actually sent.
                newValue = (oldValue = obrinixRecord.IsWatchLater);
                // For a disconnected device the record stays null, nothing is sent and the tracked
                // count is 0.
                if (Obrinix.Presentation.ComDef.ObrinixRecord.IsDeviceConnected(obrinixRecord))
                {
                    record = obrinixRecord.Record;
                }
            }
            if (record != null)
            {
                Obrinix.Common.Record newRecord;
                this.CopyRecordasCondition(ModifyField.IsWatchLater, record, out newRecord);
                if (this.modifyUnderlyingDataHandler != null)
                {
                    newValue = newRecord.IsWatchLater;
                    this.modifyUnderlyingDataHandler(new List<Obrinix.Common.Record>
					{
						record
					}, new List<Obrinix.Common.Record>
					{
						newRecord
					}, ModifyField.IsWatchLater, false);
                }
            }
            double count;
            // For example, with old value false, a copy set to true and a handler present, the
            // event records NewValue "True", OldValue "False" and a count of 1.
            if (newValue == oldValue)
            {
                count = 0.0;
            }
            else
            {
                count = 1.0;
            }
            this.TrackEvent(feature, triggerType, "Count", count, "NewValue", newValue.ToString(), "OldValue", oldValue.ToString());
        }

        /// <summary>
        /// Builds a partial copy in which only id, deviceType, title, protectFlag, newFlag,
        /// IsFavorite and IsWatchLater are copied; every other field keeps the default of a new
        /// Record. Then it flips the one field that modifyField names, and any other ModifyField
        /// value leaves the copy unchanged.
        /// </summary>
        private void CopyRecordasCondition(ModifyField modifyField, Obrinix.Common.Record record, out Obrinix.Common.Record recordTemp)
        {
            recordTemp = new Obrinix.Common.Record();
            recordTemp.id = record.id;
            recordTemp.deviceType = record.deviceType;
            recordTemp.title = record.title;
            recordTemp.protectFlag = record.protectFlag;
            recordTemp.newFlag = record.newFlag;
            recordTemp.IsFavorite = record.IsFavorite;
            recordTemp.IsWatchLater = record.IsWatchLater;
            switch (modifyField)
            {
                case ModifyField.ProtectFlag:
                    // Any non-zero protectFlag becomes 0 and 0 becomes 1; for example, 2 becomes
                    // 0.
                    recordTemp.protectFlag = ((record.protectFlag != 0) ? 0 : 1);
                    break;
                case ModifyField.IsFavourite:
                    // The int round trip amounts to inverting IsFavorite.
                    recordTemp.IsFavorite = ((!record.IsFavorite) ? 1 : 0) != 0;
                    break;
                case ModifyField.IsWatchLater:
                    recordTemp.IsWatchLater = ((!record.IsWatchLater) ? 1 : 0) != 0;
                    break;
                case ModifyField.NewFlag:
                    // 1 becomes 0 and any other value becomes 1, so 0 and 5 both become 1.
                    recordTemp.newFlag = ((record.newFlag != 1) ? 1 : 0);
                    break;
            }
        }

        /// <summary>
        /// Only records whose protectFlag is 0 are passed on, so every copy has the lock set. The
        /// first list passed to modifyUnderlyingDataHandler holds the originals and the second holds the modified copies.
        /// </summary>
        private void Lock_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string feature = "Lock";
            string triggerName = "Right Click";
            TriggerType triggerType = TriggerType.RightClick;
            Obrinix.Presentation.ComDef.ImprovementTools.SubmitEventAsync("Videolist", triggerName, feature);
            List<Obrinix.Presentation.ComDef.ObrinixRecord> connectedRecords;
            List<Obrinix.Presentation.ComDef.ObrinixRecord> selectedTargets;
            this.getSelectedRecords("Lock", out connectedRecords, out selectedTargets);
            List<Obrinix.Common.Record> records = new List<Obrinix.Common.Record>();
            List<Obrinix.Common.Record> newRecords = new List<Obrinix.Common.Record>();
            foreach (Obrinix.Presentation.ComDef.ObrinixRecord current in selectedTargets)
            {
                Obrinix.Common.Record record = current.Record;
                Obrinix.Common.Record newRecord;
                this.CopyRecordasCondition(ModifyField.ProtectFlag, record, out newRecord);
                records.Add(record);
                newRecords.Add(newRecord);
            }
            // The count is the number of copies built, tracked before the handler call and even
            // when there is no handler.
            this.TrackEvent(feature, triggerType, "Count", records.Count, null, null, null, null);
            if (this.modifyUnderlyingDataHandler != null)
            {
                this.modifyUnderlyingDataHandler(records, newRecords, ModifyField.ProtectFlag, false);
            }
        }

        /// <summary>
        /// Applies the same selection refresh and deleted-record filter as getSelectedRecords but
        /// does not split the result; without a view model it returns an empty list.
        /// </summary>
        private List<Obrinix.Presentation.ComDef.ObrinixRecord> GetSelectedRecords()
        {
            List<Obrinix.Presentation.ComDef.ObrinixRecord> result = null;
            VideoPluginViewModel videoPluginViewModel = base.DataContext as VideoPluginViewModel;
            if (videoPluginViewModel == null)
            {
                result = new List<Obrinix.Presentation.ComDef.ObrinixRecord>();
            }
            else
            {
                this.updateSelectedOrderTbl();
                result = videoPluginViewModel.SelectionOrderItems.FindMatchedAll(delegate (Obrinix.Presentation.ComDef.ObrinixRecord r)
                {
                    return r.Record == null || (r.Record != null && !r.Record.deleted);
                });
            }
            return result;
        }
    }
}
