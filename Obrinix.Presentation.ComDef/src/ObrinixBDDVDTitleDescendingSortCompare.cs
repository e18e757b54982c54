/*
 * Orders BDDVDMoveRecord items by title through CSpecialFontTitleSort.SpecialCompare with missing
 * items last. On equal titles, and when one side has no Record while the other has an empty title,
 * it falls back to CompareCommon.BDDVDStartDateTimeDescendingSortCompare, which goes straight to
 * TimeCompare, so the chain ends after one step.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ObrinixDDVDタイトル名降順ソートのためのにデフォルトコンペアクラス
    /// </summary>
    public class ObrinixBDDVDTitleDescendingSortCompare : IComparer<BDDVDMoveRecord>
    {
        /// <summary>
        /// 2つの番組をタイトル名で比較します。
        /// </summary>
        /// <param name="obrinixRecordx">は同一型の第1のオブジェクト</param>
        /// <param name="obrinixRecordy">は同一型の第2のオブジェクト</param>
        /// <returns>説明A &lt; B 場合-1 A == B場合 0 A &gt; B場合 1</returns>
        public int Compare(BDDVDMoveRecord obrinixRecordx, BDDVDMoveRecord obrinixRecordy)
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
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.RecordItem.Record.title)
                    {
                        // x has no Record and y's title is empty, so the start-time comparer
                        // decides: it returns 0 when y's start is also empty and -1 otherwise,
                        // placing x before y, unlike the 1 below when y has a title.
                        return CompareCommon.BDDVDStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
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
                    if (string.Empty == obrinixRecordx.RecordItem.Record.title)
                    {
                        return CompareCommon.BDDVDStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    else
                    {
                        return (-1);
                    }

                }
            }
            // Titles differing only by the stripped special characters compare 0 and fall through
            // to the start-time comparison.
            int result = CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title,obrinixRecordy.RecordItem.Record.title);

            if (0 != result)
            {
                return result;
            }
            else
            {
                return CompareCommon.BDDVDStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }
    }
}
