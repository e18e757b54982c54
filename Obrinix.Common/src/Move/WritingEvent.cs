/*
 * Enumerates the events that a write job reports: progress notices, tray and medium changes,
 * format and transcode stages, and the errors that end a write. Values 0–59 and 200–214 carry the
 * primary events. Every name after Cancelled either reuses one of those values, so that another
 * module's name compares equal to the primary event, or takes its own value from 1000 up. The
 * codes are plain int values, not flags, so they cannot be combined. Because several names share
 * one value, a switch can name only one of them, and ToString on a shared value may return any of
 * its names.
 */
namespace Obrinix.Common.Move
{
    /// <summary>
    /// 書き込み処理状況
    /// </summary>
    public enum WritingEvent
    {
        /// <summary>一部の設定後に既に開始されている</summary>
        AlreadyStarted = 0,

        /// <summary>鍵情報がない</summary>
        ServerKeyEmpty = 1,

        /// <summary>サーバ通信エラー</summary>
        ServerInvalidResponse = 2,

        /// <summary>網不通</summary>
        ServerFailedToConnect = 3,

        /// <summary>プロキシ認証失敗</summary>
        ProxyAuthenticationFailure = 4,

        /// <summary>対応していないプロキシ認証方式</summary>
        ProxyAuthenticationUnsupported = 5,

        /// <summary>呼出手順の不正</summary>
        InvalidOrder = 6,

        /// <summary>処理できる状態でないのに呼ばれた(CloudDrivePluginなどでのATAPIレスポンス時のステータス異常など)</summary>
        InvalidStatus = 7,

        /// <summary>処理振り分け失敗(CloudDrivePluginなどでの書き込み関数振り分けの失敗による)</summary>
        ExecutionFailed = 8,

        /// <summary>コンテンツ保護</summary>
        ProtectedContent = 9,

        /// <summary>ストリーム情報の先頭を示す通知</summary>
        BeginningOfStream = 10,

        /// <summary>ストリーム情報の最後を示す通知</summary>
        EndOfStream = 11,

        /// <summary>書き込み開始</summary>
        WritingStart = 12,

        /// <summary>書き込み作業終了(※error,abort関係なく通知)</summary>
        WritingTaskFinish = 13,

        /// <summary>トレイ部オープン</summary>
        TrayOpened = 14,

        /// <summary>トレイ部クローズ</summary>
        TrayClosed = 15,

        /// <summary>メディア挿入</summary>
        MediumInserted = 16,

        /// <summary>メディア排出</summary>
        MediumEjected = 17,

        /// <summary>メディアマウントエラー</summary>
        MediumMountError = 18,

        /// <summary>ドライブの抜去</summary>
        DriveRemoved = 19,

        /// <summary>ディスククローズ</summary>
        DiscClosed = 20,

        /// <summary>ディスク物理フォーマット中</summary>
        PhysicalFormatDiscProgress = 21,

        /// <summary>ディスク論理フォーマット中</summary>
        LogicalFormatDiscProgress = 22,

        /// <summary>ディスクブランク中</summary>
        BlankDiscProgress = 23,

        /// <summary>ディスククローズ中</summary>
        CloseDiscProgress = 24,

        /// <summary>ディスクリオープン中</summary>
        ReopenDiscProgress = 25,

        /// <summary>トランスコードエラー</summary>
        TranscodeError = 26,

        /// <summary>トランスコード中</summary>
        TranscodeProgress = 27,

        /// <summary>トランスコード完了</summary>
        TranscodeComplete = 28,

        /// <summary>ディスクの最終化終了</summary>
        DiscFinalized = 29,

        /// <summary>書き込み処理進捗</summary>
        WritingProgress = 30,

        /// <summary>ディスク分割位置通知</summary>
        DiscSplitPoint = 31,

        /// <summary>ディスクフラッシュ情報通知</summary>
        DiscFlushInformation = 32,

        /// <summary>コンテンツ検証エラー</summary>
        ContentVerificationError = 33,

        /// <summary>書き込み開始エラー</summary>
        WritingStartError = 34,

        /// <summary>ディスク容量オーバー</summary>
        DiscFull = 35,

        /// <summary>書き込み作業が何らかにより異常終了した</summary>
        WritingTaskAbnormalClose = 36,

        /// <summary>書き込み中断</summary>
        WritingUserAbort = 37,

        /// <summary>書き込み中断完了</summary>
        WritingUserAbortFinished = 38,

        /// <summary>PlayItem上限オーバー</summary>
        OriginalPlayItemOverflow = 39,

        /// <summary>UserDefinedPlayItem上限オーバー</summary>
        UserDefinedPlayItemOverflow = 40,

        /// <summary>PlayItem合計値上限オーバー</summary>
        TotalPlayItemOverflow = 41,

        /// <summary>致命的なエラー</summary>
        FatalError = 42,

        /// <summary>サーバアクセスエラー</summary>
        ServerAccessError = 43,

        /// <summary>AACS鍵失効</summary>
        AacsRevoked = 44,

        /// <summary>CPRM鍵失効</summary>
        CprmRevoked = 45,

        /// <summary>PlayItemの位置取得エラー</summary>
        PlayItemError = 46,

        /// <summary>チャプター数不正エラー</summary>
        ChapterNumError = 47,

        /// <summary>チャプター指定順不正エラー</summary>
        ChapterOrderError = 48,

        /// <summary>チャプター位置情報取得失敗エラー</summary>
        ChapterPosError = 49,

        /// <summary>時刻取得不正</summary>
        TimeInfoIllegal = 50,

        /// <summary>エラー</summary>
        Error = 51,

        /// <summary>試用期限切れ</summary>
        TrialExpired = 52,

        /// <summary>鍵期限切れ</summary>
        InvalidLicense = 53,

        /// <summary>アプリバージョン古い</summary>
        OldAppVersion = 54,

        /// <summary>ライセンス数超過</summary>
        ExceedLicenseNum = 55,

        /// <summary>試用機能の期限切れ(アプリ PC内時間による)機能制限PC単位)</summary>
        TrialExpiredLocal = 56,

        /// <summary>試用期限終了</summary>
        TrialEnd = 57,

        /// <summary>NSM鍵失効</summary>
        NsmRevoked = 58,

        /// <summary>ファイルサイズ限界値オーバー</summary>
        FileSizeFull = 59,

        /// <summary>
        /// 1件の書き込み完了
        /// </summary>
        FinishWriting = WritingTaskFinish,

        /// <summary>
        /// ディスクのクローズ完了
        /// </summary>
        DetectingProgressFinished = DiscClosed,

        /// <summary>
        /// フォーマット進捗
        /// </summary>
        FormatProgress = 200,

        /// <summary>
        /// フォーマット終了
        /// </summary>
        FormatEnd = 201,

        /// <summary>
        /// 書き込みエラー: ディスク
        /// </summary>
        WritingErrDisc2 = 202,

        /// <summary>
        /// 書き込みエラー: ディスクなし
        /// </summary>
        WritingErrNodisc = 203,

        /// <summary>
        /// 書き込みエラー: 対象外のディスク
        /// </summary>
        WritingErrNotTargetedDisc = 204,

        /// <summary>
        /// 書き込みエラー: 多重化
        /// </summary>
        WritingErrMux = 205,

        /// <summary>
        /// 書き込みエラー: 初期化
        /// </summary>
        WritingErrInitialize = 206,

        /// <summary>
        /// 書き込みエラー: 容量不足
        /// </summary>
        WritingErrLowSize = 207,

        /// <summary>
        /// 書き込みエラー: ディスクなし(ドライブ)
        /// </summary>
        WritingErrNodisk = 208,

        /// <summary>
        /// 書き込みエラー: 映像入力
        /// </summary>
        WritingErrVideoInput = 209,

        /// <summary>
        /// 書き込みエラー: 音声入力
        /// </summary>
        WritingErrAudioInput = 210,

        /// <summary>
        /// 書き込みエラー: 出力
        /// </summary>
        WritingErrOutput = 211,

        /// <summary>
        /// 書き込みエラー: 多重化中
        /// </summary>
        WritingErrMuxing = 212,

        /// <summary>
        /// ユーザーの入力待ち
        /// </summary>
        WritingWaitForUserInput = 213,

        /// <summary>
        /// 書き込みを中止した
        /// </summary>
        Cancelled = 214,
        /// <summary>
        /// ERR is the same value as Error (51). ERR_UNKNOWN (1036) and UnknownError (1086) are
        /// separate codes, so a test for Error does not catch them.
        /// </summary>
        ERR = Error,

        /// <summary>
        /// MediaInserted and MediaRemoved equal MediumInserted (16) and MediumEjected (17), while
        /// TrayOpened and TrayClosed stay separate codes.
        /// </summary>
        MediaInserted = MediumInserted,

        MediaRemoved = MediumEjected,

        /// <summary>
        /// START_WRITING is WritingStart (12), whereas START_RECORDING, START_ENCODING and the
        /// other START_ names further down take their own 1000-range values.
        /// </summary>
        START_WRITING = WritingStart,

        ERR_PROTECTED_CONTENT = ProtectedContent,

        ERR_CONTENTVERIFICATION = ContentVerificationError,

        /// <summary>
        /// DiskFullError is DiscFull (35). NO_SPACE (1044) and NO_ENOUGH_DISPACE (1130) are
        /// distinct codes and compare unequal to it.
        /// </summary>
        DiskFullError = DiscFull,

        /// <summary>
        /// From AdlStoredFile on, each name that is not an alias takes the next value up from 1000.
        /// The run leaves gaps at 1007, 1010, 1012, 1016, 1064 and 1066, where an alias stands in
        /// its place, so these values stay unique and clear of the ranges 0–59 and 200–214.
        /// </summary>
        AdlStoredFile = 1000,

        AudioParmError = 1001,

        CHANGED_ERRORRATIO = 1002,

        CHANGED_MEDIUM = 1003,

        CHANGED_QUANTITYOFERRORS = 1004,

        COMPLETED_ENCODING = 1005,

        COMPLETED_FINALIZING = 1006,

        // Obrinix.Data.Agent reports the drive's format end, format progress and disc recording progress under these;
        // Obrinix.Business.Factory's writing handler reads them as FormatEnd, FormatProgress and WritingProgress.
        COMPLETED_FORMATTING = FormatEnd,

        /// <summary>
        /// COMPLETED_RECORDING (1008) has a value of its own, unlike COMPLETED_FORMATTING just
        /// above, so a comparison with FormatEnd or WritingTaskFinish is false for it.
        /// </summary>
        COMPLETED_RECORDING = 1008,

        COMPLETED_WRITECHECKING = 1009,

        /// <summary>
        /// Canceled equals Cancelled (214), not WritingUserAbort (37) or WritingUserAbortFinished
        /// (38), so a comparison with one of those codes does not cover the others.
        /// </summary>
        Canceled = Cancelled,

        /// <summary>
        /// Complete (1011) is a code separate from Completed and FinishWriting (both 13) and from
        /// the COMPLETED_ names, so a check for the end of one write is false for it.
        /// </summary>
        Complete = 1011,

        // The SeeQVault agent (Obrinix.Data.Agent PxSqvMoveAgent) ends each write with Completed, after an abort's
        // Canceled too, and answers CloseDisc with Done; Obrinix.Business.Factory's writing handler reads them as
        // FinishWriting (one write ended, whatever its end) and DetectingProgressFinished.
        Completed = WritingTaskFinish,

        CopyProtectionCannot = 1013,

        DescrembleException = 1014,

        DiscNotInitialized = 1015,

        /// <summary>
        /// Done shares the value 20 with DiscClosed and DetectingProgressFinished. C# rejects two
        /// case labels with the same constant, so a switch over this enum can name only one of the
        /// three.
        /// </summary>
        Done = DiscClosed,

        DownloadGnpAttent = 1017,

        DpgTimeUnSyncError = 1018,

        DriveNotFound = 1019,

        /// <summary>
        /// The ERR_ names from here to ERR_WRITINGFAILED each have a value of their own. By
        /// contrast, ERR_PROTECTED_CONTENT and ERR_CONTENTVERIFICATION above are aliases of events
        /// 9 and 33.
        /// </summary>
        ERR_CHECKFAILED = 1020,

        ERR_ECREQ = 1021,

        ERR_ENCODEFAILED = 1022,

        ERR_FINALIZEFAILED = 1023,

        ERR_FORMATFAILED = 1024,

        ERR_INVALID_TYPE = 1025,

        ERR_IN_EXECUTION = 1026,

        ERR_LICENSE = 1027,

        ERR_NIAGENT = 1028,

        ERR_NOT_FOUND_DRIVE = 1029,

        /// <summary>
        /// ERR_NO_DISC (1030) differs from WritingErrNodisc (203), WritingErrNodisk (208) and
        /// NsmDiscRemove (1046), so each no-disc code needs its own comparison.
        /// </summary>
        ERR_NO_DISC = 1030,

        ERR_NO_USABLE = 1031,

        ERR_RECORDFAILED = 1032,

        ERR_SESSION = 1033,

        ERR_TOKEN_INVALID = 1034,

        ERR_TOKEN_USED = 1035,

        ERR_UNKNOWN = 1036,

        ERR_WRITEPROTECT = 1037,

        ERR_WRITINGFAILED = 1038,

        InputFileOpenError = 1039,

        InputFileReadError = 1040,

        LOG_ERROR_WRITEFAILED = 1041,

        NOT_FOUND = 1042,

        NOT_VALID = 1043,

        NO_SPACE = 1044,

        NsmDeviceAccessError = 1045,

        NsmDiscRemove = 1046,

        NsmDtcpWarnTan14401 = 1047,

        NsmFormatError = 1048,

        NsmServerAccessError = 1049,

        NsmServerAccessErrorRecoveryed = 1050,

        NsmServerAccessPoor = 1051,

        NsmServerAccessPoorRecoveryed = 1052,

        NsmServerSameContentAttent = 1053,

        NsmServerSameContentError = 1054,

        NsmServerSameContentInformation = 1055,

        PATCH_KEY_BREAK = 1056,

        PATCH_KEY_DL_DENY = 1057,

        PATCH_KEY_DL_DENY_SSL_ERR = 1058,

        PATCH_KEY_DL_DENY_URLSTR_ERR = 1059,

        PATCH_KEY_SERVER_PROCESS_DENY = 1060,

        PROGRESS_AUDIO_RECORDING = 1061,

        PROGRESS_ENCODING = 1062,

        PROGRESS_FINALIZING = 1063,

        /// <summary>
        /// PROGRESS_FORMATTING and PROGRESS_RECORDING equal FormatProgress (200) and
        /// WritingProgress (30), so a test against those two primary events is true for them.
        /// PROGRESS_ENCODING, PROGRESS_FINALIZING, PROGRESS_INDEXING and PROGRESS_AUDIO_RECORDING
        /// keep values of their own.
        /// </summary>
        PROGRESS_FORMATTING = FormatProgress,

        PROGRESS_INDEXING = 1065,

        PROGRESS_RECORDING = WritingProgress,

        START_ENCODING = 1067,

        START_FINALIZING = 1068,

        /// <summary>
        /// START_FORMATTING (1069) is not an alias. Of the three formatting names, only
        /// PROGRESS_FORMATTING and COMPLETED_FORMATTING compare equal to FormatProgress and
        /// FormatEnd.
        /// </summary>
        START_FORMATTING = 1069,

        START_RECORDING = 1070,

        START_WRITECHECKING = 1071,

        SqvBgmDescrambleException = 1072,

        SqvEasDescrambleException = 1073,

        SqvLicDescrambleException = 1074,

        SqvTrimDescrambleException = 1075,

        TimeOutErrorWriting = 1076,

        TranscodeBack = 1077,

        TranscodeOutputFileOpenError = 1078,

        TranscodeOutputFileReadError = 1079,

        TranscodeOutputFileWriteError = 1080,

        TranscodeStart = 1081,

        TranscodeTempFileCloseError = 1082,

        TranscodeTempFileOpenError = 1083,

        TranscodeTempFileReadError = 1084,

        TranscodeTempFileWriteError = 1085,

        /// <summary>
        /// UnknownError (1086) is a third unknown-error code beside ERR_UNKNOWN (1036) and Error
        /// (51), and none of the three compare equal.
        /// </summary>
        UnknownError = 1086,

        UnsupportedOutputValue = 1087,

        WarnDecodeError = 1088,

        WritingParmError = 1089,

        /// <summary>
        /// WrongDisc (1090) is separate from WritingErrNotTargetedDisc (204) and from
        /// ERR_INVALID_TYPE (1025).
        /// </summary>
        WrongDisc = 1090,
        // Events the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) tells the user of (key activation, disc and SeeQVault faults).
        AC_Activate_Detect_NSM_Timezone_ERR = 1091,
        /// <summary>
        /// These activation codes share their wording with DiscKeyStatus names such as NsmSealedOut
        /// and AacsSealedOut but use other numbers (1092 here, 1011 there). Converting between the
        /// two enums must therefore go by name, not by a numeric cast.
        /// </summary>
        AC_Activate_Detect_NSM_Sealed_Out = 1092,
        AC_Activate_Detect_AACS_Exception = 1093,
        AC_Activate_Detect_AACS_Sealed_Out = 1094,
        AC_Activate_Detect_CPRM_VR_Out_Of_Date = 1095,
        AC_Activate_Detect_CPRM_Device_Sealed_Out = 1096,
        SQV_INITIAL_FAIL = 1097,
        Universal = 1098,
        Universal_WithoutEject = 1099,
        Universal_WithNoFinalize = 1100,
        NO_KNOWN_FORMAT = 1101,
        VIRGIN_DISC = 1102,
        EMPTY_DISC = 1103,
        BDR_RESERVED_TRACK_FULL = 1104,
        BDR_RESERVED_TRACK_POW_CALIB_AREA_EMPTY = 1105,
        BDR_NOT_ENOUGH_SPACE_1layer = 1106,
        BDR_NOT_ENOUGH_SPACE_2layer = 1107,
        BLUE_RAY_TRANSFER_DISC = 1108,
        BRU_ERROR_OUTER_TRACK_USED = 1109,
        BRU_ERROR_INNER_TRACK_USED = 1110,
        BRU_ERROR_REQUIREDZONE_FULL = 1111,
        BRU_ERROR_SPARE_AREA_USED = 1112,
        BRU_ERROR_IPS_AREA_TOO_SMALL = 1113,
        BDR_NOT_ENOUGH_MEMORY = 1114,
        BDR_INCOMPATIBLE_SERIAL_NO_USED = 1115,
        INSERT_NONSUPPORTED_MEDIA = 1116,
        CANNOT_USEDVD = 1117,
        BLURAYTOOSMALL = 1118,
        DUALTOOSMALL = 1119,
        SQVTOOLONG = 1120,
        DISC_REJECT = 1121,
        DISC_NO_SUPPORTED_FORMAT = 1122,
        DISC_NO_SUPPORTED_ENCRYPT_TYPE = 1123,
        /// <summary>
        /// NO_DVD_DATA, NO_ADVANCE_FDDATA, NO_RECORD_DATA and CANNOTSUPPORTSPHEVENTSET also exist
        /// in MoveEvent with the values 1019, 1017, 1021 and 1020. An int cast from one enum to the
        /// other does not carry the name across.
        /// </summary>
        NO_DVD_DATA = 1124,
        NO_ADVANCE_FDDATA = 1125,
        NO_RECORD_DATA = 1126,
        CANNOTSUPPORTSPHEVENTSET = 1127,
        fileisnotContinuous = 1128,
        externpartitionoffsizezero = 1129,
        /// <summary>
        /// NO_ENOUGH_DISPACE holds the highest value here, 1130, so a new code of its own would
        /// take 1131. Reusing any value already listed would make the new name an alias instead.
        /// </summary>
        NO_ENOUGH_DISPACE = 1130,
    }
}
