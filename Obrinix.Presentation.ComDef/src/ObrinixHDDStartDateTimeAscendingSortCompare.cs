/*
 * Orders HDD move records by recording start time, ascending, as an IComparer<MoveRecord>. Null
 * records and records without RecordItem.Record come first.
 * CompareCommon.HDDTitleAscendingSortCompare orders records with equal times.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HDD 録画済 録画日時昇順比較
    /// </summary>
    public class ObrinixHDDStartDateTimeAscendingSortCompare : IComparer<MoveRecord>
    {
        /// <summary>
        /// ２つのオブジェクトを比較し、一方が他方より小さいか等しいか大きいかを示す値を返します。
        /// </summary>
        /// <param name="obrinixRecordx">１つ目のオブジェクト</param>
        /// <param name="obrinixRecordy">２つ目のオブジェクト</param>
        /// <returns>0：等しい、－１：ｘがｙより小さい、1：ｘがｙより大きい</returns>
        public int Compare(MoveRecord obrinixRecordx, MoveRecord obrinixRecordy)
        {
            // A null record precedes every non-null record, and two nulls tie.
            if ( obrinixRecordx == null ) {
                if ( obrinixRecordy == null ) {
                    return 0;
                } else {
                    return -1;
                }
            }
            if ( obrinixRecordy == null ) {
                return 1;
            }

            // If x has no Record, it sorts first unless y's startDateTime is the empty string;
            // then the title comparison decides. Two missing Records tie.
            if ( obrinixRecordx.RecordItem.Record == null ) {
                if ( obrinixRecordy.RecordItem.Record == null ) {
                    return 0;
                } else {
                    if ( string.Empty == obrinixRecordy.RecordItem.Record.startDateTime ) {
                        return CompareCommon.HDDTitleAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    } else {
                        return -1;
                    }
                }
            }
            // Mirror of the above: y has no Record, so x sorts after it unless x's startDateTime
            // is empty.
            if ( obrinixRecordy.RecordItem.Record == null ) {
                if ( string.Empty == obrinixRecordx.RecordItem.Record.startDateTime ) {
                    return CompareCommon.HDDTitleAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                } else {
                    return 1;
                }
            }

            // The start and duration of both records go to TimeCompare.Compare, whose nonzero
            // result is used as is.
            int resultDuration = TimeCompare.Compare(obrinixRecordx.RecordItem.Record.startDateTime, obrinixRecordx.RecordItem.Record.duration, obrinixRecordy.RecordItem.Record.startDateTime, obrinixRecordy.RecordItem.Record.duration);
            if ( resultDuration != 0 ) {
                return resultDuration;
            }
            return CompareCommon.HDDTitleAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }
}
