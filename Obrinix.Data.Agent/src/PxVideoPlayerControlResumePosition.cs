/*
 * Keeps two static tables that every instance shares: resume positions per record id waiting to be
 * collected, and a table of at most five record ids with a permission error. UpdateResumePosition
 * stores a position only when IsCurrentPositionEnabled accepts it. That check also removes the id
 * from the error table and reports this as a permission change. Reading ResumePositionTbl returns
 * a copy and empties the table, so each stored position is handed out once. Each table is locked
 * on its own dictionary.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>要求再生位置内部管理テーブルクラス</summary>
    internal class PxVideoPlayerControlResumePosition
    {
        /// <summary>要求再生位置 テーブル</summary>
        private static Dictionary<string, long> resumePositionTbl = new Dictionary<string, long>();

        /// <summary>パーミッションエラーテーブル</summary>
        private static Dictionary<string, SetNgContentItem> setNgContentTbl = new Dictionary<string, SetNgContentItem>();

        /// <summary>パーミッションエラーテーブルインデックスカウンタ</summary>
        private static uint indexCounter = 0;

        /// <summary>パーミッションエラーテーブルアイテム</summary>
        private class SetNgContentItem
        {
            /// <summary>コンストラクタ</summary>
            /// <param name="index">インデックス</param>
            /// <param name="position">位置</param>
            public SetNgContentItem(uint index, long position)
            {
                Index = index;
                Position = position;
            }

            /// <summary>インデックス</summary>
            public uint Index { get; set; }

            /// <summary>位置</summary>
            public long Position { get; set; }
        }

        /// <summary>再生中の位置をハッシュ表に保持</summary>
        internal Dictionary<string, long> ResumePositionTbl
        {
            get
            {
                // ロック
                Dictionary<string, long> resultTbl;
                // The copy and the clear happen under the same lock that UpdateResumePosition
                // writes under, so no position can be added between them and lost. A second read
                // returns only positions stored since the first.
                lock (resumePositionTbl)
                {
                    // スナップショットを作成
                    resultTbl = new Dictionary<string, long>(resumePositionTbl);
                    // テーブルをクリア
                    resumePositionTbl.Clear();
                }
                // スナップショットを返す
                return resultTbl;
            }
        }

        /// <summary>パーミッションエラー情報追加</summary>
        /// <param name="item">コンテンツ情報</param>
        /// <param name="position">位置</param>
        internal void AddSetNgContentTbl(PlayableInformation item, long position)
        {
            using (MethodInOutEx methodInOut = new MethodInOutEx(""))
            {
                // Items that are not a Record, or have a null or empty id, are ignored.
                if (item is Record)
                {
                    Record record = item as Record;
                    if (item is Record && !string.IsNullOrEmpty(record.id))
                    {
                        // ロック
                        lock (setNgContentTbl)
                        {
                            // The counter is only changed under this lock and gives each insertion
                            // a rising index. Adding an id that is already present overwrites its
                            // entry with the new index, which makes it the newest.
                            ++indexCounter;
                            // パーミッションエラー情報テーブルに追加
                            setNgContentTbl[record.id] = new SetNgContentItem(indexCounter, position);
                            // パーミッションエラー情報テーブルにエントリが５件を超えている
                            while (setNgContentTbl.Count > 5)
                            {
                                // 最古エントリ検出用変数
                                uint maxIndex = uint.MaxValue;
                                // Finds the entry with the smallest index, which is the oldest.
                                // For example, ids A to F added with indexes 1 to 6 leave six
                                // entries. The scan picks A (index 1), and removing it brings the
                                // count back to five.
                                string maxKey = null;
                                // パーミッションエラー情報テーブルを全検索
                                foreach (KeyValuePair<string, SetNgContentItem> kvp in setNgContentTbl)
                                {
                                    // より古いエントリを保持
                                    if (kvp.Value.Index < maxIndex)
                                    {
                                        maxIndex = kvp.Value.Index;
                                        maxKey = kvp.Key;
                                    }
                                }
                                // パーミッションエラー情報テーブルから削除
                                setNgContentTbl.Remove(maxKey);
                            }
                        }
                    }
                }
                // Called whether or not an entry was added.
                methodInOut.Result("");
            }
        }

        /// <summary>再生位置を位置情報ハッシュテーブルに更新する</summary>
        /// <param name="item">再生対象ムービー情報</param>
        /// <param name="position">設定する再生位置</param>
        /// <param name="isEndOfStream">ファイル終端にアクセつ場合はtrue</param>
        /// <returns>上位のキャッシュを破棄しなければならないならtrue</returns>
        internal bool UpdateResumePosition(PlayableInformation item, long position, bool isEndOfStream = false)
        {
            // Stays false unless IsCurrentPositionEnabled removes an error entry.
            bool permissionChanged = false;

            if (item is Record)
            {
                // A rejected position leaves both the record and the table unchanged. An error
                // entry is removed only when the position is accepted.
                if (this.IsCurrentPositionEnabled(item, position, out permissionChanged, isEndOfStream))
                {
                    Record record = item as Record;
                    if (record != null)
                    {
                        // The accepted position is written both to the record's
                        // localResumePosition and to the shared table. A later position for the
                        // same id overwrites the earlier one until the table is read.
                        if (!string.IsNullOrEmpty(record.id))
                        {
                            // ムービー情報の再生位置を更新
                            record.localResumePosition = position;

                            // ムービーIDと現在位置でハッシュテーブルを更新
                            lock (resumePositionTbl)
                            {
                                resumePositionTbl[record.id] = position;
                            }
                        }
                    }
                }
            }

            // True means the id had a permission error entry that was just removed.
            return permissionChanged;
        }

        /// <summary>再生位置(ファイル終端でシークを指定している場合はnull)がパーミッションエラー情報テーブルに登録されているかチェックする.登録されている場合は削除して最新のステータスにする。</summary>
        /// <param name="item">再生対象ムービー情報</param>
        /// <param name="position">設定する再生位置</param>
        /// <param name="permissionChanged">パーミッションが変化したかどうか(出力専用)</param>
        /// <param name="isEndOfStream">ファイル終端にアクセつ場合はtrue</param>
        /// <returns>ファイル頭出し以外の場合true</returns>
        private bool IsCurrentPositionEnabled(PlayableInformation item, long position, out bool permissionChanged, bool isEndOfStream = false)
        {
            permissionChanged = false;
            bool result = false;

            if (item is Record)
            {
                Record record = item as Record;
                if (item is Record && !string.IsNullOrEmpty(record.id))
                {
                    string id = record.id;
                    // Position 0 or 1 is rejected unless isEndOfStream is true; 2 or more is
                    // accepted. For example, position 1 gives false and position 2 gives true. At
                    // end of stream any position is accepted, even 0.
                    result = isEndOfStream || (1 < position);
                    // result already includes isEndOfStream, so this is entered exactly when the
                    // position is accepted.
                    if (result || isEndOfStream)
                    {
                        // パーミッションエラー情報テーブルを検索して、登録されていたら削除する。
                        // ロック
                        lock (setNgContentTbl)
                        {
                            // Removing the entry clears the id's error state, and
                            // permissionChanged tells UpdateResumePosition's caller about it.
                            if (setNgContentTbl.ContainsKey(id))
                            {
                                setNgContentTbl.Remove(id);
                                permissionChanged = true;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
