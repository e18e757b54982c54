using System;
using System.Collections.Generic;

namespace Obrinix.Common
{
    /// <summary>
    /// EPG画面を制御するインターフェース
    /// </summary>
    public interface IEpgController
    {
        /// <summary>
        /// 番組の選択イベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<IList<EpgEvent>>> Selected;
    }
}
