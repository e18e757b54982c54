/*
 * Orders HDD move records for the title-descending view as an IComparer<MoveRecord>. Unlike the
 * ascending title comparer, null records and records without RecordItem.Record sort after the
 * others. Ties between titles go to CompareCommon.HDDStartDateTimeDescendingSortCompare.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// HDD 録画済 タイトル降順比較
    /// </summary>
    public class ObrinixHDDTitleDescendingSortCompare : IComparer<MoveRecord>
    {
        /// <summary>
        /// ２つのオブジェクトを比較し、一方が他方より小さいか等しいか大きいかを示す値を返します。
        /// </summary>
        /// <param name="obrinixRecordx">１つ目のオブジェクト</param>
        /// <param name="obrinixRecordy">２つ目のオブジェクト</param>
        /// <returns>0：等しい、－１：ｘがｙより小さい、1：ｘがｙより大きい</returns>
        public int Compare(MoveRecord obrinixRecordx, MoveRecord obrinixRecordy)
        {
            // A null x goes after a non-null y, and two nulls are equal.
            if ( obrinixRecordx == null ) {
                if ( obrinixRecordy == null ) {
                    return 0;
                } else {
                    return 1;
                }
            }
            if ( obrinixRecordy == null ) {
                return -1;
            }

            // A missing Record on x puts x last unless y's title is empty; then the descending
            // start-time comparison decides. Two missing Records tie.
            if ( obrinixRecordx.RecordItem.Record == null ) {
                if ( obrinixRecordy.RecordItem.Record == null ) {
                    return 0;
                } else {
                    if ( string.Empty == obrinixRecordy.RecordItem.Record.title ) {
                        return CompareCommon.HDDStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                    } else {
                        return 1;
                    }
                }
            }
            // If only y lacks a Record, x comes first, again unless x's title is empty.
            if ( obrinixRecordy.RecordItem.Record == null ) {
                if ( string.Empty == obrinixRecordx.RecordItem.Record.title ) {
                    return CompareCommon.HDDStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                } else {
                    return -1;
                }
            }

            // The title order is not negated: the export list's Sort picks the largest first for
            // Descending, which reverses it. Equal titles fall back to start time, likewise.
            int compareValue = CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title, obrinixRecordy.RecordItem.Record.title);
            // A nonzero SpecialCompare result is returned as is, and a tie goes to the start-time
            // comparison.
            if ( compareValue != 0 ) {
                return compareValue;
            }
            return CompareCommon.HDDStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }
}
