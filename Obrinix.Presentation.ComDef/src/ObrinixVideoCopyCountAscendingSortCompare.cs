/*
 * Two thin comparers that hand ObrinixRecord pairs to CompareCommon.CopyCountAscendingSortCompare;
 * the non-generic one casts with as, so arguments that are not ObrinixRecord arrive there as null.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoCopyCountAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            return CompareCommon.CopyCountAscendingSortCompare(x as ObrinixRecord, y as ObrinixRecord);
        }
    }

    public class ObrinixVideoCopyCountAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        public int Compare(ObrinixRecord x, ObrinixRecord y)
        {
            return CompareCommon.CopyCountAscendingSortCompare(x, y);
        }
    }
}
