/*
 * Orders MoveRecord items by start time and duration through TimeCompare, with missing items last.
 * CompareCommon.HDDTitleDescendingSortCompare decides on equal start time and duration, and when
 * one side lacks a Record while the other has an empty start time. That title comparer calls only
 * SpecialCompare, so no recursion back into this class occurs.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ObrinixHDD放送日時降順ソートのためのにデフォルトコンペアクラス
    /// </summary>
    public class ObrinixHDDStartDateTimeDescendingSortCompare : IComparer<MoveRecord>
    {
        /// <summary>
        /// 2つの番組を放送日時で比較します。
        /// </summary>
        /// <param name="obrinixRecordx">は同一型の第1のオブジェクト</param>
        /// <param name="obrinixRecordy">は同一型の第2のオブジェクト</param>
        /// <returns>説明A &lt; B 場合-1 A == B場合 0 A &gt; B場合 1</returns>
        public int Compare(MoveRecord obrinixRecordx, MoveRecord obrinixRecordy)
        {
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
            // RecordItem must be set on every non-null MoveRecord; only its Record is tested for
            // null.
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
                        // With x lacking a Record and y's start empty, the title comparer gives 0
                        // for an empty y title and 1 otherwise, so x then sorts after y.
                        return CompareCommon.HDDTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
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
                        return CompareCommon.HDDTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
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
            // Zero means equal start strings and equal durations; only then do titles decide.
            if (0 != result)
            {
                return result;
            }
            else
            {
                return CompareCommon.HDDTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }
    }
}
