/*
 * Orders HDD move records by title, ascending, through CSpecialFontTitleSort.SpecialCompare, with
 * CompareCommon.HDDStartDateTimeAscendingSortCompare for equal titles. Null records and records
 * missing RecordItem.Record sort ahead of complete ones.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HDD 録画済 タイトル昇順比較
    /// </summary>
    public class ObrinixHDDTitleAscendingSortCompare : IComparer<MoveRecord>
    {
        /// <summary>
        /// ２つのオブジェクトを比較し、一方が他方より小さいか等しいか大きいかを示す値を返します。
        /// </summary>
        /// <param name="obrinixRecordx">１つ目のオブジェクト</param>
        /// <param name="obrinixRecordy">２つ目のオブジェクト</param>
        /// <returns>0：等しい、－１：ｘがｙより小さい、1：ｘがｙより大きい</returns>
        public int Compare(MoveRecord obrinixRecordx, MoveRecord obrinixRecordy)
        {
            // A null record sorts first, and two nulls compare equal.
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

            // When x has no Record, it goes first unless y's title is empty, which passes the pair
            // to the start-time comparison. Two missing Records tie.
            if ( obrinixRecordx.RecordItem.Record == null ) {
                if ( obrinixRecordy.RecordItem.Record == null ) {
                    return 0;
                } else {
                    if ( string.Empty == obrinixRecordy.RecordItem.Record.title ) {
                        return CompareCommon.HDDStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                    } else {
                        return -1;
                    }
                }
            }
            // When only y has no Record, x goes after it, with the same empty-title exception
            // applied to x.
            if ( obrinixRecordy.RecordItem.Record == null ) {
                if ( string.Empty == obrinixRecordx.RecordItem.Record.title ) {
                    return CompareCommon.HDDStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                } else {
                    return 1;
                }
            }

            // Only a zero title result reaches the start-time tiebreak.
            int compareValue = CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title, obrinixRecordy.RecordItem.Record.title);
            if ( compareValue != 0) {
                return compareValue;
            }
            return CompareCommon.HDDStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }
}
