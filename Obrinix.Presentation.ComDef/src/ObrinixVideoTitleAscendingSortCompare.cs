/*
 * Sorts ObrinixRecord entries by title, ascending, through CSpecialFontTitleSort.SpecialCompareEx.
 * The first two comparers, non-generic and generic, read Record.title and break ties with
 * CompareCommon.VideoStartDateTimeAscendingSortCompare. The group comparer reads each entry's
 * KeywordForGroup instead and returns the title comparison's result with no tie-break. Null
 * entries always sort first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoTitleAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // The as casts make any argument that is not an ObrinixRecord null, placing it with
            // the null entries.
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

            // An entry without Record data goes first unless the other's title is exactly
            // String.Empty; in that case the start-date helper orders the pair. A null title does
            // not equal String.Empty and takes the -1 branch.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    if (String.Empty == obrinixRecordy.Record.title)
                    {
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                // Mirror of the case above, so swapping the arguments flips the sign.
                if (obrinixRecordy.Record == null)
                {
                    if (String.Empty == obrinixRecordx.Record.title)
                    {
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            // Both Records exist here. Any non-zero result from SpecialCompareEx is returned
            // unchanged, and only equal titles reach the start-date tie-break.
            int lCompareResult = CSpecialFontTitleSort.SpecialCompareEx(obrinixRecordx.Record.title, obrinixRecordy.Record.title);

            if (lCompareResult != 0)
            {
                return lCompareResult;
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }

    }

    public class ObrinixVideoTitleAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Typed twin of the comparer above, passing the records to the helpers without a cast.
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
                    // A title of exactly String.Empty sends the pair to the start-date helper; any
                    // other value, null included, puts the entry without Record first.
                    if (String.Empty == obrinixRecordy.Record.title)
                    {
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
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
                    if (String.Empty == obrinixRecordx.Record.title)
                    {
                        return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            int lCompareResult = CSpecialFontTitleSort.SpecialCompareEx(obrinixRecordx.Record.title, obrinixRecordy.Record.title);

            if (lCompareResult != 0)
            {
                return lCompareResult;
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
        
    }

    /// <summary>
    /// 标题组分组时使用的排序
    /// </summary>
    public class ObrinixVideoTitleAscendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Compares the entries' KeywordForGroup values, not Record.title, yet still tests each
        /// entry's Record for null first.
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

            // An entry without Record precedes one with Record, except when the other's
            // KeywordForGroup is String.Empty; then the pair ties at 0.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    if (String.Empty == obrinixRecordy.KeywordForGroup)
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
                    if (String.Empty == obrinixRecordx.KeywordForGroup)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            // The result of SpecialCompareEx is returned as is, so equal keywords tie at 0 with no
            // date tie-break.
            return CSpecialFontTitleSort.SpecialCompareEx(obrinixRecordx.KeywordForGroup, obrinixRecordy.KeywordForGroup);
        }
    }
}
