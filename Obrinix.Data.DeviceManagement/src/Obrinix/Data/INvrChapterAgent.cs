using System;
using Obrinix.Common;

namespace Obrinix.Data
{
    /// <summary>
    /// Chapterエージェントインターフェース
    /// </summary>
    public interface INvrChapterAgent
    {
        /// <summary>
        /// Chapter取得完了した時に呼ばれるハンドラ
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;

        /// <summary>
        /// レコードを指定してChapter取得を非同期で行う
        /// 取得結果はGetChapterCompletedハンドラで通知される
        /// </summary>
        /// <param name="record">Chapter取得対象のレコード</param>
        void GetChapterAsync(Record record);
    }
}
