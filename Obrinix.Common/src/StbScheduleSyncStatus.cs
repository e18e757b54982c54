namespace Obrinix.Common
{
    /// <summary>
    /// STB録画予約の反映ステータスを表す列挙子
    /// </summary>
    /// <remarks>
    /// server側の規定を上記順番に反映することを前提とする。
    /// </remarks>
    public enum StbScheduleSyncStatus
    {
        /// <summary>未</summary>
        Null,

        /// <summary>リストアップ済</summary>
        Waiting,

        /// <summary>反映中</summary>
        Refrecting,

        /// <summary>反映済</summary>
        Reflected,

        /// <summary>反映失敗</summary>
        Failed,
    }
}
