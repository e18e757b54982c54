using System.Collections.Generic;
using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Decode builds the scene table that PtsToPkn takes. PtsToPkn interpolates, so its result need
    /// not equal any stored pkn.
    /// </summary>
    public interface ISeMapDecoder
    {
        /// <summary>
        /// シーンテーブルをデコードする。
        /// </summary>
        /// <param name="s">デコードしたいストリーム</param>
        /// <returns>シーンテーブルオブジェクト</returns>
        IList<SeMapEntry> Decode(MemoryStream s);

        /// <summary>
        /// 指定されたpts値をシーンテーブルから導くためのキー値（PKN）に変換する。
        /// 指定されたpts値を補間して変換する。
        /// </summary>
        /// <param name="entries">シーンテーブル</param>
        /// <param name="pts">pts値</param>
        /// <returns>pts値に対応するシーンテーブルのpkn値</returns>
        uint PtsToPkn(IList<SeMapEntry> entries, uint pts);
    }
}
