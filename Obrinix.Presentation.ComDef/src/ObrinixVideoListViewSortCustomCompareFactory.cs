/*
 * Maps a video-list sort column and direction to a comparer in three forms. GetCompare returns
 * non-generic IComparer classes, GetCompareT returns the matching IComparer<ObrinixRecord> classes
 * with the T suffix, and GetCompareTForGroup returns group variants for a smaller set of keys.
 * Each call creates a new comparer, and keys with no entry fall back to start time in the
 * requested direction. The ascending and descending switches list the same keys, so a new column
 * needs a case in both halves of each method that should support it.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoListViewSortCustomCompareFactory
    {
        /// <summary>
        /// Twelve keys each have a dedicated ascending and descending class. The non-generic return
        /// type is what WPF's ListCollectionView.CustomSort takes.
        /// </summary>
        public static IComparer GetCompare(SortKey column, ListSortDirection direction)
        {
            // Only Ascending selects this switch; any other ListSortDirection value gets the
            // descending classes.
            if (ListSortDirection.Ascending == direction)
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        // Check mark ascending puts unselected rows first and breaks ties by start
                        // time.
                        return new ObrinixVideoCheckMarkAscendingSortCompare();
                    case SortKey.Sort_By_NewMark:
                        // NEW mark ascending puts records that are not new first, then splits each
                        // group by recordingFlag.
                        return new ObrinixVideoNEWAscendingSortCompare();
                    case SortKey.Sort_By_Channel:
                        // Channel ascending groups by broadcast type before comparing channel
                        // numbers.
                        return new ObrinixVideoChannelAscendingSortCompare();
                    case SortKey.Sort_By_Title:
                        return new ObrinixVideoTitleAscendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixVideoStartDateTimeAscendingSortCompare();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixVideoDurationAscendingSortCompare();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixVideoContainerSizeAscendingSortCompare();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixVideoQualityAscendingSortCompare();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixVideoStorageAscendingSortCompare();
                    // Copy count, protect flag and watch-later have comparers only in the video
                    // list; the schedule factories send these keys to start time.
                    case SortKey.Sort_By_CopyCount:
                        return new ObrinixVideoCopyCountAscendingSortCompare();
                    case SortKey.Sort_By_ProtectFlag:
                        return new ObrinixVideoProtectFlagAscendingSortCompare();
                    case SortKey.Sort_By_WatchLater:
                        return new ObrinixVideoWatchLaterAscendingSortCompare();
                    // Any other SortKey value sorts by ascending start time.
                    default:
                        return new ObrinixVideoStartDateTimeAscendingSortCompare();
                }
            }
            else
            {
                // The descending switch mirrors the ascending one key for key.
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixVideoCheckMarkDescendingSortCompare();
                    case SortKey.Sort_By_NewMark:
                        return new ObrinixVideoNEWDescendingSortCompare();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixVideoChannelDescendingSortCompare();
                    case SortKey.Sort_By_Title:
                        return new ObrinixVideoTitleDescendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixVideoStartDateTimeDescendingSortCompare();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixVideoDurationDescendingSortCompare();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixVideoContainerSizeDescendingSortCompare();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixVideoQualityDescendingSortCompare();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixVideoStorageDescendingSortCompare();
                    case SortKey.Sort_By_CopyCount:
                        return new ObrinixVideoCopyCountDescendingSortCompare();
                    case SortKey.Sort_By_ProtectFlag:
                        return new ObrinixVideoProtectFlagDescendingSortCompare();
                    case SortKey.Sort_By_WatchLater:
                        return new ObrinixVideoWatchLaterDescendingSortCompare();
                    // Unlisted keys sort by descending start time.
                    default:
                        return new ObrinixVideoStartDateTimeDescendingSortCompare();
                }
            }
        }

        /// <summary>
        /// Same mapping as GetCompare but typed for ObrinixRecord, for sorting lists directly.
        /// Each column must return the matching generic class.
        /// </summary>
        public static IComparer<ObrinixRecord> GetCompareT(SortKey column, ListSortDirection direction)
        {
            // The key set and fallbacks match GetCompare case for case. A column added to one
            // method has no effect on the other until it is added there too.
            if (ListSortDirection.Ascending == direction)
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixVideoCheckMarkAscendingSortCompareT();
                    case SortKey.Sort_By_NewMark:
                        // The generic NEW class applies the same grouping and recordingFlag split
                        // as the non-generic one.
                        return new ObrinixVideoNEWAscendingSortCompareT();
                    case SortKey.Sort_By_Channel:
                        // The generic channel class uses the same type groups and last-four-digit
                        // channel comparison.
                        return new ObrinixVideoChannelAscendingSortCompareT();
                    case SortKey.Sort_By_Title:
                        return new ObrinixVideoTitleAscendingSortCompareT();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixVideoStartDateTimeAscendingSortCompareT();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixVideoDurationAscendingSortCompareT();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixVideoContainerSizeAscendingSortCompareT();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixVideoQualityAscendingSortCompareT();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixVideoStorageAscendingSortCompareT();
                    case SortKey.Sort_By_CopyCount:
                        return new ObrinixVideoCopyCountAscendingSortCompareT();
                    case SortKey.Sort_By_ProtectFlag:
                        return new ObrinixVideoProtectFlagAscendingSortCompareT();
                    case SortKey.Sort_By_WatchLater:
                        return new ObrinixVideoWatchLaterAscendingSortCompareT();
                    default:
                        // Unlisted keys fall back to ascending start time, as in GetCompare.
                        return new ObrinixVideoStartDateTimeAscendingSortCompareT();
                }
            }
            else
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixVideoCheckMarkDescendingSortCompareT();
                    case SortKey.Sort_By_NewMark:
                        return new ObrinixVideoNEWDescendingSortCompareT();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixVideoChannelDescendingSortCompareT();
                    case SortKey.Sort_By_Title:
                        return new ObrinixVideoTitleDescendingSortCompareT();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixVideoStartDateTimeDescendingSortCompareT();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixVideoDurationDescendingSortCompareT();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixVideoContainerSizeDescendingSortCompareT();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixVideoQualityDescendingSortCompareT();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixVideoStorageDescendingSortCompareT();
                    case SortKey.Sort_By_CopyCount:
                        return new ObrinixVideoCopyCountDescendingSortCompareT();
                    case SortKey.Sort_By_ProtectFlag:
                        return new ObrinixVideoProtectFlagDescendingSortCompareT();
                    case SortKey.Sort_By_WatchLater:
                        return new ObrinixVideoWatchLaterDescendingSortCompareT();
                    default:
                        return new ObrinixVideoStartDateTimeDescendingSortCompareT();
                }
            }
        }

        /// <summary>
        /// Handles six keys, each with a ForGroup class: NEW mark, channel, title, start time,
        /// duration and container size. Check mark, quality, storage, copy count, protect flag and
        /// watch-later have no group comparer and take the default branch.
        /// </summary>
        public static IComparer<ObrinixRecord> GetCompareTForGroup(SortKey column, ListSortDirection direction)
        {
            if (ListSortDirection.Ascending == direction)
            {
                // Sort_By_CheckItem is not listed here, so a check-mark sort on groups uses start
                // time.
                switch (column)
                {
                    case SortKey.Sort_By_NewMark:
                        // The group NEW comparer looks only at NewImageVisibility: collapsed rows
                        // come first, and rows in the same state compare equal without a
                        // start-time tiebreak.
                        return new ObrinixVideoNEWAscendingSortCompareTForGroup();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixVideoChannelAscendingSortCompareTForGroup();
                    case SortKey.Sort_By_Title:
                        return new ObrinixVideoTitleAscendingSortCompareTForGroup();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixVideoStartDateTimeAscendingSortCompareTForGroup();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixVideoDurationAscendingSortCompareTForGroup();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixVideoContainerSizeAscendingSortCompareTForGroup();
                    // The default returns the plain
                    // ObrinixVideoStartDateTimeAscendingSortCompareT, not a ForGroup class, so
                    // unlisted keys such as Sort_By_Quality sort by start time.
                    default:
                        return new ObrinixVideoStartDateTimeAscendingSortCompareT();
                }
            }
            else
            {
                switch (column)
                {
                    case SortKey.Sort_By_NewMark:
                        return new ObrinixVideoNEWDescendingSortCompareTForGroup();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixVideoChannelDescendingSortCompareTForGroup();
                    case SortKey.Sort_By_Title:
                        return new ObrinixVideoTitleDescendingSortCompareTForGroup();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixVideoStartDateTimeDescendingSortCompareTForGroup();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixVideoDurationDescendingSortCompareTForGroup();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixVideoContainerSizeDescendingSortCompareTForGroup();
                    default:
                        // The descending default is likewise the non-group start-time class.
                        return new ObrinixVideoStartDateTimeDescendingSortCompareT();
                }
            }
        }
    }
}
