/*
 * Orders failed-recording entries by title, ascending, using CSpecialFontTitleSort.SpecialCompare,
 * with CompareCommon.FailRecordStartDateTimeAscendingSortCompare for equal titles.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト タイトル昇順比較
    /// </summary>
    public class ObrinixFailedRecordTitleAscendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Non-ObrinixFailRecord items, and entries without FailRecord, compare equal.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            // Any nonzero result from SpecialCompare is returned unchanged, and only zero reaches
            // the start-time tiebreak.
            int compareValue = CSpecialFontTitleSort.SpecialCompare(failx.FailRecord.title, faily.FailRecord.title);
            if ( compareValue != 0 ) {
                return compareValue;
            }
            
            return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
        }
    }
}
