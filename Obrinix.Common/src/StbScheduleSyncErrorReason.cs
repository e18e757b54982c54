namespace Obrinix.Common
{
    /// <summary>
    /// STB録画予約登録で生じたエラー事由を表す列挙子
    /// </summary>
    /// <remarks>
    /// server側の規定を上記順番に反映することを前提とする。
    /// </remarks>
    public enum StbScheduleSyncErrorReason
    {
        /// <summary>ネットワークエラー</summary>
        NetworkError = 1,

        /// <summary>パラメータエラー</summary>
        ParameterError,

        /// <summary>登録可能本数超過</summary>
        MaximumReservationsExceeded,

        /// <summary>録画予約重複</summary>
        ConflictError,

        /// <summary>時間情報不正</summary>
        TimeError,

        /// <summary>放送波種別不正</summary>
        ChannelError,

        /// <summary>不明なエラー</summary>
        UnknownError = 9,
    }
}
