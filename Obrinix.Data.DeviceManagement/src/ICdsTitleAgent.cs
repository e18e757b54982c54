using System.Collections.Generic;
using Obrinix.Common;
namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// CDSからタイトル情報を取得するエージェント。
    /// </summary>
    /// <typeparam name="T">タイトルの種類。</typeparam>
    public interface ICdsTitleAgent<T> : IAgent<IList<T>>
    {
        /// <summary>
        /// 指定した番組IDを持つ録画リストを取得する。
        /// </summary>
        /// <param name="noCdsRecords">対象となる録画番組IDのリスト。</param>
        void GetAsyncEx(List<string> noCdsRecords);

        /// <summary>
        /// CDSから地上波チャンネル情報を取得する。
        /// </summary>
        /// <returns>地上波チャンネルリスト。</returns>
        IList<Channel> GetCdsChannel();
    }
}
