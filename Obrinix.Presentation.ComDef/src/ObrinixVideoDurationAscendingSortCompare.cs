/*
 * Sorts ObrinixRecord entries by the Duration text on each entry, ascending. All three comparers
 * place null entries first, then entries without Record data. The first two, for non-generic and
 * generic use, break equal durations with CompareCommon.VideoStartDateTimeAscendingSortCompare,
 * while the group version leaves ties at 0.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoDurationAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // Arguments that are not ObrinixRecord become null through as and sort with the null
            // entries.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;

            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Record is checked for null even though Duration is read from the entry, so an entry
            // without Record sorts first whatever its Duration.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Duration is read from the entry itself, not from Record.duration. String.Compare
            // orders it as culture-sensitive text, not as a number, and a null Duration sorts
            // before any non-null one.
            int lCompareResult = String.Compare(obrinixRecordx.Duration, obrinixRecordy.Duration);

            // String.Compare may return any negative or positive value; this maps it to exactly -1
            // or 1.
            if (lCompareResult > 0)
            {
                return 1;
            }
            else if (lCompareResult < 0)
            {
                return -1;
            }
            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }
    }

    public class ObrinixVideoDurationAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            } 
            
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Same textual comparison as the non-generic form, on the entry's Duration rather than
            // on Record data.
            int lCompareResult = String.Compare(obrinixRecordx.Duration, obrinixRecordy.Duration);

            if (lCompareResult > 0)
            {
                return 1;
            }
            else if (lCompareResult < 0)
            {
                return -1;
            }
            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// 録画時間 组分组时使用的排序
    /// </summary>
    public class ObrinixVideoDurationAscendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Matches the typed comparer up to the duration comparison but adds no start-date
        /// tie-break.
        /// </summary>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            int lCompareResult = String.Compare(obrinixRecordx.Duration, obrinixRecordy.Duration);

            if (lCompareResult > 0)
            {
                return 1;
            }
            else if (lCompareResult < 0)
            {
                return -1;
            }
            // Equal Duration text ends the comparison at 0, leaving equal entries in whatever
            // order the sort produces.
            return 0;
        }
    }
}
