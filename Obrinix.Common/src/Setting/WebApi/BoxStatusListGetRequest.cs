/*
 * Defines the parameters of a GET to /status/boxStatusListGet on the WebApi port with no payload,
 * holding a single command code. The Command enum has distinct codes 0 to 13, and every other
 * member is an alias of one of them. Aliases compare equal to the code they share, and ToString on
 * such a value may return any of the names that share it.
 */
namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// 状態監視情報リスト取得要求パラメータ
    /// </summary>
    [Request("/status/boxStatusListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class BoxStatusListGetRequest
    {
        /// <summary>
        /// コマンド
        /// </summary>
        public enum Command
        {
            Null = 0, // なし
            FromDevice = 1, // 端末から取得
            Initialize = 2, // 初期化
            FromCache = 3, // キャッシュから取得
            CheckConnection = 4, // サーバの接続確認
            InitCheckTitle = 5, // タイトルの初期状態取得
            CheckTitleUpdate = 6, // タイトルの更新確認
            InitCheckSchedule = 7, // 予約の初期状態取得
            CheckScheduleUpdate = 8, // 予約の更新確認
            LiveStarted = 9, // ライブ開始
            LiveStopped = 10, // ライブ停止
            /// <summary>
            /// Aliases from here on add no new codes. For example, Update equals Null, so one
            /// switch cannot have separate case labels for both, because that is a duplicate-label
            /// compile error.
            /// </summary>
            Update = Null,
            GetData_From_CacheOrBox = FromDevice,
            GetData_From_Config = Initialize,
            GetData_From_Cache = FromCache,
            UpdateCache_UpdateTitle = InitCheckTitle,
            UpdateCache_semiStaticCheck = CheckTitleUpdate,
            UpdateCache_UpdateBoxTimer = InitCheckSchedule,
            UpdateCache_checkBoxTimerChanged = CheckScheduleUpdate,
            // Names Obrinix.Data.DeviceManagement's BdrPassThroughAccess uses; each dispatches to the handler of the same
            // meaning above.
            FULL = Initialize,
            QUICK = FromCache,
            CONNECTIVITY_CHECKE = CheckConnection,
            CONTENT_UPDATE_INFO_INIT = InitCheckTitle,
            CONTENT_UPDATE_INFO_DELTA = CheckTitleUpdate,
            SCHEDULE_UPDATE_INFO_INIT = InitCheckSchedule,
            SCHEDULE_UPDATE_INFO_DETLA = CheckScheduleUpdate,
            /// <summary>
            /// These three take the new codes 11 to 13, past LiveStopped = 10, so no earlier name
            /// aliases them.
            /// </summary>
            TUNER_STATUS = 11,
            TUNER_INFO_INIT = 12,
            TUNER_INFO_DELTA = 13,
        }

        /// <summary>
        /// コマンド種別
        /// </summary>
        public Command cmd { get; set; }
    }
}
