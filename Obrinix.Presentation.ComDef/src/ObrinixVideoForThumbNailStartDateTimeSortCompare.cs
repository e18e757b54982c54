/*
 * Orders ObrinixRecord items for list display by start time in reverse TimeCompare order, with
 * missing records last. A missing Record ties with a record whose start is empty and otherwise
 * sorts after it.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 一覧表示のための並び順を決めるクラス
    /// </summary>
    public class ObrinixVideoForThumbNailStartDateTimeSortCompare : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// 2つのオブジェクトを放送日時の降順で比較します。
        /// </summary>
        /// <param name="x">比較する1つ目のオブジェクト</param>
        /// <param name="y">比較する2つ目のオブジェクト</param>
        /// <returns>x &gt; yの場合に負数
        /// x == yの場合に0
        /// x &lt; yの場合に正数</returns>
        public int Compare(ObrinixRecord x, ObrinixRecord y)
        {
            ObrinixRecord obrinixRecordx = x;
            ObrinixRecord obrinixRecordy = y;
            // Nulls go last: a null x returns 1 and a null y returns -1, the mirror of the
            // ascending helpers in CompareCommon.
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
                    return -1;
                }
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.Record.startDateTime)
                    {
                        //両方とも放送日時なしということなので引き分けにするように処理を行っている
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.Record)
                {
                    if (string.Empty == obrinixRecordx.Record.startDateTime)
                    {
                        //両方とも放送日時なしということなので引き分けにするように処理を行っている
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }

                }
            }
            int result = TimeCompare.Compare(
                obrinixRecordx.Record.startDateTime, obrinixRecordx.Record.duration,
                obrinixRecordy.Record.startDateTime, obrinixRecordy.Record.duration);
            // Negating reverses both keys: equal start strings with durations 30 and 60 give -1
            // from TimeCompare and 1 here, so the entry with duration 60 comes first.
            return  (-1) * result;
        }

    }
}
