/*
 * Adapts a list of Res objects to IPlayItem and hands them out as PlayItem inside a read-only
 * ResHolder. CanMove, IsCreatedRes and IsDtcpRequired return fixed answers: no seek or resume, Res
 * already created, and no DTCP metadata. Duration stays at its default of zero until SetDuration
 * stores a value. SetDuration also copies the value into every held Res.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pixela.DMx;
using Pixela.DMx.Contents;
using Obrinix.Common;

namespace Obrinix.Data.Agent
{
    /// <summary>WEBタイトルの表現モデル</summary>
    internal class PxWebTitle : IPlayItem
    {
        /// <summary>ResHolderをラッピング</summary>
        private ResHolder item;

        /// <summary>コンストラクタ.必ず ResHolder から生成します。</summary>
        /// <param name="res">シークもしくはレジューム対応で生成した Res</param>
        public PxWebTitle(IList<Res> res)
        {
            this.item = new ResHolder(res);
        }

        /// <summary>WEBタイトルの再生時間を取得する</summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>シーク・レジューム動作を可能か</summary>
        /// <returns>WEBタイトルの場合</returns>
        public bool CanMove
        {
            // Fixed at false for every instance, whatever Res it holds.
            get
            {
                // WEBタイトルの場合は、false とする
                return false;
            }
        }

        /// <summary>再生オブジェクト</summary>
        public object PlayItem
        {
            // Returns the ResHolder itself, not the Res list, so consumers unwrap it through
            // ResHolder.Res.
            get { return this.item; }
        }

        /// <summary>応答性向上用にWEBタイトルの再生時間を更新する</summary>
        public void SetDuration(TimeSpan duration)
        {
            // WEBタイトルの再生時間を保存する
            this.Duration = duration;
            // WEBタイトルの再生時間を更新する
            this.item.Res.ExecuteForEach(t => { t.Duration = duration; });
        }

        /// <summary>Res作成済かどうか</summary>
        public bool IsCreatedRes
        {
            get
            {
                // True from construction, since the Res list is supplied to the constructor.
                return true;
            }
        }

        /// <summary>CPCIIP メタデータを必要とするかどうか</summary>
        public bool IsDtcpRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Holder whose list has no setter outside the class, so consumers can read the Res entries
        /// but cannot add or remove them.
        /// </summary>
        public class ResHolder
        {
            public ResHolder(IList<Res> res)
            {
                // ReadOnlyCollection wraps the given list without copying it, so later changes by
                // whoever still holds that list show through here.
                this.Res = new ReadOnlyCollection<Res>(res);
            }

            /// <summary>静的に生成した Res</summary>
            public ReadOnlyCollection<Res> Res { get; private set; }
        }
    }
}
