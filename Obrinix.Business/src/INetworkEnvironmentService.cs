#region

using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// インターネットへの接続 を扱うサービスのインタフェース
    /// </summary>
    public interface INetworkEnvironmentService
    {
        /// <summary>
        /// アドレス
        /// </summary>
        string Address { get; }

        /// <summary>
        /// ポート
        /// </summary>
        string Port { get; }

        /// <summary>
        /// ユーザ名
        /// </summary>
        string Name { get; }

        /// <summary>
        /// パスワード
        /// </summary>
        string Password { get; }

        /// <summary>
        /// プロキシ
        /// </summary>
        Proxy Proxy { get; }

        /// <summary>
        /// プロキシ設定を適用する
        /// </summary>
        void SetProxy();
    }
}
