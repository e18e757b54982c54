/*
 * Maps a sort column and direction to a non-generic IComparer for the normal schedule list. It
 * handles the same seven keys as the failed-recording factory plus Sort_By_ContainerSize, using
 * its own Schedule comparer classes. Any other key sorts by start time, and a new comparer is
 * created on each call.
 */
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixScheduleNormalListSortCustomCompareFactory
    {
        /// <summary>
        /// Only ListSortDirection.Ascending selects the ascending set; every other value takes the
        /// descending branch.
        /// </summary>
        public static IComparer GetCompare(SortKey column, ListSortDirection direction)
        {
            if (ListSortDirection.Ascending == direction)
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixScheduleCheckMarkAscendingSortCompare();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixScheduleChannelAscendingSortCompare();
                    case SortKey.Sort_By_Title:
                        return new ObrinixScheduleTitleAscendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixScheduleStartDateTimeAscendingSortCompare();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixScheduleDurationAscendingSortCompare();
                    // Container size has a comparer here, unlike the failed-recording factory,
                    // where this key falls through to start time.
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixScheduleContainerAscendingSortCompare();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixScheduleQualityAscendingSortCompare();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixScheduleStorageAscendingSortCompare();
                    // Keys such as Sort_By_NewMark or Sort_By_CopyCount have no schedule comparer
                    // and sort by ascending start time.
                    default:
                        return new ObrinixScheduleStartDateTimeAscendingSortCompare();
                }
            }
            else
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixScheduleCheckMarkDescendingSortCompare();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixScheduleChannelDescendingSortCompare();
                    case SortKey.Sort_By_Title:
                        return new ObrinixScheduleTitleDescendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixScheduleStartDateTimeDescendingSortCompare();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixScheduleDurationDescendingSortCompare();
                    case SortKey.Sort_By_ContainerSize:
                        return new ObrinixScheduleContainerDescendingSortCompare();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixScheduleQualityDescendingSortCompare();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixScheduleStorageDescendingSortCompare();
                    // Unlisted keys sort by descending start time, the descending counterpart of
                    // the fallback.
                    default:
                        return new ObrinixScheduleStartDateTimeDescendingSortCompare();
                }
            }
        }
    }
}
