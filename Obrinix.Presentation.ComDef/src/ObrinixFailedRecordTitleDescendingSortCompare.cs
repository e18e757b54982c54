/*
 * Orders failed-recording entries by title, descending, by negating
 * CSpecialFontTitleSort.SpecialCompare. Equal titles fall back to
 * CompareCommon.FailRecordStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト タイトル降順比較
    /// </summary>
    public class ObrinixFailedRecordTitleDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Entries that fail the cast, or that lack FailRecord, compare equal.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            // Negating flips the order: a SpecialCompare result of -1 becomes 1 and places x after
            // y.
            int compareValue = -1 * CSpecialFontTitleSort.SpecialCompare(failx.FailRecord.title, faily.FailRecord.title);
            if ( compareValue != 0 ) {
                return compareValue;
            }
            
            return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
