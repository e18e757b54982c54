using System.Collections.Generic;
using System.IO;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// 番組情報データベース管理インターフェイス。
    /// </summary>
    public interface IEpgDbManager
    {
        /// <summary>
        /// データベースを更新する。
        /// </summary>
        /// <param name="strSql">更新SQL。</param>
        void Modify(string strSql);

        /// <summary>
        /// データベースを復元する。
        /// </summary>
        void Recover();

        /// <summary>
        /// ストリームからデータベースを更新する。
        /// </summary>
        /// <param name="inStream">バイナリストリーム。</param>
        void SetEPGData(MemoryStream inStream);

        /// <summary>
        /// ストリームからデータベースを更新する。
        /// </summary>
        /// <param name="type">M36 Type</param>
        /// <param name="inStream">バイナリストリーム。</param>
        /// <param name="isForBDR">BDREEデータの格納先</param>
        void SetEPGData(byte type, MemoryStream inStream, bool isForBDR = false);

        /// <summary>
        /// データベースに対しクエリを実行し実行結果を取得する。
        /// </summary>
        /// <param name="strSql">クエリ条件。</param>
        /// <returns>クエリ実行結果。</returns>
        IEpgInfoReader ExecuteQuery(string strSql);

        /// <summary>
        /// STB用のダミーデータを設定する。
        /// </summary>
        /// <param name="stbData">STB用のチャンネル情報。</param>
        void SetSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> stbData);

        /// <summary>
        /// STBデータベース更新
        /// </summary>
        /// <param name="stbEPG"></param>
        void SetSTBEPGData(STBEPG stbEPG);
    }
}
