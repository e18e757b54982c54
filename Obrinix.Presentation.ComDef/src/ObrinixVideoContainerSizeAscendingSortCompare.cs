/*
 * Sorts ObrinixRecord entries by recorded size, ascending, using three comparers. The first two
 * apply the same rules, one for the non-generic IComparer and one for IComparer<ObrinixRecord>.
 * They put missing entries and missing Record data first, then records with recordingFlag 1, then
 * records without size data, then the rest by total size. Ties go to
 * CompareCommon.VideoStartDateTimeAscendingSortCompare. The third comparer, for grouped lists,
 * compares one size number per entry (a group's GroupSize or a single record's total) and leaves
 * ties at 0. Size totals are always main plus mobile.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoContainerSizeAscendingSortCompare : IComparer
    {
        /// <summary>
        /// The as casts turn any argument that is not an ObrinixRecord into null, so such objects
        /// sort with the null entries.
        /// </summary>
        public int Compare(Object x, Object y)
        {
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

            // An entry without Record data sorts before one that has it, and two such entries are
            // equal.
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

            // recordingFlag 1 outranks every size rule: such records sort ahead of all others, and
            // two of them are ordered by start date alone, whatever their sizes. Any other flag
            // value counts as not recording.
            if (1 == obrinixRecordx.Record.recordingFlag)
            {
                if (1 == obrinixRecordy.Record.recordingFlag)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    ///录制中的放在前面
                    return -1;
                }
            }
            else
            {
                if (1 == obrinixRecordy.Record.recordingFlag)
                {
                    return 1;
                }

                // A null containerSize sorts ahead of a size whose main plus mobile is above zero.
                // A size totalling zero or less ties with it, and the start date decides.
                if (null == obrinixRecordx.Record.containerSize)
                {
                    if (null == obrinixRecordy.Record.containerSize)
                    {
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                    }
                    else
                    {
                        if (obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile > 0)
                        {
                            return -1;
                        }
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                    }
                }
                else
                {
                    if (null == obrinixRecordy.Record.containerSize)
                    {
                        if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile > 0)
                        {
                            return 1;
                        }
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                    }
                }
            }

            // Both sizes are non-null from here, because every branch above that left one of them
            // null has already returned.
            string xVal = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordx.Record.containerSize);
            string yVal = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordy.Record.containerSize);

            // The formatted strings decide only whether the sizes count as equal; the direction
            // comes from the numeric totals below. Sizes that format to the same text tie on size
            // even if their totals differ.
            int lCompareResult = String.Compare(xVal, yVal);

            if (lCompareResult == 0)
            {
                return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
            }
            else
            {
                // The strings differ but the totals may still match, and then control falls
                // through to the start-date tie-break. Example: totals of 300 and 120 return 1.
                if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile
                    > obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
                {
                    return 1;
                }
                else if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile
                        < obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
                {
                    return -1;
                }
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// Same rules as the non-generic comparer above, taking typed arguments and passing them
    /// unchanged to the start-date tie-break.
    /// </summary>
    public class ObrinixVideoContainerSizeAscendingSortCompareT : IComparer<ObrinixRecord>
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

            // Recording records sort first regardless of size, and only the start date orders them
            // among themselves.
            if(1 == obrinixRecordx.Record.recordingFlag)
            {
                if(1 == obrinixRecordy.Record.recordingFlag )
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    ///录制中的放在前面
                    return -1;
                }
            }
            else
            {
                if(1 == obrinixRecordy.Record.recordingFlag)
                {
                    return 1;
                }

                // A missing size ranks as the smallest against any positive total, while zero or
                // negative totals tie with it on size.
                if (null == obrinixRecordx.Record.containerSize)
                {
                    if (null == obrinixRecordy.Record.containerSize)
                    {
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        if (obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile > 0)
                        {
                            return -1;
                        }
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                }
                else
                {
                    if (null == obrinixRecordy.Record.containerSize)
                    {
                        if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile > 0)
                        {
                            return 1;
                        }
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                }
            }

            string xVal = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordx.Record.containerSize);
            string yVal = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordy.Record.containerSize);

            // Equal text means equal size here; unequal text hands the decision to the numeric
            // totals.
            int lCompareResult = String.Compare(xVal, yVal);

            if(lCompareResult == 0)
            { 
                return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
            else
            {
                if(obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile 
                    > obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
                {
                    return 1;
                }
                else if(obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile 
                        < obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
                {
                    return -1;
                }
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// 容量 组分组时使用的排序
    /// </summary>
    public class ObrinixVideoContainerSizeAscendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Builds one size per entry and compares the two as doubles. GroupSize is used when it is
        /// non-zero. When it is 0, a non-recording record with a containerSize uses main plus
        /// mobile, and anything else counts as 0. Example: a group with GroupSize 500 against a
        /// single record with main 200 and mobile 100 compares 500 with 300 and returns 1.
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

            double xGroupSize = 0;
            // Only a non-zero GroupSize is used; at exactly 0 the entry falls back to its own
            // record's size.
            if (obrinixRecordx.GroupSize != 0)
            {
                xGroupSize = obrinixRecordx.GroupSize;
            }
            else
            { 
                // A record with recordingFlag 1, or with no containerSize, counts as size 0, the
                // same as an entry with no size at all.
                if (obrinixRecordx.Record.recordingFlag != 1
                    && null != obrinixRecordx.Record.containerSize)
                {
                    xGroupSize = obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile;
                }
            }

            double yGroupSize = 0;
            if (obrinixRecordy.GroupSize != 0)
            {
                yGroupSize = obrinixRecordy.GroupSize;
            }
            else
            { 
                if (obrinixRecordy.Record.recordingFlag != 1
                    && null != obrinixRecordy.Record.containerSize)
                {
                    yGroupSize = obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile;
                }
            }

            if (xGroupSize > yGroupSize)
            {
                return 1;
            }
            else if(xGroupSize < yGroupSize)
            {
                return -1;
            }

            // Equal sizes give 0 with no date tie-break, so the relative order of such entries is
            // left to the sorting algorithm.
            return 0;
        }
    }
}
