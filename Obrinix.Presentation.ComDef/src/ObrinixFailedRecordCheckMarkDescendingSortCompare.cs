/*
 * Orders failed-recording entries by IsSelected, selected first, the reverse of the ascending
 * check-mark comparer. Entries in the same state are ordered by
 * CompareCommon.FailRecordStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト チェックボタン降順比較
    /// </summary>
    public class ObrinixFailedRecordCheckMarkDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Items that fail the ObrinixFailRecord cast compare as equal.
            if ( failx == null || faily == null ) {
                return 0;
            }

            // A selected x precedes an unselected y, hence -1.
            if ( failx.IsSelected ) {
                if ( faily.IsSelected ) {
                    return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                }

                return -1;
            }

            if ( faily.IsSelected ) {
                return 1;
            }

            return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
