/*
 * Orders failed-recording entries by their Duration string, ascending, and falls back to
 * CompareCommon.FailRecordStartDateTimeAscendingSortCompare when the text is equal.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 時間昇順比較
    /// </summary>
    public class ObrinixFailedRecordDurationAscendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            // string.Compare orders the text, not a parsed length. Its result may be any integer,
            // so it is reduced to -1 or 1 below.
            int compareValue = string.Compare(failx.Duration, faily.Duration);

            if ( compareValue > 0 ) {
                return 1;
            } else if ( compareValue < 0 ) {
                return -1;
            }

            return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
        }
    }
}
