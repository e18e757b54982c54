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
        Cancelled = 214
    }
}
