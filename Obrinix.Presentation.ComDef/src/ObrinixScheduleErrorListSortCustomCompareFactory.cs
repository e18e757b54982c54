/*
 * Maps a sort column and direction to a non-generic IComparer for the failed-recording schedule
 * list. It covers check mark, channel, title, start time, duration, quality and storage. Any other
 * key, including Sort_By_ContainerSize, falls back to start time in the requested direction. The
 * non-generic IComparer is the type WPF's ListCollectionView.CustomSort accepts.
 */
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixScheduleErrorListSortCustomCompareFactory
    {
        /// <summary>
        /// Returns a new comparer on each call; seven keys have a dedicated class for each
        /// direction.
        /// </summary>
        public static IComparer GetCompare(SortKey column, ListSortDirection direction)
        {
            // Only Ascending takes this branch; every other value gets the descending comparers.
            if (ListSortDirection.Ascending == direction)
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixFailedRecordCheckMarkAscendingSortCompare();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixFailedRecordChannelAscendingSortCompare();
                    case SortKey.Sort_By_Title:
                        return new ObrinixFailedRecordTitleAscendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixFailedRecordStartDateTimeAscendingSortCompare();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixFailedRecordDurationAscendingSortCompare();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixFailedRecordQualityAscendingSortCompare();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixFailedRecordStorageAscendingSortCompare();
                    // Unlisted keys sort by ascending start time rather than leaving the order
                    // unchanged.
                    default:
                        return new ObrinixFailedRecordStartDateTimeAscendingSortCompare();
                }
            }
            else
            {
                switch (column)
                {
                    case SortKey.Sort_By_CheckItem:
                        return new ObrinixFailedRecordCheckMarkDescendingSortCompare();
                    case SortKey.Sort_By_Channel:
                        return new ObrinixFailedRecordChannelDescendingSortCompare();
                    case SortKey.Sort_By_Title:
                        return new ObrinixFailedRecordTitleDescendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixFailedRecordStartDateTimeDescendingSortCompare();
                    case SortKey.Sort_By_Duration:
                        return new ObrinixFailedRecordDurationDescendingSortCompare();
                    case SortKey.Sort_By_Quality:
                        return new ObrinixFailedRecordQualityDescendingSortCompare();
                    case SortKey.Sort_By_StorageId:
                        return new ObrinixFailedRecordStorageDescendingSortCompare();
                    // Unlisted keys sort by descending start time, mirroring the ascending
                    // fallback.
                    default:
                        return new ObrinixFailedRecordStartDateTimeDescendingSortCompare();
                }
            }
        }
    }
}
