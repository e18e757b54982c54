/*
 * Drives a two-list schedule view: one list of recording schedules and one of failed recordings,
 * with SelectIndex 0 or 1 naming which is shown. Two filter predicates decide per item whether a
 * row is shown, applying flag, device, genre, date, condition and warning rules and then a lenient
 * keyword search whose keyword is kept per list in _searchHistory under the SelectIndex key.
 * Button handlers, ListViewSwitch and SwitchToScheduleList swap grid and panel visibility, set
 * SelectIndex, replace the focus rule and report through OnListSwitched. Keyword and detail
 * searches store their criteria and re-filter, and two helpers set empty-list status text on the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using System.Diagnostics.CodeAnalysis;
using Obrinix.Common.Telemetry;


namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// SchedulePluginView.xaml
    /// </summary>
    public partial class SchedulePluginView : UserControl
    {
        #region Default ScheduleList Status Description

        /// <summary>
        /// Set scheduling list status description
        /// </summary>
        private void SetScheduleDataListStatusDes()
        {
            // Status text is only needed when the list view has no visible rows; when rows are
            // shown the method skips this block and clears the description to null.
            if (0 == this.ScheduleListViewControl.Items.Count)
            {
                // An empty view over a non-empty ScheduleCollection starts from
                // M_SCHEDULELIST_01_01, the same text used when the collection is null or empty,
                // and the loop below may replace it.
                if (((this.DataContext as SchedulePluginViewModel).ScheduleCollection != null) && ((this.DataContext as SchedulePluginViewModel).ScheduleCollection.Count != 0))
                {
                    (this.DataContext as SchedulePluginViewModel).ScheduleDataListStatusDes = GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_01_01") as String;

                    // The scan looks for any record whose recordingFlag is not 1. The schedule
                    // filter always hides records with flag 1, so one such record means items
                    // exist that other filters or the search hid. Example: flags {1, 1, 0} switch
                    // the text to M_SCHEDULELIST_01_14 at the third item; flags {1, 1} leave
                    // M_SCHEDULELIST_01_01.
                    for(int i=0;i<(this.DataContext as SchedulePluginViewModel).ScheduleCollection.Count;i++)
                    {
                        if ((this.DataContext as SchedulePluginViewModel).ScheduleCollection[i].RecordingSchedule.recordingFlag != 1)
                        {
                            (this.DataContext as SchedulePluginViewModel).ScheduleDataListStatusDes = GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_01_14") as String;
                            break;
                        }
                    }
                }
                else
                {
                    (this.DataContext as SchedulePluginViewModel).ScheduleDataListStatusDes = GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_01_01") as String;
                }

                // Returning here skips the null assignment below, which applies only when the view
                // has rows.
                return;
            }
            (this.DataContext as SchedulePluginViewModel).ScheduleDataListStatusDes = null;
        }

        /// <summary>
        /// Set reserve list status description
        /// </summary>
        private void SetErrorDataListDes()
        {
            // Same pattern for the failed-recording list: an empty view over a non-empty
            // FailRecordCollection gives M_RECERRLIST_01_02, a null or empty collection gives
            // M_RECERRLIST_01_01, and any visible row clears the text to null.
            if (0 == this.ScheduleErrorListView.Items.Count)
            {
                if (((this.DataContext as SchedulePluginViewModel).FailRecordCollection != null) && ((this.DataContext as SchedulePluginViewModel).FailRecordCollection.Count != 0))
                {
                    (this.DataContext as SchedulePluginViewModel).ErrorDataListDes = GetString.GetResourceFromResourceDictionary("M_RECERRLIST_01_02") as String;
                }
                else
                {
                    (this.DataContext as SchedulePluginViewModel).ErrorDataListDes = GetString.GetResourceFromResourceDictionary("M_RECERRLIST_01_01") as String;
                }
            }
            else
            {
                (this.DataContext as SchedulePluginViewModel).ErrorDataListDes = null;
            }
        }
        #endregion

        /// <summary>
        /// Matches one schedule record against the schedule list's keyword, _searchHistory[0],
        /// splitting the keyword on white space and searching leniently across title, both
        /// descriptions, the two genre name strings, channel name and the formatted channel number.
        /// Key 0 must exist first, because the Dictionary indexer throws KeyNotFoundException for a
        /// missing key; each caller in this file adds it with an empty string when absent.
        /// </summary>
        private bool BeginSearch(Common.RecordingSchedule record, string bigGenreStr, string middleGenreStr, string strChannelNumber)
        {
            return ObrinixSearchTool.Search(SearchKeyWordSplitMode.WhiteSpace, SearchMode.LenientSearch, _searchHistory[0],
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ProgramTitle, record.title),   //title
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ProgramDescription, record.description),  //program description
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.GenreLargeClassification, bigGenreStr),   //genre big class
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.GenreMiddleClassification, middleGenreStr),   //genre middle class
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ServiceName, record.channelName),   //channel name
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ChannelStr, strChannelNumber),   //channel number
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.LongDescription, record.descriptionLong)  //long description
                        );
        }

        /// <summary>
        /// Filter predicate for the schedule list, called by the collection view once per item.
        /// Cheap rejections run first (recording flag, STB sync and start time, genre filter,
        /// device), then genre names and a channel string are built for searching, and finally the
        /// condition or normal filter id adds one more rule before the keyword search gives the
        /// answer.
        /// </summary>
        private bool ShowNormalListOnlyBargainsFilter(object sender)
        {
            ObrinixRecordingSchedule obrinixRecordingSchedule = sender as ObrinixRecordingSchedule;

            // These stay empty when no genre or channel data applies, so the search then sees
            // empty strings for those fields.
            RecordingSchedule record = null;
            string strBigGenre = string.Empty;
            string strMiddleGenre = string.Empty;
            string channelNumberStr = string.Empty;

            if (obrinixRecordingSchedule != null)
            {
                record = obrinixRecordingSchedule.RecordingSchedule;

                // Records with recordingFlag 1 never appear in this list, whatever the filters;
                // SetScheduleDataListStatusDes relies on the same test.
                if (record == null || record.recordingFlag == 1)
                {
                    return false;
                }

                #region about STB
                // Only STB records get this check: one not yet synced, or whose start time parsed
                // from startDateTime is earlier than the local clock, is hidden. DateTime.Parse
                // reads the string with the current culture and throws FormatException on text it
                // cannot read.
                if (record.deviceType == DeviceType.STB)
                {
                    //If the program status is"notSync" or the program has already started, then not show in schedules list
                    if (record.stbSyncStatus == (int)RecordingScheduleEntry.STBSyncStatus.NotSync ||
                        DateTime.Parse(record.startDateTime) < DateTime.Now)
                    {
                        return false;
                    }
                }
                #endregion

                #region [Genre filter]
                // ColIndex_GENRE_NULL means no genre filter. Otherwise a record is kept when any
                // of its genres' top four bits (id >> 12) equal the content sort mapped from the
                // filter id; for example id 0x1230 shifts to 1 and matches a filter id that maps
                // to 1.
                if (GenreFilterPropertyName != FILTERLISTID.ColIndex_GENRE_NULL)
                {
                    if (record.genre != null)
                    {
                        Boolean GenreFlag = false;

                        for (int i = 0; i < record.genre.Length; i++)
                        {
                            int iGenreTag = record.genre[i].id;

                            iGenreTag = iGenreTag >> 12;

                            // Compare to filter list
                            if (iGenreTag == (int)StringContentSortAndFILTERLISTIDConverter.ConvertToContentSort(GenreFilterPropertyName))
                            {
                                GenreFlag = true;

                                break;
                            }
                        }

                        if (!GenreFlag)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A record with no genre array is kept only under ColIndex_GENRE_OTHER. An
                        // empty but non-null array goes through the loop above instead, finds no
                        // match and is hidden under every genre filter, ColIndex_GENRE_OTHER
                        // included.
                        if (FILTERLISTID.ColIndex_GENRE_OTHER != GenreFilterPropertyName)
                        {
                            return false;
                        }
                    }
                }
                #endregion

                // An empty _currentFilterDeviceID means all devices; any other value keeps only
                // records of that device.
                if ((string.Empty != _currentFilterDeviceID) && (record.DeviceId != _currentFilterDeviceID))
                {
                    return false;
                }

                // Builds the genre text the keyword search sees: for each genre the top four bits
                // pick the large class and the next four bits the middle class within it, and
                // names are appended with no separator. Example: id 0x1230 gives contentType 1 and
                // classificationId 0x12 & 15 = 2, appending LargeClassification[1] and
                // MiddleClassification[1][2]. Null entries in the array are skipped.
                if (record.genre != null && record.genre.Length != 0)
                {
                    long contentType = 0;
                    long classificationId = 0;
                    Common.RecordingSchedule.Genre genre = null;
                    Common.RecordingSchedule.Genre[] genres = record.genre;
                    Classification classification = Classification.GetInstance();

                    for (int i = 0; i < genres.Length; i++)
                    { 
                        genre = genres[i];
                        if (genre != null)
                        {
                            contentType = genre.id;
                            contentType = contentType >> 12;

                            classificationId = genre.id;
                            classificationId = classificationId >> 8;
                            classificationId = classificationId & 15;

                            strBigGenre += classification.LargeClassification[contentType];
                            strMiddleGenre += classification.MiddleClassification[contentType][classificationId];
                        }
                    }
                }
            }
            
            // Formats the channel for searching from its last four digits: the last digit becomes
            // a dash suffix when non-zero, and the rest is padded to three digits. Examples: 1011
            // gives quotient 101 and remainder 1, text "101-1"; 41 gives "004-1"; 40 gives "004";
            // 0 to 9 give quotient 0 and leave the text empty.
            int channelNumber = record.channelNumber;

            channelNumber %= 10000;
            int remainder = 0;
            remainder = channelNumber % 10;
            int quotient = (channelNumber - remainder) / 10;

            if (quotient != 0)
            {
                if (quotient / 100 == 0)
                {
                    channelNumberStr += "0";
                }

                if (quotient / 10 == 0)
                {
                    channelNumberStr += "0";
                }

                channelNumberStr += Convert.ToString(quotient);
                if (remainder != 0)
                {
                    channelNumberStr = channelNumberStr + "-" + Convert.ToString(remainder);
                }
            }

            // A recognised condition filter id takes precedence; only when
            // ConditionFilterTargetPropertyName matches none of the four condition cases does
            // NormalFilterTargetPropertyName choose the rule. Each branch seeds _searchHistory key
            // 0 before calling BeginSearch.
            switch (ConditionFilterTargetPropertyName)
            {
                // The result of program set the conditions for 【repeat auto】
                case FILTERLISTID.ConditionFilterFRM_0300WINDOW_RESULT_004_LIST_EX:
                // Under these two ids only records that OBRINIXUtil.IsAutoSchedule accepts remain;
                // the next group keeps exactly the opposite set.
                case FILTERLISTID.ConditionFilterFRM_0300WINDOW_RESULT_NOTSUCCESS_004_LIST_EX:
                    if (record != null)
                    {
                        if (!OBRINIXUtil.IsAutoSchedule(record))
                        {
                            return false;
                        }

                        if (!_searchHistory.ContainsKey(0))
                        {
                            _searchHistory.Add(0,string.Empty);
                        }
                        return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                    }
                    else
                    {
                        return false;
                    }

                // The result of program set the conditions for 【test auto】
                case FILTERLISTID.ConditionFilterFRM_0400WINDOW_RESULT_004_LIST_EX:
                // Mirror of the group above: records IsAutoSchedule accepts are hidden here.
                case FILTERLISTID.ConditionFilterFRM_0400WINDOW_RESULT_NOTSUCCESS_004_LIST_EX:

                    if (record != null)
                    {
                        if (OBRINIXUtil.IsAutoSchedule(record))
                        {
                            return false;
                        }

                        if (!_searchHistory.ContainsKey(0))
                        {
                            _searchHistory.Add(0, string.Empty);
                        }
                        return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                    }
                    else
                    {
                        return false;
                    }

                default:
                    switch (NormalFilterTargetPropertyName)
                    {
                        // These ids add no rule of their own; the keyword search alone decides.
                        case FILTERLISTID.ColIndex_VNTSTRING_ALLDEVICE:
                        case FILTERLISTID.ColIndex_VNTSTRING_RECENTMONTH_CANCELED:
                            if (record != null)
                            {
                                if (!_searchHistory.ContainsKey(0))
                                {
                                    _searchHistory.Add(0, string.Empty);
                                }
                                return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                            }
                            else
                            {
                                return false;
                            }

                        // Records whose conditionId is the string "1" are hidden; any other value,
                        // null included, goes on to the keyword search.
                        case FILTERLISTID.ColIndex_CONDITION_ID://Use condition metadata program-ID
                            if (record != null)
                            {
                                if (record.conditionId == "1")
                                {
                                    return false;
                                }

                                if (!_searchHistory.ContainsKey(0))
                                {
                                    _searchHistory.Add(0, string.Empty);
                                }
                                return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                            }
                            else
                            {
                                return false;
                            }

                        // Both ids keep a record only when its start date equals the date part of
                        // _DeviceDateTime; a null startDateTime skips the date test and goes
                        // straight to the search.
                        case FILTERLISTID.ColIndex_TODAY:
                        case FILTERLISTID.ColIndex_TOMORROW:
                            if (record != null)
                            {
                                if (record.startDateTime != null)
                                {
                                    DateTime recordDate = OBRINIXTool.ConvertToDateTime(record.startDateTime);
                                    // Dates are compared by packing year, month and day into the
                                    // hours, minutes and seconds of a TimeSpan. Month and day are
                                    // below 60, so two spans are equal only when all three parts
                                    // match: the same year and month with day 5 against day 6
                                    // differ by one second, and Compare returns non-zero.
                                    TimeSpan ts1 = new TimeSpan(recordDate.Year, recordDate.Month, recordDate.Day);
                                    TimeSpan ts2 = new TimeSpan(_DeviceDateTime.Year, _DeviceDateTime.Month, _DeviceDateTime.Day);

                                    if (TimeSpan.Compare(ts1, ts2) != 0)
                                    {
                                        return false;
                                    }
                                }

                                if (!_searchHistory.ContainsKey(0))
                                {
                                    _searchHistory.Add(0, string.Empty);
                                }
                                return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                            }
                            else
                            {
                                return false;
                            }

                        // These ids compare against the day after _DeviceDateTime. AddDays rolls
                        // over month and year ends, so day 31 of month 12 compares against day 1
                        // of month 1 of the next year.
                        case FILTERLISTID.ColIndex_RECENTMONTH_TODAY:
                        case FILTERLISTID.ColIndex_RECENTMONTH_TOMOROW:
                            if (record != null)
                            {
                                DateTime recordDate = OBRINIXTool.ConvertToDateTime(record.startDateTime);
                                TimeSpan ts1 = new TimeSpan(recordDate.Year, recordDate.Month, recordDate.Day);
                                TimeSpan ts2 = new TimeSpan(_DeviceDateTime.AddDays(1).Year, _DeviceDateTime.AddDays(1).Month, _DeviceDateTime.AddDays(1).Day);

                                if (TimeSpan.Compare(ts1, ts2) != 0)
                                {
                                    return false;
                                }

                                if (!_searchHistory.ContainsKey(0))
                                {
                                    _searchHistory.Add(0, string.Empty);
                                }
                                return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                            }
                            else
                            {
                                return false;
                            }

                        // A record passes only when its row shows the warning or the information
                        // image; those visibilities are read from the ObrinixRecordingSchedule
                        // wrapper, not from the record.
                        case FILTERLISTID.ColIndex_WARNING:
                        case FILTERLISTID.ColIndex_AlERT_WARNING:
                            if (record != null)
                            {
                                if (obrinixRecordingSchedule.WarningImageVisiblity != Visibility.Visible && obrinixRecordingSchedule.InformationImageVisiblity != Visibility.Visible)
                                {
                                    return false;
                                }

                                if (!_searchHistory.ContainsKey(0))
                                {
                                    _searchHistory.Add(0, string.Empty);
                                }
                                return this.BeginSearch(record, strBigGenre, strMiddleGenre, channelNumberStr);
                            }
                            else
                            {
                                return false;
                            }
                        // Any other normal filter id keeps every record that passed the earlier
                        // checks, with no keyword search applied.
                        default:
                            return true;
                    }

            }
        }

        /// <summary>
        /// Filter predicate for the failed-recording list. It rejects items that are not
        /// ObrinixFailRecord and records of other devices, builds genre, service-name and channel
        /// strings, and lets the error list's keyword, _searchHistory[1], decide.
        /// </summary>
        private bool ShowErrorListOnlyBargainsFilter(object sender)
        {
            ObrinixFailRecord failRecord = sender as ObrinixFailRecord;

            if (null == failRecord)
            {
                return false;
            }

            // Same device rule as the schedule list but read from its own field, so each list
            // keeps its own device filter.
            if (string.Empty != _currentErrorFilterDeviceID && failRecord.FailRecord.DeviceId != _currentErrorFilterDeviceID)
            {
                return false;
            }



            String strBigGenre = string.Empty;
            String strMiddleGenre = string.Empty;

            Common.FailRecord record = failRecord.FailRecord;

            if (record != null)
            {

                // The first pass appends the ConvertToString text of each genre's content sort (id
                // >> 12). The pass below appends LargeClassification names as well, so strBigGenre
                // carries both forms for every genre and a keyword can match either.
                if (record.genredId != null && record.genredId.Length != 0)
                {
                    ContentSort contentSort = ContentSort.None;
                    FailRecord.Genre genre = null;

                    for (int i = 0; i < record.genredId.Length; i++)
                    {
                        genre = record.genredId[i];
                        if (genre != null)
                        {
                            contentSort = (ContentSort)(genre.id >> 12);
                            strBigGenre += StringContentSortAndFILTERLISTIDConverter.ConvertToString(contentSort);
                        }
                    }
                }

                #region [Genre filter]
                // Same bit split as the schedule filter: id 0x1230 gives large class 1 and middle
                // class 2.
                if (record.genredId != null && record.genredId.Length != 0)
                {
                    long contentType = 0;
                    long classificationId = 0;
                    FailRecord.Genre genre = null;
                    FailRecord.Genre[] genres = record.genredId;
                    Classification classification = Classification.GetInstance();

                    for (int i = 0; i < genres.Length; i++)
                    {
                        genre = genres[i];
                        if (genre != null)
                        {
                            contentType = genre.id;
                            contentType = contentType >> 12;

                            classificationId = genre.id;
                            classificationId = classificationId >> 8;
                            classificationId = classificationId & 15;

                            strBigGenre += classification.LargeClassification[contentType];
                            strMiddleGenre += classification.MiddleClassification[contentType][classificationId];
                        }
                    }
                }
                #endregion

                string strServiceName = string.Empty;
                string strChannelNumber = string.Empty;
                // get ChannelNo and ServiceName by recording id
                IDeviceManager deviceMgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                if (deviceMgr != null)
                {
                    var deviceService = deviceMgr.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
                    if (deviceService != null)
                    {
                        int chInt = deviceMgr.GetChannelNo(deviceService, (BroadcastingType)record.broadcastingType, record.desiredMatchingID.serviceId);
                        // Keeps the last three digits, padded to three: 21 gives "021" and 5 gives
                        // "005". The last digit of the channel's branchNumber, when non-zero,
                        // follows after a dash, as in "021-2"; the service name comes from the
                        // same channel object.
                        chInt %= 1000;
                        if (chInt != 0)
                        {
                            if (chInt / 100 == 0)
                            {
                                strChannelNumber += "0";
                            }

                            if (chInt / 10 == 0)
                            {
                                strChannelNumber += "0";
                            }
                            strChannelNumber += chInt.ToString();

                            Channel ch = deviceMgr.GetChannel(deviceService, (BroadcastingType)record.broadcastingType, record.desiredMatchingID.serviceId);
                            if (null != ch)
                            {
                                
                                strServiceName = ch.serviceName;
                               
                                int subCh = ch.branchNumber % 10;
                                if (subCh != 0)
                                {
                                    strChannelNumber += "-" + subCh.ToString();
                                }
                            }
                        }
                    }
                }

                // Key 1 holds the error list's keyword; seeding it with an empty string keeps the
                // indexer below from throwing.
                if (!_searchHistory.ContainsKey(1))
                {
                    _searchHistory.Add(1, string.Empty);
                }
                return ObrinixSearchTool.Search(SearchKeyWordSplitMode.WhiteSpace, SearchMode.LenientSearch, _searchHistory[1],
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ProgramTitle, record.title),   //title
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.GenreLargeClassification, strBigGenre),   //genre big class
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.GenreMiddleClassification, strMiddleGenre),   //genre middle class
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ServiceName, strServiceName),   //channel name                        
                        new KeyValuePair<SearchDomainType, string>(SearchDomainType.ChannelStr, strChannelNumber)   //channel number
                        );
            }
            // A wrapper without a FailRecord is hidden.
            return false;
        }
   
        /// <summary>
        /// Rechange count messages setting the count
        /// </summary>
        /// <param name="newCount">messages of new count</param>
        public void FilterListItemCountChange(int newCount, PLUGINID pluginID, FILTERLISTID itemId)
        {
            // The count and both ids are passed through unchanged; nothing here computes or checks
            // them.
            if (null != OnFilterListItemCountChange)
            {
                // OnFilterListItemCountChange may be unset, in which case the count change is not reported.
                OnFilterListItemCountChange(newCount, pluginID, itemId);
            }
        }  

        /// <summary>
        /// Enter on a tab button acts like a click, reusing the same handler with the key event as
        /// its routed event.
        /// </summary>
        private void Btn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.NormalItem_MouseLeftButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Switches between the schedule list (NormalBtn) and the failed-recording list (ErrorBtn).
        /// checkBtn holds the name of the active button, so a repeat click on it returns at once
        /// instead of resetting selection index, focus and notifications. Each branch marks the
        /// button, swaps grids and filter panels, sets SelectIndex, reports through OnListSwitched,
        /// then replaces the focus rule before giving default focus to the list.
        /// </summary>
        private void NormalItem_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(this.NormalBtn))
            {
                if (this.NormalBtn.Name == this.checkBtn) { return; }

                this.NormalBtn.IsChecked = true;
                this._checkedBtnContent = this.NormalBtn.Content.ToString();
                this.checkBtn = this.NormalBtn.Name;

                // The hidden error grid uses Hidden, which keeps its layout space, while the other
                // hidden panels use Collapsed, which frees it.
                this.ErrorGrid.Visibility = System.Windows.Visibility.Hidden;
                this.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                this.NormalGridFilterPanel.Visibility = System.Windows.Visibility.Visible;
                this.ErrorGridFilterPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.SelectIndex = 0;
                OnListSwitched(PLUGINID.SchedulePlugin, SelectIndex);

                // The focus rule for the schedule list's elements replaces the previous one before
                // default focus goes to ScheduleListViewControl.
                ObrinixFocusManager.GetInstance().ReplaceRule(new ObrinixFocusElementsGroup(this.GetScheduleFiveWayFocusElementsList(), 1, 1));
                this.setScheduleListDefaultFocus(ScheduleListViewControl);
            }
            else if (sender.Equals(this.ErrorBtn))
            {
                if (this.ErrorBtn.Name == this.checkBtn) { return; }

                this.ErrorBtn.IsChecked = true;
                this._checkedBtnContent = this.ErrorBtn.Content.ToString();
                this.checkBtn = this.ErrorBtn.Name;

                this.ErrorGrid.Visibility = System.Windows.Visibility.Visible;
                this.NormalGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.NormalGridFilterPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.ErrorGridFilterPanel.Visibility = System.Windows.Visibility.Visible;
                this.SelectIndex = 1;
                OnListSwitched(PLUGINID.SchedulePlugin, SelectIndex);
                ObrinixFocusManager.GetInstance().ReplaceRule(new ObrinixFocusElementsGroup(this.GetFailFiveWayFocusElementsList(), 1, 1));
                this.setScheduleListDefaultFocus(ScheduleErrorListView);
            }
        }

        //When the list switching, the method is called by frame
        public void ListViewSwitch(FILTERLISTID listId)
        {
            // ColIndex_CANCEL is the one id that selects the failed-recording list and becomes its
            // filter; every other id becomes the schedule list's filter. Unlike the button
            // handler, this leaves the buttons, filter panels and checkBtn untouched.
            if (FILTERLISTID.ColIndex_CANCEL == listId)
            {
                ErrorFilterTargetPropertyName = listId;
                ErrorGrid.Visibility = System.Windows.Visibility.Visible;
                NormalGrid.Visibility = System.Windows.Visibility.Collapsed;
                SelectIndex = 1;
                ObrinixFocusManager.GetInstance().ReplaceRule(new ObrinixFocusElementsGroup(this.GetFailFiveWayFocusElementsList(), 1, 1));
            }
            else
            {
                NormalFilterTargetPropertyName = listId;
                ErrorGrid.Visibility = System.Windows.Visibility.Hidden;
                NormalGrid.Visibility = System.Windows.Visibility.Visible;
                SelectIndex = 0;
                ObrinixFocusManager.GetInstance().ReplaceRule(new ObrinixFocusElementsGroup(this.GetScheduleFiveWayFocusElementsList(), 1, 1));
            }

            // When OnListSwitched is unset, the grids and focus are still switched, but the frame is not told.
            if (null == OnListSwitched) { return; }
            OnListSwitched(PLUGINID.SchedulePlugin, SelectIndex);
        }

        /// <summary>
        /// Forces the schedule list into view and notifies the frame, then aligns NormalBtn, the
        /// filter panels and _selectIndex with the current normal filter id, and refreshes the
        /// empty-list text.
        /// </summary>
        public void SwitchToScheduleList()
        {
            ErrorGrid.Visibility = System.Windows.Visibility.Hidden;
            NormalGrid.Visibility = System.Windows.Visibility.Visible;
            SelectIndex = 0;
            ObrinixFocusManager.GetInstance().ReplaceRule(new ObrinixFocusElementsGroup(this.GetScheduleFiveWayFocusElementsList(), 1, 1));
            // When OnListSwitched is unset, this returns here, so the button state, filter panels and status
            // text below are not updated.
            if (null == OnListSwitched) { return; }
            OnListSwitched(PLUGINID.SchedulePlugin, SelectIndex);

            // The grouped cases differ little: all check NormalBtn and show the normal panels, and
            // only the VNTSTRING ids also reset the button caption from
            // M_SCHEDULELIST_COMMON_01_01 and record it in checkBtn. Ids not listed leave the
            // buttons and panels as they were.
            switch (NormalFilterTargetPropertyName)
            {
                case FILTERLISTID.ColIndex_CONDITION_ID:
                    this.NormalBtn.IsChecked = true;
                    this._checkedBtnContent = NormalBtn.Content.ToString();
                    this.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGrid.Visibility = System.Windows.Visibility.Hidden;
                    this.NormalGridFilterPanel.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGridFilterPanel.Visibility = System.Windows.Visibility.Collapsed;
                    _selectIndex = 0;
                    break;
                // If the program was directly Change from another screen, the result all with this filter
                case FILTERLISTID.ColIndex_VNTSTRING_ALLDEVICE:
                case FILTERLISTID.ColIndex_VNTSTRING_RECENTMONTH_CANCELED:
                    this.NormalBtn.IsChecked = true;
                    this.NormalBtn.Content = GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_COMMON_01_01") as String;
                    this._checkedBtnContent = NormalBtn.Content.ToString();
                    this.checkBtn = NormalBtn.Name;

                    this.NormalGridFilterPanel.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGridFilterPanel.Visibility = System.Windows.Visibility.Collapsed;
                    this.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGrid.Visibility = System.Windows.Visibility.Hidden;
                    _selectIndex = 0;
                    break;

                case FILTERLISTID.ColIndex_RECENTMONTH_TODAY:
                case FILTERLISTID.ColIndex_RECENTMONTH_TOMOROW:
                case FILTERLISTID.ConditionFilterFRM_0300WINDOW_RESULT_004_LIST_EX:
                case FILTERLISTID.ConditionFilterFRM_0300WINDOW_RESULT_NOTSUCCESS_004_LIST_EX:
                case FILTERLISTID.ConditionFilterFRM_0400WINDOW_RESULT_004_LIST_EX:
                case FILTERLISTID.ConditionFilterFRM_0400WINDOW_RESULT_NOTSUCCESS_004_LIST_EX:
                    this.NormalBtn.IsChecked = true;
                    this._checkedBtnContent = NormalBtn.Content.ToString();
                    this.NormalGrid.Visibility = System.Windows.Visibility.Visible;

                    this.NormalGridFilterPanel.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGridFilterPanel.Visibility = System.Windows.Visibility.Collapsed;
                    this.ErrorGrid.Visibility = System.Windows.Visibility.Hidden;
                    _selectIndex = 0;
                    break;

                case FILTERLISTID.ColIndex_WARNING:
                case FILTERLISTID.ColIndex_AlERT_WARNING:

                    this.NormalBtn.IsChecked = true;
                    this._checkedBtnContent = NormalBtn.Content.ToString();
                    this.NormalGrid.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGrid.Visibility = System.Windows.Visibility.Hidden;

                    this.NormalGridFilterPanel.Visibility = System.Windows.Visibility.Visible;
                    this.ErrorGridFilterPanel.Visibility = System.Windows.Visibility.Collapsed;
                    _selectIndex = 0;
                    break;

                default:
                    break;
            }

            // Runs after the switch so the text reflects the rows the list now shows.
            this.SetScheduleDataListStatusDes();
        }

        /// <summary>
        /// Re-applies the current list's filter with the stored keyword unchanged; an empty
        /// schedule collection or an empty fail collection returns without filtering. The
        /// failed-recording list is always filtered with ColIndex_CANCEL.
        /// </summary>
        public void UpdateSearchResult()
        {
            if (SelectIndex == 0)
            {
                if ((this.DataContext as SchedulePluginViewModel).ScheduleCollection == null || (this.DataContext as SchedulePluginViewModel).ScheduleCollection.Count == 0)
                    return;

                FilterPropertyArgs filterPropertyArgs = new FilterPropertyArgs();
                filterPropertyArgs.enPropertyID = this.NormalFilterTargetPropertyName;
                this.FilterListView(filterPropertyArgs, true);
            }
            else
            {
                if ((this.DataContext as SchedulePluginViewModel).FailRecordCollection.Count == 0)
                    return;

                FilterPropertyArgs filterPropertyArgs = new FilterPropertyArgs();
                filterPropertyArgs.enPropertyID = FILTERLISTID.ColIndex_CANCEL;
                this.FilterListView(filterPropertyArgs, true);
            }
        }

        /// <summary>
        /// Keyword search
        /// </summary>
        /// <param name="keyWord">keyword</param>
        public void SchedulePluginSearch(string keyWord)
        {
            // Set before anything else, so it holds even when the method returns early below.
            isScheduleSearch = true;
            bool exist = false;

            // The keyword store is created on first use; the filter predicates index it and need
            // it to exist.
            if( _searchHistory == null)
            {
                _searchHistory = new Dictionary<int,string>();
            }

            // The loop only tests whether SelectIndex is already a key.
            foreach (KeyValuePair<int, string> _key in _searchHistory)
            {
                if (SelectIndex == _key.Key)
                {
                    exist = true;
                    break;
                }
            }

            // A null entry or a different keyword is replaced, and an equal keyword leaves the
            // entry as it is. Example: with {0: "news"} and SelectIndex 0, searching "sport"
            // leaves {0: "sport"}; with SelectIndex 1 a new key 1 is added and key 0 keeps "news".
            if (exist)
            {
                if (_searchHistory[SelectIndex] == null)
                {
                    _searchHistory[SelectIndex] = keyWord;
                }
                else if (keyWord != _searchHistory[SelectIndex])
                {
                    _searchHistory.Remove(SelectIndex);
                    _searchHistory.Add(SelectIndex, keyWord);
                }
            }
            else
            {
                _searchHistory.Add(SelectIndex, keyWord);
            }

            // The search action and the keyword itself are reported to telemetry before either
            // list is touched.
            ImprovementTools.SubmitEventAsync("Schedule", "Click", "Search");

            Telemetry.TrackEvent("ScheduleSearch", TriggerType.View, "Keyword", keyWord, null, null, null, null);

            //Cancel checked item
            this.ClearScheduleCheckedItems();
            this.ClearErrorListCheckedItems();

            // As in UpdateSearchResult, an empty collection returns before filtering, but the
            // keyword is already stored and applies the next time that list is filtered.
            if (SelectIndex == 0)
            {
                if ((this.DataContext as SchedulePluginViewModel).ScheduleCollection == null || (this.DataContext as SchedulePluginViewModel).ScheduleCollection.Count == 0)
                    return;

                FilterPropertyArgs filterPropertyArgs = new FilterPropertyArgs();
                filterPropertyArgs.enPropertyID = this.NormalFilterTargetPropertyName;
                this.FilterListView(filterPropertyArgs, true);
            }
            else
            {
                if ((this.DataContext as SchedulePluginViewModel).FailRecordCollection.Count == 0)
                    return;

                FilterPropertyArgs filterPropertyArgs = new FilterPropertyArgs();
                filterPropertyArgs.enPropertyID = FILTERLISTID.ColIndex_CANCEL;
                this.FilterListView(filterPropertyArgs, true);
            }
        }

        /// <summary>
        /// Stores the detail-search arguments in _DetailSearch together with the filter id of the
        /// list at SelectIndex. That id picks the collection view: ColIndex_RECORDING_FAIL or
        /// ColIndex_CANCEL select the failed-recording view and its predicate, any other id the
        /// schedule view.
        /// </summary>
        public void SchedulePluginDetailSearch(DetailSearchEventArgs e)
        {
            _DetailSearch.DetailSearchFilterValue = e;
            // The search applies to the list shown, under that list's filter.
            _DetailSearch.FilterTargetPropertyName = (1 == SelectIndex) ? ErrorFilterTargetPropertyName : NormalFilterTargetPropertyName;

            //Get the data filter
            System.Windows.Data.ListCollectionView collectionView = null;
            // Starts with the schedule predicate and switches to the error predicate only for the
            // two error ids.
            Predicate<object> listFilter = ShowNormalListOnlyBargainsFilter;
            
            //Register the filter
            if (FILTERLISTID.ColIndex_RECORDING_FAIL == _DetailSearch.FilterTargetPropertyName || FILTERLISTID.ColIndex_CANCEL == _DetailSearch.FilterTargetPropertyName)
            {
                collectionView = CollectionViewSource.GetDefaultView(this.ScheduleErrorListView.ItemsSource) as ListCollectionView;
                listFilter = ShowErrorListOnlyBargainsFilter;
            }
            else
            {
                collectionView = CollectionViewSource.GetDefaultView(this.ScheduleListViewControl.ItemsSource) as ListCollectionView;
            }

            // If the default view of the ItemsSource is not a ListCollectionView, the cast yields
            // null and no filter is installed.
            if (null != collectionView)
            {
                // The detail filter applies together with the list's own filter (a Predicate
                // combined with += would return the detail filter's answer alone). The criteria
                // are read from _DetailSearch, which is set above.
                collectionView.Filter = t => listFilter(t) && _DetailSearch.ShowOnlyDetailSearchBargainsFilter(t);
            }
        }
    }
}
