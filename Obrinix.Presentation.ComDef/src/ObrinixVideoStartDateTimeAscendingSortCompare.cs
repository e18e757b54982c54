/*
 * Sorts ObrinixRecord entries by start date and time, ascending, passing each record's
 * startDateTime and duration to TimeCompare.Compare. The first two comparers, non-generic and
 * generic, apply the same rules and break ties with CompareCommon.VideoTitleAscendingSortCompare.
 * The group comparer uses a group's GroupNewestStartDateTime in place of the record's start when
 * it is set. It stops at TimeCompare's result, with no title tie-break. Null entries always sort
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoStartDateTimeAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // Arguments that are not ObrinixRecord turn into null here and sort with the null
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

            // An entry without Record data precedes one with data, except when the other's
            // startDateTime is exactly String.Empty; then the title helper orders the pair. A null
            // startDateTime does not equal String.Empty and takes the -1 branch.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    if (String.Empty == obrinixRecordy.Record.startDateTime)
                    {
                        return CompareCommon.VideoTitleAscendingSortCompare(x, y);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                // Mirror of the case above with the roles swapped, so the two calls give opposite
                // results.
                if (obrinixRecordy.Record == null)
                {
                    if (String.Empty == obrinixRecordx.Record.startDateTime)
                    {
                        return CompareCommon.VideoTitleAscendingSortCompare(x, y);
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            // Both Records are non-null from here. TimeCompare.Compare receives each start with
            // its duration, and any non-zero result is returned unchanged.
            int lCompareResult = TimeCompare.Compare(obrinixRecordx.Record.startDateTime, obrinixRecordx.Record.duration, obrinixRecordy.Record.startDateTime, obrinixRecordy.Record.duration);

            if (lCompareResult != 0)
            {
                return lCompareResult;
            }

            // Starts that are the same by TimeCompare's measure leave the order to the title.
            return CompareCommon.VideoTitleAscendingSortCompare(x, y);
        }
    }

    public class ObrinixVideoStartDateTimeAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Typed twin of the comparer above, with the same null, empty-start and tie-break rules.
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
                    if (String.Empty == obrinixRecordy.Record.startDateTime)
                    {
                        return CompareCommon.VideoTitleAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (obrinixRecordy.Record == null)
                {
                    if (String.Empty == obrinixRecordx.Record.startDateTime)
                    {
                        return CompareCommon.VideoTitleAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            int lCompareResult = TimeCompare.Compare(obrinixRecordx.Record.startDateTime, obrinixRecordx.Record.duration, obrinixRecordy.Record.startDateTime, obrinixRecordy.Record.duration);

            if (lCompareResult != 0)
            {
                return lCompareResult;
            }

            return CompareCommon.VideoTitleAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// 放送日時 组分组时使用的排序
    /// </summary>
    public class ObrinixVideoStartDateTimeAscendingSortCompareTForGroup : IComparer<ObrinixRecord>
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

            // The start string and duration are chosen before the null-Record tests, because those
            // tests look at the chosen start. The group's newest start replaces the record's own
            // start only when it is non-empty. The duration always comes from Record, or is 0 when
            // there is no Record. Example: with GroupNewestStartDateTime set and Record null, the
            // chosen values are that start and a duration of 0.
            string xStartDateTime = string.Empty;
            int xDuration = 0;
            // With no group start and no Record, the start stays String.Empty and the duration
            // stays 0.
            if (string.IsNullOrEmpty(obrinixRecordx.GroupNewestStartDateTime))
            {
                if (obrinixRecordx.Record != null)
                {
                    xStartDateTime = obrinixRecordx.Record.startDateTime;
                    xDuration = obrinixRecordx.Record.duration;
                }
            }
            else
            {
                xStartDateTime = obrinixRecordx.GroupNewestStartDateTime;
                xDuration = obrinixRecordx.Record != null ? obrinixRecordx.Record.duration : 0;
            }

            string yStartDateTime = string.Empty;
            int yDuration = 0;
            if (string.IsNullOrEmpty(obrinixRecordy.GroupNewestStartDateTime))
            {
                if (obrinixRecordy.Record != null)
                {
                    yStartDateTime = obrinixRecordy.Record.startDateTime;
                    yDuration = obrinixRecordy.Record.duration;
                }
            }
            else
            {
                yStartDateTime = obrinixRecordy.GroupNewestStartDateTime;
                yDuration = obrinixRecordy.Record != null ? obrinixRecordy.Record.duration : 0;
            }

            // A missing Record still decides the order even when a group start was found. The pair
            // ties at 0 when the other entry's chosen start is String.Empty; otherwise the entry
            // without Record goes first.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    if (String.Empty == yStartDateTime)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (obrinixRecordy.Record == null)
                {
                    if (String.Empty == xStartDateTime)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            // Both Records exist here. TimeCompare's result is returned directly with no title
            // tie-break, so entries with equal times stay in whatever order the sort leaves them.
            return TimeCompare.Compare(xStartDateTime, xDuration, yStartDateTime, yDuration);
        }
    }
}
