/*
 * Orders failed-recording entries by scheduled start and duration through TimeCompare.Compare, and
 * uses CompareCommon.FailRecordTitleAscendingSortCompare when those tie.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 予定開始日時昇順比較
    /// </summary>
    public class ObrinixFailedRecordStartDateTimeAscendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object objectx,Object objecty)
        {
            ObrinixFailRecord failx = objectx as ObrinixFailRecord; ObrinixFailRecord faily = objecty as ObrinixFailRecord;

            // Missing records or a missing FailRecord make the pair equal.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            // TimeCompare.Compare's result is returned unchanged, so its sign decides the order. A
            // zero falls through to the title comparison, which receives the original objects.
            int compareValue = TimeCompare.Compare(failx.FailRecord.scheduledStartDateTime, failx.FailRecord.scheduledDuration, faily.FailRecord.scheduledStartDateTime, faily.FailRecord.scheduledDuration);
            if ( compareValue != 0 ) {
                return compareValue;
            }

            return CompareCommon.FailRecordTitleAscendingSortCompare(objectx, objecty);
        }
    }
}
