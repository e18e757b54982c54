/*
 * Keeps up to 1000 scene-search thumbnails in a recency-ordered list, shared through one lazily
 * created instance. Entries are keyed by a data index together with the thumbnail's record id.
 * InQueue appends new keys and, once the count passes 1000, evicts the head and reports its index
 * so the caller can drop that data. GetThumbnail moves a hit to the tail, so the head is always
 * the entry least recently added or read. OutQueue removes a matching entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// シーンサーチ結果画像FIFO
    /// </summary>
    public class SceneSearchThumbnailQueue
    {
        /// <summary>
        /// FIFOのサイズ。
        /// </summary>
        private const int QUEUE_MAX_SIZE = 1000;
        #region シングルトン実装

        /// <summary>
        /// シーンサーチ結果画像FIFO（シングルトンInstance）
        /// </summary>
        private static SceneSearchThumbnailQueue _instance;

        /// <summary>
        /// SceneSearchThumbnailQueueのインスタンス取得
        /// </summary>
        /// <returns>SceneSearchThumbnailQueueのインスタンス</returns>
        public static SceneSearchThumbnailQueue GetInstance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (_instance == null)
            {
                _instance = new SceneSearchThumbnailQueue();
            }
            return _instance;
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        private SceneSearchThumbnailQueue()
        {
        }

        #endregion

        /// <summary>
        /// FIFO
        /// </summary>
        private List<ThumbnailQueueItem> _queue = new List<ThumbnailQueueItem>();

        /// <summary>
        /// FIFOに存在しているかどうか判定
        /// </summary>
        /// <param name="index">データのindex</param>
        /// <param name="recordid">レコードID</param>
        /// <returns>存在している場合、true。</returns>
        private bool ContainsKey(int index, string recordid)
        {
            // A linear scan over at most 1000 items that matches both the index and Record.id.
            bool found = false;
            foreach (ThumbnailQueueItem item in this._queue)
            {
                if (item.Index == index && item.Data.Record.id == recordid)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// FIFOに追加
        /// </summary>
        /// <param name="index">データのindex</param>
        /// <param name="sceneitem">追加するデータ</param>
        /// <param name="removeIndex">制限を超えた場合、削除するデータのindexを入れます。</param>
        public void InQueue(int index, Thumbnail sceneitem, out int removeIndex)
        {
            // -1 tells the caller that nothing was evicted.
            removeIndex = -1;

            //既に存在してるかどうか
            if (!this.ContainsKey(index, sceneitem.Record.id))
            {
                // A duplicate key is not added again and is not moved to the tail either.
                this._queue.Add(new ThumbnailQueueItem(index, sceneitem));
            }

            //サイズを超えた場合、データ削除
            if (QUEUE_MAX_SIZE < this._queue.Count)
            {
                // At most one item is added per call, so removing one item keeps the count at or
                // below 1000. For example, with 1000 entries a new key makes 1001, the head is
                // removed and its Index is returned through removeIndex.
                ThumbnailQueueItem item = this._queue[0];
                removeIndex = item.Index;
                this._queue.RemoveAt(0);
            }
        }

        /// <summary>
        /// FIFOからデータ削除。
        /// </summary>
        /// <param name="index">データのindex</param>
        /// <param name="sceneitem">削除するデータ</param>
        public void OutQueue(int index, Thumbnail sceneitem)
        {
            // A null thumbnail or an unknown key makes the call do nothing.
            if (sceneitem != null && this.ContainsKey(index, sceneitem.Record.id))
            {
                var item = new ThumbnailQueueItem(index, sceneitem);
                // Remove uses the struct's default equality, which compares _index and _data.
                // Unless Thumbnail overrides Equals, that comparison is by reference, so a
                // different Thumbnail object with the same record id is not found here.
                this._queue.Remove(item);

                if (this.ContainsKey(index, sceneitem.Record.id))
                {
                    // When the first Remove found nothing, this fallback looks up the entry by
                    // index and record id and removes the first match.
                    var removeInt = this._queue.FindIndex(t => t.Index.Equals(index)
                                        && t.Data.Record.id == sceneitem.Record.id);
                    if(removeInt >= 0 && removeInt < this._queue.Count)
                    {
                        this._queue.RemoveAt(removeInt);
                    }
                }
            }
        }

        /// <summary>
        /// データ取得
        /// </summary>
        /// <param name="index">データのindex</param>
        /// <param name="recordID">レコードID</param>
        /// <returns>データはFIFOに存在している場合、サムネ情報、存在していない場合、null。</returns>
        public Thumbnail GetThumbnail(int index, string recordID)
        {
            // Returns null when no entry matches, and skips entries whose Data or Record is null.
            Thumbnail data = null;

            foreach (ThumbnailQueueItem item in this._queue)
            {
                //同じ
                if (item.Index == index && item.Data != null
                    && item.Data.Record != null && recordID == item.Data.Record.id)
                {
                    data = item.Data;
                    // Removing the item and adding it back moves it to the tail. The break right
                    // after is needed, because continuing the foreach over the changed list would
                    // throw.
                    this._queue.Remove(item);
                    this._queue.Add(new ThumbnailQueueItem(index, data));
                    break;
                }
            }
            return data;
        }

        /// <summary>
        /// queue内容消す。
        /// </summary>
        [Obsolete]
        public void ClearQueue()
        {
            // Marked Obsolete, so every call site gets a compiler warning.
            this._queue.Clear();
        }
    }

    /// <summary>
    /// シーンサーチ結果画像FIFOデータIndex
    /// </summary>
    public struct ThumbnailQueueItem
    {
        /// <summary>
        /// index。
        /// </summary>
        private int _index;

        /// <summary>
        /// 画像データ。
        /// </summary>
        private Thumbnail _data;

        #region リードオンリー

        /// <summary>
        /// index取得。
        /// </summary>
        public int Index
        {
            get { return this._index; }
        }
        /// <summary>
        /// data取得。
        /// </summary>
        public Thumbnail Data
        {
            get { return this._data; }
        }

        /// <summary>
        /// 構造の定義。
        /// </summary>
        /// <param name="index">index。</param>
        /// <param name="data">data。</param>
        public ThumbnailQueueItem(int index, Thumbnail data)
        {
            // The fields are set only here and the properties are read-only, so an item never
            // changes after it is built.
            this._index = index;
            this._data = data;
        }

        #endregion
    }
}
