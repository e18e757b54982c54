/*
 * Orders BDDVDMoveRecord items with missing items last, then by start time and duration through
 * TimeCompare. CompareCommon.BDDVDTitleDescendingSortCompare settles ties and the cases where one
 * side lacks a Record and the other has an empty start time. That title comparer returns without
 * calling back here, so each comparison ends after at most one handoff. The class holds no state.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ObrinixBDDVD放送日時降順ソートのためのにデフォルトコンペアクラス
    /// </summary>
    public class ObrinixBDDVDStartDateTimeDescendingSortCompare : IComparer<BDDVDMoveRecord>
    {
        /// <summary>
        /// 2つの番組を放送日時で比較します。
        /// </summary>
        /// <param name="obrinixRecordx">は同一型の第1のオブジェクト</param>
        /// <param name="obrinixRecordy">は同一型の第2のオブジェクト</param>
        /// <returns>説明A &lt; B 場合-1 A == B場合 0 A &gt; B場合 1</returns>
        public int Compare(BDDVDMoveRecord obrinixRecordx, BDDVDMoveRecord obrinixRecordy)
        {
            // Nulls go last: a null x returns 1 and a null y returns -1.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return (-1);
                }
            }
            // RecordItem is read without a check, so it must be set on every non-null item.
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.RecordItem.Record.startDateTime)
                    {
                        // Here x has no Record and y's start is empty, so the title comparer
                        // decides: it returns 0 if y's title is empty and 1 otherwise, placing x
                        // after y.
                        return CompareCommon.BDDVDTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.startDateTime)
                    {
                        return CompareCommon.BDDVDTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            int result = TimeCompare.Compare(
                    obrinixRecordx.RecordItem.Record.startDateTime, obrinixRecordx.RecordItem.Record.duration,
                    obrinixRecordy.RecordItem.Record.startDateTime, obrinixRecordy.RecordItem.Record.duration);
            // A zero result means equal start strings and equal durations; only then do titles
            // decide.
            if (0 != result)
            {
                return result;
            }
            else
            {
                return CompareCommon.BDDVDTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }

    }
}
