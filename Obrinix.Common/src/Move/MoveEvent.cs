namespace Obrinix.Common.Move
{
    /// <summary>
    /// 移動処理状況
    /// </summary>
    public enum MoveEvent
    {
        /// <summary>未完了</summary>
        NotYet = 0,

        /// <summary>読み書きエラー(メディアエラー)</summary>
        IoError = 1,

        /// <summary>DTCP-IP鍵ではない</summary>
        NotDtcpIpKeyError = 2,

        /// <summary>ネットワークエラー</summary>
        NetworkError = 3,

        /// <summary>非セキュネットワーク</summary>
        UnsecuredNetworkError = 4,

        /// <summary>TTLエラー</summary>
        TtlError = 5,

        /// <summary>ドライバエラー</summary>
        DriverError = 6,

        /// <summary>鍵サーバエラー</summary>
        KeyServerError = 7,

        /// <summary>タイムアウト</summary>
        TimeOutError = 8,

        /// <summary>時間情報不正</summary>
        TimeInfoIllegal = 9,

        /// <summary>エラー</summary>
        Error = 10,

        /// <summary>完了</summary>
        Done = 11,

        /// <summary>試用期限切れ</summary>
        TrialExpired = 12,

        /// <summary>鍵期限切れ</summary>
        InvalidLicense = 13,

        /// <summary>アプリバージョン古い</summary>
        OldAppVersion = 14,

        /// <summary>ライセンス数超過</summary>
        ExceedLicenseNum = 15,

        /// <summary>試用期限終了</summary>
        TrialEnd = 16,

        /// <summary>BDR-nasneファイルオープンエラー</summary>
        BdrOdekakeFileError = 17,

        /// <summary>データベースアクセスエラー</summary>
        DBAccessError = 18,

        /// <summary>
        /// 完了
        /// </summary>
        COMPLETE = Done,

        /// <summary>
        /// エラー
        /// </summary>
        ERROR = Error,

        /// <summary>
        /// 前のムーブのエラーで中止された
        /// </summary>
        MoveCanceled = 50,
        Timeout = TimeOutError,

        WLANSecurityOpen = UnsecuredNetworkError,

        DtcpIpTtl = TtlError,

        DtcpIpTtlDriver = DriverError,

        Communication = NetworkError,

        DeviceStorage = IoError,

        CanTMove = 1000,

        KeyServerCipherKey = 1001,

        KeyServerKeyDB = 1002,

        KeyServerServerConnection = 1003,

        KeyServerServerSetting = 1004,

        KeyServerSize = 1005,

        NetWorkConditionError = 1006,

        NoProperLowBitrateDataExist = 1007,

        OtherCommunication = 1008,

        SizeOver = 1009,
        // The name the HDD move (Obrinix.Presentation.HDDMovePlugin) reads a moved title's result under.
        Success = Done,
        // Disc-image states the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) tells the user of.
        LONELY_DATA = 1010,
        INSUFFICIENT_PARTITION_SPACE = 1011,
        TRASH_FILE = 1012,
        PARTITION_GROW_FAIL = 1013,
        NORMAL_DATA = 1014,
        INSUFFICIENT_DATA = 1015,
        READ_DIR_INFO_ERROR = 1016,
        NO_ADVANCE_FDDATA = 1017,
        NOT_ENOUGH_DATA = 1018,
        NO_DVD_DATA = 1019,
        CANNOTSUPPORTSPHEVENTSET = 1020,
        NO_RECORD_DATA = 1021,
    }
}
