using System.Collections.Generic;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// EPG取得リクエストを作成するインターフェイス。
    /// </summary>
    public interface IEpgGetRequestCreater
    {
        /// <summary>
        /// 前回と今回のEPGバージョン情報からEPG取得リクエストを作成する。
        /// </summary>
        /// <param name="prev">前回のEPGバージョン情報。</param>
        /// <param name="now">今回のEPGバージョン情報。</param>
        /// <returns>EPG取得リクエストのリスト。</returns>
        List<EpgGetRequest> Create(EpgVersionInfoData prev, EpgVersionInfoData now);
    }
}
