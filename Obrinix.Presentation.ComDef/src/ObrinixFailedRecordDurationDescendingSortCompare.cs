/*
 * Orders failed-recording entries by Duration text, descending, with
 * CompareCommon.FailRecordStartDateTimeDescendingSortCompare for equal strings.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 時間降順比較
    /// </summary>
    public class ObrinixFailedRecordDurationDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Nulls, including items that are not ObrinixFailRecord, make the pair equal.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            int compareValue = string.Compare(failx.Duration, faily.Duration);

            // The signs are swapped from string.Compare, so the greater text comes first; for
            // example, "B" precedes "A".
            if ( compareValue > 0 ) {
                return -1;
            } else if ( compareValue < 0 ) {
                return 1;
            }

            return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
