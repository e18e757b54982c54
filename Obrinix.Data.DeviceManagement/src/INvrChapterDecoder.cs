using System.IO;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Nvr Chapterデコーダーインターフェース
    /// </summary>
    public interface INvrChapterDecoder
    {
        /// <summary>
        /// エピソードメタデータ(episode**.mdt)をデコードして、
        /// Chapterに変換しオブジェクト化する。
        /// </summary>
        /// <param name="ms">デコードするエピソードメタデータの
        /// バイナリストリーム</param>
        /// <param name="record">デコード対象のエピソードメタデータに
        /// 対応するレコードオブジェクト</param>
        /// <returns>Chapterオブジェクト</returns>
        Chapter Decode(MemoryStream ms, Record record);
    }
}
