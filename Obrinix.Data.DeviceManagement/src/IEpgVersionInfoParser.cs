using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// EPGバージョン情報の解析インターフェイス。
    /// </summary>
    public interface IEpgVersionInfoParser
    {
        /// <summary>
        /// EPGバージョン情報を解析する。
        /// </summary>
        /// <param name="s">解析するストリーム。</param>
        /// <returns>EPGバージョン情報。</returns>
        EpgVersionInfoData Parse(Stream s);
    }
}
