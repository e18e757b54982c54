using System.IO;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// サムネイルマップデコーダー。
    /// </summary>
    public interface IThumbnailMapDecoder
    {
        /// <summary>
        /// サムネイルマップをデコードする。
        /// </summary>
        /// <param name="s">デコード対象のストリーム。</param>
        /// <param name="record">対応するレコード。</param>
        /// <returns>サムネイルマップ。</returns>
        ThumbnailMap Decode(MemoryStream s, Record record);
    }
}
