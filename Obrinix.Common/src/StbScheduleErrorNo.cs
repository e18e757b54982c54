/*
 * Numbers the results of set-top box schedule requests. Zero is success, and -1 to -4 are general
 * faults outside any one operation. Each operation owns a block of thousands in which the hundreds
 * digit names the kind of fault, so value / 1000 picks login (1), add (2), list (3), delete (4) or
 * link (5). For example, 2200 reads as an add refused for its token. The x000 code of each block
 * is the system error, and the values from 6001 up stand outside the five operation blocks.
 */
namespace Obrinix.Common
{
    /// <summary>STBスケジュールエラー番号</summary>
    public enum StbScheduleErrorNo
    {
        /// <summary>正常終了を表します。</summary>
        Success = 0,

        /// <summary>不明なエラーを表します。</summary>
        UnknownError = -1,

        /// <summary>接続エラーを表します。</summary>
        ConnectError = -2,

        /// <summary>サーバーから異常なレスポンスが返却されたを表します。</summary>
        ServerError = -3,

        /// <summary>トークンが取得できなかったことを表します。</summary>
        NoTokenError = -4,

        /// <summary>ログイン要求・API呼び出し時の補足エラーを表します。</summary>
        Login_SystemError = 1000,

        /// <summary>ログイン要求・リクエストパラメータのエラーを表します。</summary>
        Login_RequestParameterError = 1100,

        /// <summary>ログイン要求・STB接続コードが見つからないエラーを表します。</summary>
        Login_EntryCodeError = 1200,

        /// <summary>ログイン要求・リクエストパラメータのSTB名とDBのSTB名の不整合エラーを表します。</summary>
        Login_TerminalInconsistencyError = 1300,

        /// <summary>予約追加・API呼び出し時の補足エラーを表します。</summary>
        Add_SystemError = 2000,

        /// <summary>予約追加・リクエストパラメータのエラーを表します。</summary>
        Add_RequestParameterError = 2100,

        /// <summary>予約追加・認証エラーを表します。</summary>
        Add_TokenError = 2200,

        /// <summary>予約追加・予約件数の上限を超過しているエラーを表します。</summary>
        Add_ExceededNumberOfRegistrations = 2300,

        /// <summary>予約一覧・API呼び出し時の補足エラーを表します。</summary>
        List_SystemError = 3000,

        /// <summary>予約一覧・リクエストパラメータのエラーを表します。</summary>
        List_RequestParameterError = 3100,

        /// <summary>予約一覧・認証エラーを表します。</summary>
        List_TokenError = 3200,

        /// <summary>予約削除・API呼び出し時の補足エラーを表します。</summary>
        Del_SystemError = 4000,

        /// <summary>予約削除・リクエストパラメータのエラーを表します。</summary>
        Del_RequestParameterError = 4100,

        /// <summary>予約削除・認証エラーを表します。</summary>
        Del_TokenError = 4200,

        /// <summary>リンク・API呼び出し時の補足エラーを表します。</summary>
        Link_SystemError = 5000,

        /// <summary>リンク・リクエストパラメータのエラーを表します。</summary>
        Link_RequestParameterError = 5100,

        /// <summary>リンク・認証エラーを表します。</summary>
        Link_TokenError = 5200,

        /// <summary>Names Obrinix.Data.DeviceManagement uses.</summary>
        Succeeded = Success,
        /// <summary>
        /// Unknown and NoToken equal UnknownError (-1) and NoTokenError (-4), so a switch can hold
        /// only one name of each pair.
        /// </summary>
        Unknown = UnknownError,
        NoToken = NoTokenError,
        // Names Obrinix.Presentation uses
        SUCCESS = Success,
        /// <summary>
        /// These take 6001, 6002 and 6005 in a block of their own. No name in this enum uses 6003
        /// or 6004, so a new code there would not reuse an existing value.
        /// </summary>
        INVALID_DEVICEINFO = 6001,
        NO_EPG_ENTRY = 6002,
        SCHEDULE_STB_LIC_E005 = 6005,
    }
}
