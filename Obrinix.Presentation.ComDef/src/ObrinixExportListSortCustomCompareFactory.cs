/*
 * Picks a comparer for the export lists from a sort column and a direction. One method serves HDD
 * MoveRecord rows and one serves BDDVDMoveRecord rows. Only title and start time have their own
 * comparers, and any other SortKey sorts by start time. Every call returns a new comparer
 * instance.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixExportListSortCustomCompareFactory
    {
        /// <summary>
        /// Any direction other than Ascending takes the descending branch.
        /// </summary>
        public static IComparer<MoveRecord> GetHDDCompare(SortKey column, ListSortDirection direction)
        {
            if (ListSortDirection.Ascending == direction)
            {
                switch (column)
                {
                    case SortKey.Sort_By_Title:
                        return new ObrinixHDDTitleAscendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixHDDStartDateTimeAscendingSortCompare();
                    // Keys without a dedicated comparer, such as Sort_By_Duration, fall back to
                    // ascending start time.
                    default:
                        return new ObrinixHDDStartDateTimeAscendingSortCompare();
                }
            }
            else
            {
                switch (column)
                {
                    case SortKey.Sort_By_Title:
                        return new ObrinixHDDTitleDescendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixHDDStartDateTimeDescendingSortCompare();
                    default:
                        return new ObrinixHDDStartDateTimeDescendingSortCompare();
                }
            }
        }

        /// <summary>
        /// Same mapping as GetHDDCompare, built on the BDDVD comparer classes for BDDVDMoveRecord
        /// rows.
        /// </summary>
        public static IComparer<BDDVDMoveRecord> GetBDDVDCompare(SortKey column, ListSortDirection direction)
        {
            if (ListSortDirection.Ascending == direction)
            {
                switch (column)
                {
                    case SortKey.Sort_By_Title:
                        return new ObrinixBDDVDTitleAscendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixBDDVDStartDateTimeAscendingSortCompare();
                    default:
                        return new ObrinixBDDVDStartDateTimeAscendingSortCompare();
                }
            }
            else
            {
                switch (column)
                {
                    case SortKey.Sort_By_Title:
                        return new ObrinixBDDVDTitleDescendingSortCompare();
                    case SortKey.Sort_By_StartDateTime:
                        return new ObrinixBDDVDStartDateTimeDescendingSortCompare();
                    default:
                        // Unlisted keys sort by descending start time, mirroring the ascending
                        // fallback.
                        return new ObrinixBDDVDStartDateTimeDescendingSortCompare();
                }
            }
        }
    }
}
