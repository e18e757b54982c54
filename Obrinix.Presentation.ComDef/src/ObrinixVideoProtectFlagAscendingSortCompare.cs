/*
 * Sorts ObrinixRecord entries by protection state, ascending. Null entries come first, then
 * entries without Record data, then records whose protectFlag is not 1, then those with
 * protectFlag 1. Records in the same state go to
 * CompareCommon.VideoStartDateTimeAscendingSortCompare. The two classes apply identical rules, one
 * for the non-generic IComparer and one for IComparer<ObrinixRecord>.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoProtectFlagAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // The as casts turn arguments that are not ObrinixRecord into null, and those sort
            // first.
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

            // Only the value 1 counts as protected; 0 or any other value sorts with the
            // unprotected records.
            if (1 == obrinixRecordx.Record.protectFlag)
            {
                if (1 == obrinixRecordy.Record.protectFlag)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    // x is protected and y is not, so x goes after y.
                    return 1;
                }
            }
            else
            {
                if (1 == obrinixRecordy.Record.protectFlag)
                {
                    // Mirror of the case above: an unprotected x precedes a protected y.
                    return -1;
                }
                else
                {
                    // Neither record is protected, so only the start date decides.
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
            }
        }
    }

    public class ObrinixVideoProtectFlagAscendingSortCompareT : IComparer<ObrinixRecord>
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

            // Same two-level rule as the non-generic form: protection state first, then start date
            // for records in the same state. Example: a protected x against an unprotected y
            // returns 1, and swapping them returns -1.
            if (1 == obrinixRecordx.Record.protectFlag)
            {
                if (1 == obrinixRecordy.Record.protectFlag)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (1 == obrinixRecordy.Record.protectFlag)
                {
                    return -1;
                }
                else
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
            }
        }
    }
}
