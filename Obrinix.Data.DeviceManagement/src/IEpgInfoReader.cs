using System;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// 番組情報のクエリ結果を読み出すインターフェイス。
    /// </summary>
    public interface IEpgInfoReader : IDisposable
    {
        /// <summary>
        /// リーダーを破棄する。
        /// </summary>
        void Destroy();

        /// <summary>
        /// 次の行を読み出す。
        /// </summary>
        /// <returns>行がある場合はtrue。</returns>
        bool Read();

        /// <summary>
        /// 指定したプロパティの値を取得する。
        /// </summary>
        /// <typeparam name="T">値の型。</typeparam>
        /// <param name="property">取得するプロパティ。</param>
        /// <returns>プロパティの値。</returns>
        T GetPropertyValue<T>(DBProperty property);
    }
}
