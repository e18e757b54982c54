/*
 * Orders failed-recording entries by scheduled start, descending, by negating TimeCompare.Compare,
 * and breaks ties with CompareCommon.FailRecordTitleDescendingSortCompare.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 予定開始日時降順比較
    /// </summary>
    public class ObrinixFailedRecordStartDateTimeDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object objectx,Object objecty)
        {
            ObrinixFailRecord failx = objectx as ObrinixFailRecord; ObrinixFailRecord faily = objecty as ObrinixFailRecord;

            // Items that are not ObrinixFailRecord, or that have no FailRecord, compare equal.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            // Multiplying by -1 reverses the time order, so a result of 1 from TimeCompare becomes
            // -1 and puts x first.
            int compareValue = TimeCompare.Compare(failx.FailRecord.scheduledStartDateTime, failx.FailRecord.scheduledDuration, faily.FailRecord.scheduledStartDateTime, faily.FailRecord.scheduledDuration);
            if ( compareValue != 0 ) {
                return -1 * compareValue;
            }
            return CompareCommon.FailRecordTitleDescendingSortCompare(objectx, objecty);
        }
    }
}
