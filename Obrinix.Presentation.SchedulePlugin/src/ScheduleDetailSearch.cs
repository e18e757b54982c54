/*
 * Decides, row by row, whether a row of the shown list passes the detail search. The list's filter
 * id picks a first rule for the row: the error ids accept only failed-recording rows, and the
 * schedule ids accept only schedule rows, some of them only schedules starting today or tomorrow,
 * some only non-automatic or only automatic schedules. A few ids reject every row. A row that
 * passes that rule goes to one of two MultiKeyFilter overloads, which test it against the dialog's
 * genre, time slot, broadcasting type, channel and keywords. Both properties must be set before
 * the filter runs, because the conditions are read on every call.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// The detail search of the list shown (SchedulePluginView.SchedulePluginDetailSearch filters
    /// that list with ShowOnlyDetailSearchBargainsFilter): the list's filter id and the detail
    /// search dialog's conditions.
    /// </summary>
    internal class ScheduleDetailSearch
    {
        /// <summary>The filter id of the list searched: the order filter's, or the failed recordings'.</summary>
        public FILTERLISTID FilterTargetPropertyName { get; set; }

        /// <summary>
        /// The detail search dialog's conditions. MultiKeyFilter reads them with no null check, so
        /// they must be set before any row is filtered.
        /// </summary>
        public DetailSearchEventArgs DetailSearchFilterValue { get; set; }

        /// <summary>
        /// Returns true when the row passes the detail search. The filter id chooses the row type
        /// and any date or automatic-schedule rule, and MultiKeyFilter then decides the result.
        /// Every path that breaks out of the switch returns false.
        /// </summary>
        public bool ShowOnlyDetailSearchBargainsFilter( object sender )
        {
            ObrinixRecordingSchedule schedule = sender as ObrinixRecordingSchedule;
            RecordingSchedule record = null;
            // record stays null when the row is not a ObrinixRecordingSchedule. The schedule
            // cases then break out of the switch and the row is rejected.
            if ( schedule != null ) record = schedule.RecordingSchedule;

            switch ( this.FilterTargetPropertyName )
            {
                case FILTERLISTID.Title:
                case FILTERLISTID.Channel:
                    {
                        // A Title or Channel list has no date rule, so the row goes straight to
                        // the dialog's conditions.
                        if ( record != null ) return MultiKeyFilter( record );
                        break;
                    }
                case FILTERLISTID.Error_Title:
                case FILTERLISTID.Error_StartTime:
                    // Error list ids test the failed recording the row holds.
                    ObrinixFailRecord failRecord = sender as ObrinixFailRecord;
                    if ( failRecord != null )
                    {
                        return MultiKeyFilter( failRecord.FailRecord );
                    }
                    break;
                case FILTERLISTID.SchedulingDetail:
                case FILTERLISTID.RecordStartTime:
                    {
                        // Only schedules starting tomorrow pass here. A schedule with no
                        // startDateTime skips the date test and is still checked by
                        // MultiKeyFilter.
                        if ( record != null )
                        {
                            if ( record.startDateTime != null )
                            {
                                DateTime StartTime = OBRINIXTool.ConvertToDateTime( record.startDateTime );
                                // Only the year, month and day of tomorrow's local date are used;
                                // the time of day plays no part.
                                DateTime EndDate = DateTime.Now.AddDays( 1.0d );
                                // The year, month and day become the hours, minutes and seconds of
                                // a TimeSpan. Month and day are both under 60, so two different
                                // dates never give the same span, and a nonzero Compare means the
                                // dates differ. For example, month 3 and day 7 become 3 minutes
                                // and 7 seconds.
                                TimeSpan StartTimeSPan = new TimeSpan( StartTime.Year, StartTime.Month, StartTime.Day );
                                TimeSpan EndTimeSPan = new TimeSpan( EndDate.Year, EndDate.Month, EndDate.Day );
                                if ( 0 != TimeSpan.Compare( StartTimeSPan, EndTimeSPan ) )
                                {
                                    return false;
                                }
                            }
                        }
                        if ( record != null )
                        {
                            return MultiKeyFilter( record );
                        }
                        break;
                    }
                case FILTERLISTID.RecordEndTime:
                case FILTERLISTID.StartTime:
                    {
                        if ( record != null )
                        {
                            if ( record.startDateTime != null )
                            {
                                DateTime StartTime = OBRINIXTool.ConvertToDateTime( record.startDateTime );
                                // Same date test as above, but against today's date, so only
                                // schedules starting today pass.
                                DateTime EndTime = DateTime.Today;
                                TimeSpan StartTimeSPan = new TimeSpan( StartTime.Year, StartTime.Month, StartTime.Day );
                                TimeSpan EndTimeSPan = new TimeSpan( EndTime.Year, EndTime.Month, EndTime.Day );
                                if ( 0 != TimeSpan.Compare( StartTimeSPan, EndTimeSPan ) )
                                {
                                    return false;
                                }
                            }
                        }
                        if ( record != null )
                        {
                            return MultiKeyFilter( record );
                        }
                        break;
                    }
                case FILTERLISTID.RegistDateTime:
                case FILTERLISTID.RegistOrgDate:
                    {
                        if ( record == null )
                        {
                            break;
                        }
                        // These ids list only non-automatic schedules, so an automatic schedule is
                        // rejected before its conditions are checked.
                        if ( OBRINIXUtil.IsAutoSchedule( record ) )
                        {
                            return false;
                        }
                        return MultiKeyFilter( record );
                    }
                case FILTERLISTID.UpdateDateTime:
                case FILTERLISTID.UpdateOrgDate:
                    {
                        if ( record == null )
                        {
                            break;
                        }
                        // The opposite rule: these ids list only automatic schedules.
                        if ( !OBRINIXUtil.IsAutoSchedule( record ) )
                        {
                            return false;
                        }
                        return MultiKeyFilter( record );
                    }
                // These ids, and any id not named above, reject every row.
                case FILTERLISTID.Priority:
                case FILTERLISTID.ConflictState:
                case FILTERLISTID.Action:
                default:
                    break;
            }
            return false;
        }

        #region Multi-Key search
        /// <summary>
        /// The conditions are joined by AND and are checked in order: genre, time slot,
        /// broadcasting type, channel name, then keywords. The first condition that fails returns
        /// false, and if all of them hold, the keyword test decides the result.
        /// </summary>
        private bool MultiKeyFilter( RecordingSchedule record )
        {
            int id;
            // 0xff means no genre is selected. Only the first genre entry is checked; a record
            // without genre matches no genre.
            if ( 0xff != (int)this.DetailSearchFilterValue.Category )
            {
                bool category = false;
                id = ( record.genre != null && record.genre.Length != 0 ) ? record.genre[0].id : -1;
                // The genre id is shifted right by 12 bits and compared with the category. For
                // example, 0x3105 gives 3. The -1 used for a record with no genre stays -1 after
                // the shift.
                id >>= 12;
                if ( id == ( (int)this.DetailSearchFilterValue.Category ) )
                {
                    category = true;
                }

                if ( !category )
                {
                    return false;
                }
            }
            if ( TimePeriod.None != this.DetailSearchFilterValue.TimeSlot )
            {
                TimeSpan filterStart = new TimeSpan();
                TimeSpan filterEnd = new TimeSpan();
                bool reverse = false;

                // Each slot is a range of clock times. Goldentime and Primetime overlap by an
                // hour, as do Primetime and Nighttime. Midnight runs past 24:00, so it is marked
                // reverse.
                switch ( this.DetailSearchFilterValue.TimeSlot )
                {
                    case TimePeriod.Goldentime:
                        filterStart = new TimeSpan( 5, 0, 0 );
                        filterEnd = new TimeSpan( 12, 0, 0 );
                        break;
                    case TimePeriod.Primetime:
                        filterStart = new TimeSpan( 11, 0, 0 );
                        filterEnd = new TimeSpan( 18, 0, 0 );
                        break;
                    case TimePeriod.Nighttime:
                        filterStart = new TimeSpan( 17, 0, 0 );
                        // 24 hours is one full day. A start time taken from "HH:mm" is at most
                        // 23:59, so it is always below this bound.
                        filterEnd = new TimeSpan( 24, 0, 0 );
                        break;
                    case TimePeriod.Midnight:
                        filterStart = new TimeSpan( 23, 0, 0 );
                        filterEnd = new TimeSpan( 5, 0, 0 );
                        reverse = true;
                        break;
                    // All is None (no slot), which skips this block.
                    case TimePeriod.All:
                        break;
                }

                // Get start time from RecordingSchedule.
                DateTime dt = Convert.ToDateTime( record.startDateTime );

                // Only the hour and minute of the start are kept, and its date and seconds are
                // dropped. For example, 14:05:40 becomes a recordTime of 14:05:00.
                string time = dt.ToString( "HH:mm" );
                int hour = Convert.ToInt32( time.Substring( 0, 2 ) );
                int minute = Convert.ToInt32( time.Substring( 3, 2 ) );

                TimeSpan recordTime = new TimeSpan( hour, minute, 0 );

                if ( !reverse )
                {
                    // The record is rejected when its time is after both bounds or before both
                    // bounds, so it passes when start <= time <= end, with both ends included. For
                    // example, with Goldentime, 12:00 passes and 12:01 is rejected.
                    if ( ( ( TimeSpan.Compare( filterStart, recordTime ) == -1 )
                        && ( TimeSpan.Compare( filterEnd, recordTime ) == -1 ) )
                        || ( ( TimeSpan.Compare( filterStart, recordTime ) == 1 )
                        && ( TimeSpan.Compare( filterEnd, recordTime ) == 1 ) ) )
                    {
                        return false;
                    }
                }
                else
                {
                    // For the wrapping Midnight slot, the record is rejected only when its time
                    // lies strictly between 05:00 and 23:00. For example, 04:30, 05:00 and 23:00
                    // pass, while 05:01 and 22:59 are rejected.
                    if ( ( TimeSpan.Compare( filterStart, recordTime ) == 1 )
                        && ( TimeSpan.Compare( filterEnd, recordTime ) == -1 ) )
                    {
                        return false;
                    }
                }
            }

            // None means any broadcasting type. Otherwise the record's integer type must equal the
            // chosen one.
            if ( BroadcastingType.None != this.DetailSearchFilterValue.Broadcasting )
            {
                if ( record.broadcastingType != (int)this.DetailSearchFilterValue.Broadcasting )
                {
                    return false;
                }
            }

            // The channel is tested only when a channel with a service name was chosen. The names
            // are compared with string equality, so case and width must match exactly.
            if ( this.DetailSearchFilterValue.ChannelItemInfo != null && this.DetailSearchFilterValue.ChannelItemInfo.channel.serviceName != null )
            {
                if ( record.channelName != this.DetailSearchFilterValue.ChannelItemInfo.channel.serviceName )
                {
                    return false;
                }
            }
            bool ret = false;
            // In exact mode only the first search key is used, without splitting it into words,
            // and it is matched against the title and the description.
            if ( SearchMode.ExactMatch == this.DetailSearchFilterValue.Mode )
            {
                ret = ObrinixSearchTool.Search(
                    SearchKeyWordSplitMode.Not,
                    SearchMode.PartialMatch,
                    this.DetailSearchFilterValue.SearchKey[0],
                    new KeyValuePair<SearchDomainType, string>( SearchDomainType.Title, record.title ),
                    new KeyValuePair<SearchDomainType, string>( SearchDomainType.Description, record.description )
                        );
            }
            else
            {
                // In other modes the record passes when any one key matches its title or
                // description by Or-split partial match. The loop stops at the first hit. An empty
                // key list leaves ret false, so the record is rejected.
                for ( int i = 0; i < this.DetailSearchFilterValue.SearchKey.Count; i++ )
                {
                    // Search.
                    ret = ObrinixSearchTool.Search(
                        SearchKeyWordSplitMode.Or,
                        SearchMode.PartialMatch,
                        this.DetailSearchFilterValue.SearchKey[i],
                        new KeyValuePair<SearchDomainType, string>( SearchDomainType.Title, record.title ),
                        new KeyValuePair<SearchDomainType, string>( SearchDomainType.Description, record.description ) );
                    if ( ret )
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Applies the same chain of conditions to a failed recording, with three differences. Any
        /// of its genre entries may match the category, the time comes from its scheduled start,
        /// and there is no channel test. The keywords are matched against the title only.
        /// </summary>
        private bool MultiKeyFilter( FailRecord record )
        {
            int id;
            if ( 0xff != (int)this.DetailSearchFilterValue.Category )
            {
                // A failed recording with no genre array skips the genre test and passes it. A
                // schedule with no genre fails it instead.
                if ( record.genredId != null )
                {
                    bool category = false;
                    // For example, with category 2, the entries 0x1000 and 0x2301 give 1 and 2, so
                    // the second entry matches and the loop stops.
                    for ( int i = 0; i < record.genredId.Length; i++ )
                    {
                        id = record.genredId[i].id;
                        id >>= 12;
                        if ( id == ( (int)this.DetailSearchFilterValue.Category ) )
                        {
                            category = true;
                            break;
                        }
                    }

                    if ( !category )
                    {
                        return false;
                    }
                }
            }
            if ( TimePeriod.None != this.DetailSearchFilterValue.TimeSlot )
            {
                TimeSpan filterStart = new TimeSpan();
                TimeSpan filterEnd = new TimeSpan();
                bool reverse = false;
                switch ( this.DetailSearchFilterValue.TimeSlot )
                {
                    case TimePeriod.Goldentime:
                        filterStart = new TimeSpan( 5, 0, 0 );
                        filterEnd = new TimeSpan( 12, 0, 0 );
                        break;
                    case TimePeriod.Primetime:
                        filterStart = new TimeSpan( 11, 0, 0 );
                        filterEnd = new TimeSpan( 18, 0, 0 );
                        break;
                    case TimePeriod.Nighttime:
                        filterStart = new TimeSpan( 17, 0, 0 );
                        filterEnd = new TimeSpan( 24, 0, 0 );
                        break;
                    case TimePeriod.Midnight:
                        filterStart = new TimeSpan( 23, 0, 0 );
                        filterEnd = new TimeSpan( 5, 0, 0 );
                        reverse = true;
                        break;
                    case TimePeriod.All:
                        break;
                }

                // Get start time from FailRecord.
                DateTime dt = Convert.ToDateTime( record.scheduledStartDateTime );

                string time = dt.ToString( "HH:mm" );
                int hour = Convert.ToInt32( time.Substring( 0, 2 ) );
                int minute = Convert.ToInt32( time.Substring( 3, 2 ) );

                TimeSpan recordTime = new TimeSpan( hour, minute, 0 );

                // Same inclusive range test as the schedule overload. The Midnight slot uses the
                // same wrapping test below.
                if ( !reverse )
                {
                    if ( ( ( TimeSpan.Compare( filterStart, recordTime ) == -1 )
                        && ( TimeSpan.Compare( filterEnd, recordTime ) == -1 ) )
                        || ( ( TimeSpan.Compare( filterStart, recordTime ) == 1 )
                        && ( TimeSpan.Compare( filterEnd, recordTime ) == 1 ) ) )
                    {
                        return false;
                    }
                }
                else
                {
                    if ( ( TimeSpan.Compare( filterStart, recordTime ) == 1 )
                        && ( TimeSpan.Compare( filterEnd, recordTime ) == -1 ) )
                    {
                        return false;
                    }
                }
            }

            // The broadcasting test is the same as for schedules. After it, no channel name is
            // compared for failed recordings.
            if ( BroadcastingType.None != this.DetailSearchFilterValue.Broadcasting )
            {
                if ( record.broadcastingType != (int)this.DetailSearchFilterValue.Broadcasting )
                {
                    return false;
                }
            }

            bool ret = false;
            // As for schedules, exact mode uses only the first key, but here it is matched against
            // the title alone.
            if ( SearchMode.ExactMatch == this.DetailSearchFilterValue.Mode )
            {
                ret = ObrinixSearchTool.Search(
                    SearchKeyWordSplitMode.Not,
                    SearchMode.PartialMatch,
                    this.DetailSearchFilterValue.SearchKey[0],
                    new KeyValuePair<SearchDomainType, string>( SearchDomainType.Title, record.title ) );
            }
            else
            {
                // In other modes the first key that matches the title ends the loop. With no keys,
                // the record is rejected.
                for ( int i = 0; i < this.DetailSearchFilterValue.SearchKey.Count; i++ )
                {
                    // Search.
                    ret = ObrinixSearchTool.Search(
                        SearchKeyWordSplitMode.Or,
                        SearchMode.PartialMatch,
                        this.DetailSearchFilterValue.SearchKey[i],
                        new KeyValuePair<SearchDomainType, string>( SearchDomainType.Title, record.title ) );
                    if ( ret )
                    {
                        break;
                    }
                }
            }

            return ret;
        }
        #endregion
    }
}
