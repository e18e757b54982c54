/*
 * Supplies the list-display comparer: each call returns a new
 * ObrinixVideoForThumbNailStartDateTimeSortCompare, which orders records by start time in reverse
 * TimeCompare order.
 */
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 一覧表示用比較クラスファクトリー
    /// </summary>
    public class VideoForThumbNailSortCustomCompareFactory
    {
        /// <summary>
        /// 一覧表示用比較クラスを生成します
        /// </summary>
        /// <returns>生成したクラスを返します</returns>
        public static IComparer<ObrinixRecord> GetCompare()
        {
            return new ObrinixVideoForThumbNailStartDateTimeSortCompare();
        }
    }
}
