/*
 * Wraps one CdsObject as a playable title and answers playback questions from the entries of its
 * Res list. CanMove scans the whole list, while IsCreatedRes and IsDtcpRequired look at the first
 * entry only. Duration is not taken from the item and stays at its default until SetDuration
 * stores a value.
 */
using Pixela.DMx.Contents;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// 再生対象タイトル情報
    /// </summary>
    internal sealed class PxTitle : Obrinix.Common.IPlayItem
    {
        /// <summary>
        /// 動画コンテンツ
        /// </summary>
        private CdsObject item = null;

        /// <summary>
        /// コンテンツの長さ
        /// </summary>
        public System.TimeSpan Duration
        {
            // Starts as TimeSpan.Zero and changes only through SetDuration; it is independent of
            // the Duration values on the item's resources.
            get;
            private set;
        }

        /// <summary>
        /// 移動制限
        /// </summary>
        public bool CanMove
        {
            get
            {
                // Stays false for a null item, a null or empty Res list, or when no entry
                // qualifies.
                bool result = false;
                if (null != this.item)
                {
                    if ((null != this.item.Res) && (0 < this.item.Res.Count))
                    {
                        for (int i = 0; i < this.item.Res.Count; i++)
                        {
                            // The first qualifying entry decides; e.g. Res[0] created, Res[1]
                            // movable with EndIncleasing true and no Duration is skipped, Res[2]
                            // movable with EndIncleasing false gives true.
                            if (!this.item.Res[i].IsCreatedRes &&
                                this.item.Res[i].IsDtcpMovable)
                            {
                                // An entry with EndIncleasing set counts only once its Duration
                                // has a value.
                                if (this.item.Res[i].EndIncleasing)
                                {
                                    if (!this.item.Res[i].Duration.HasValue)
                                    {
                                        continue;
                                    }
                                }
                                result = true;
                                break;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public object PlayItem
        {
            // Returns the wrapped CdsObject itself, which is null if the constructor was given
            // null.
            get { return this.item as object; }
        }

        /// <summary>
        /// 再生時間設定
        /// </summary>
        /// <param name="duration">再生時間</param>
        public void SetDuration(System.TimeSpan duration)
        {
            this.Duration = duration;
        }

        /// <summary>
        /// Live/Timeshift?
        /// </summary>
        public bool IsCreatedRes
        {
            get
            {
                if (null != this.item)
                {
                    if ((null != this.item.Res) && (0 < this.item.Res.Count))
                    {
                        // Only the first resource is checked; later entries never change the
                        // answer.
                        return this.item.Res[0].IsCreatedRes;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// DTCP 保護の要否
        /// </summary>
        public bool IsDtcpRequired
        {
            get
            {
                if (null != this.item)
                {
                    if ((null != this.item.Res) && (0 < this.item.Res.Count))
                    {
                        return this.item.Res[0].IsDtcpRequired;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// タイトル情報の生成
        /// </summary>
        /// <param name="obj">動画コンテンツ</param>
        public PxTitle(CdsObject obj)
        {
            this.item = obj;
        }
    }
}
