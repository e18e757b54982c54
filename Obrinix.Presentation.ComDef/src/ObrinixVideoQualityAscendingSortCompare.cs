/*
 * Sorts ObrinixRecord entries by quality, with the same rules for the non-generic IComparer and
 * for IComparer<ObrinixRecord>. Null entries, and entries without Record data, sort ahead of
 * everything before any quality rule applies.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Sorts by picture quality. Quality 0 counts as unknown and sorts first. Other values are
    /// ranked by GetObrinixRecordProrioty, and ties are broken by air date.
    /// </summary>
    public class ObrinixVideoQualityAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // Any argument that is not an ObrinixRecord becomes null here and sorts first.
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

            // Only the exact value 0 takes this path; every other quality value, negative ones
            // included, is ranked by priority.
            if (obrinixRecordx.Record.quality == 0)
            {
                if (obrinixRecordy.Record.quality == 0)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (obrinixRecordy.Record.quality == 0)
                {
                    return 1;
                }
            }

            // CompareCommon.GetObrinixRecordProrioty is called for each record and the values are
            // compared ascending, so the lower value sorts first. Each record's priority may be
            // fetched twice when this first test fails.
            if (CompareCommon.GetObrinixRecordProrioty(obrinixRecordx) < CompareCommon.GetObrinixRecordProrioty(obrinixRecordy))
            {
                return -1;
            }
            else if (CompareCommon.GetObrinixRecordProrioty(obrinixRecordx) > CompareCommon.GetObrinixRecordProrioty(obrinixRecordy)) 
            {
                return 1;
            }

            // Equal priority values fall to the start-date tie-break, even when the two quality
            // values differ.
            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }
    }

    public class ObrinixVideoQualityAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Typed twin of the comparer above; the records are passed to the CompareCommon helpers as
        /// they are, without a cast.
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

            // A quality of 0 sorts ahead of any other value, and two such records are ordered by
            // start date alone, skipping the priority step.
            if (obrinixRecordx.Record.quality == 0)
            {
                if (obrinixRecordy.Record.quality == 0)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (obrinixRecordy.Record.quality == 0)
                {
                    return 1;
                }
            }

            // Example: priorities 2 and 5 return -1 here, and swapped they return 1 from the next
            // test; only equal priorities reach the date.
            if (CompareCommon.GetObrinixRecordProrioty(obrinixRecordx) < CompareCommon.GetObrinixRecordProrioty(obrinixRecordy))
            {
                return -1;
            }
            else if (CompareCommon.GetObrinixRecordProrioty(obrinixRecordx) > CompareCommon.GetObrinixRecordProrioty(obrinixRecordy)) 
            {
                return 1;
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }
}
