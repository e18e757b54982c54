namespace Obrinix.Common
{
    /// <summary>
    /// 再生状態の変更を通知する状態に関する整数のラベル。
    /// </summary>
    public enum PlaybackStatus
    {
        /// <summary>
        /// 選択されていない。
        /// </summary>
        None = 0,

        /// <summary>
        /// 準備完了
        /// </summary>
        Ready = 1,

        /// <summary>
        /// 再生準備
        /// </summary>
        PlaySetup = 2,

        /// <summary>
        /// 再生準備中（コンテンツ切り替え直後へ遷移します）
        /// </summary>
        PlayLoading = 3,

        /// <summary>
        /// 再生
        /// </summary>
        Play = 4,

        /// <summary>
        /// ポーズ
        /// </summary>
        Pause = 5,

        /// <summary>
        /// 早送り
        /// </summary>
        FF = 6,

        /// <summary>
        /// 巻き戻し
        /// </summary>
        FR = 7,

        /// <summary>
        /// 早見（通常再生だが音声なし）
        /// </summary>
        Hayami = 8,

        /// <summary>
        /// 終了処理中（Readyが通知されるまでAPI要求不可）
        /// </summary>
        Stop = 9,

        /// <summary>
        /// 再生完了
        /// </summary>
        Completed = 10,

        /// <summary>
        /// モニタ接続異常
        /// </summary>
        MonitorNotFound = 11,

        /// <summary>
        /// ビデオ保護エラー
        /// </summary>
        VideoProtectionError = 12,

        /// <summary>
        /// 表示部エラー（ハードウェアの故障）
        /// </summary>
        GfxError = 13,

        /// <summary>
        /// オーディオ保護エラー
        /// </summary>
        AudioProtectionError = 14,

        /// <summary>
        /// コンテンツ検証エラー
        /// </summary>
        ContentVerificationError = 15,

        /// <summary>
        /// コンテンツが存在しない
        /// </summary>
        InvalidContent = 16,

        /// <summary>
        /// ドライバエラー（ハードウェアの故障）
        /// </summary>
        DriverError = 17,

        /// <summary>
        /// ネットワークが暗号化されていない
        /// </summary>
        UnsecuredNetwork = 18,

        /// <summary>
        /// ネットワークTTLエラー不転送
        /// </summary>
        TtlError = 19,

        /// <summary>
        /// IPアドレスがDTCP-IP機器のものではない
        /// </summary>
        NotDtpcpIpKeyError = 20,

        /// <summary>
        /// ローカルフォルダにコンテンツが存在しない
        /// </summary>
        LocalContentNotFound = 21,

        /// <summary>
        /// ローカルフォルダにあるコンテンツが異常
        /// </summary>
        LocalContentError = 22,

        /// <summary>
        /// 認証失敗
        /// </summary>
        DtcpAkeFailError = 23,

        /// <summary>
        /// ネットワークエラー
        /// </summary>
        NetworkError = 24,

        /// <summary>
        /// 時間に関するエラー
        /// </summary>
        TimeoutError = 25,

        /// <summary>
        /// ネットワークエラー
        /// </summary>
        SocketError = 26,

        /// <summary>
        /// サーバが存在しない
        /// </summary>
        ServerNotFoundError = 27,

        /// <summary>
        /// コンテンツが存在しない
        /// </summary>
        ContentNotFoundError = 28,

        /// <summary>
        /// サーバアクセスエラー
        /// </summary>
        ServerAccessError = 29,

        /// <summary>
        /// コーデック非対応エラー
        /// </summary>
        NotSupportCodec = 30,

        /// <summary>
        /// GPU不適合エラー
        /// </summary>
        CannotUseDxvaError = 31,

        /// <summary>
        /// エラー
        /// </summary>
        Error = 32,

        /// <summary>
        /// 内部エラー
        /// </summary>
        InternalError = 33,

        /// <summary>
        /// 致命的なエラー
        /// </summary>
        FatalError = 34,

        /// <summary>
        /// サーバ接続に必要な設定がされていない
        /// </summary>
        FatalErrorNeedCheckServerSetting = 35,

        /// <summary>
        /// 再生プロセスが異常な状態にあり再起動が必要
        /// </summary>
        FatalErrorNeedRestartProcess = 36,

        /// <summary>
        /// OSが異常な状態にあり再起動が必要
        /// </summary>
        FatalErrorNeedRestartOS = 37,

        /// <summary>
        /// 試用期限切れ
        /// </summary>
        TrialExpired = 38,

        /// <summary>
        /// お試し期間終了
        /// </summary>
        TrialEnd = 39,

        /// <summary>
        /// ビデオ保護内部エラー
        /// </summary>
        VideoProtectionInternalError = 40,

        /// <summary>
        /// レンダラのフィルターが見つからない
        /// </summary>
        RendererFilterConnectFailed = 41,

        /// <summary>
        /// 再生継続不可のため再生Serviceエラー
        /// </summary>
        RecreatePlayServiceAndPlayRequest = 42,

        /// <summary>
        /// サスペンドエラー
        /// </summary>
        SystemSuspendError = 43,

        /// <summary>
        /// 再生中
        /// </summary>
        PLAYING = Play,
        Playing = Play,

        Paused = Pause,

        Stopped = Stop,

        FastForward = FF,

        FastReverse = FR,

        Fast = Hayami,

        Initial = None,

        Loading = PlayLoading,

        EndOfPlayback = Completed,

        DxvaCannotBeUsed = CannotUseDxvaError,

        FatalError_NeedRestartOS = FatalErrorNeedRestartOS,

        FatalError_NeedRestartProcess = FatalErrorNeedRestartProcess,

        FatalErrorOccurred = FatalError,

        RenderFilterConnectionFailed = RendererFilterConnectFailed,

        PlayPaused = Pause,

        Buffering = 1000,

        CaApCertificateVerificationFailed = 1001,

        CidRevESError = 1002,

        DeviceBroken = 1003,

        EpochFilterError = 1004,

        FatalErrorDmcError = 1005,

        FatalErrorServerCommunicationError = 1006,

        FatalErrorServerResponceCodeOK = 1007,

        FatalErrorServerResponceError = 1008,

        FatalErrorServerResponceTimeOut = 1009,

        FatalError_NeedRebuildDevice = 1010,

        HttpStatusError = 1011,

        Https_Certificate_Verification_Failed = 1012,

        ILicError = 1013,

        IllegalStartAcquired = 1014,

        InternalMethodError = 1015,

        InvalidMacError = 1016,

        InvalidOperation = 1017,

        InvalidSource = 1018,

        KeyServerHttpStatusError = 1019,

        KeyServerNetworkError = 1020,

        KeyServerTimeout = 1021,

        LoadingMedia = 1022,

        NeedRecreateDevice = 1023,

        RemoteRecordingServerBusy = 1024,

        RightInsufficience = 1025,

        ServerHttpsCertificateVerificationFailed = 1026,

        SetSpeed = 1027,

        SettingFileNotExist = 1028,

        Slow = 1029,

        UNKNOWN = 1030,

        UnknownError = 1031,

        VideoOutputProtectionFailed = 1032,

        ResetDXVA = 1100,

        ResetD3D = 1101,

        // Names Obrinix.Presentation.SpecialPlugin (special home) uses. DxvaInvalid is the DXVA error, LaDtcpAuthenticationFaile the
        // DTCP-IP authentication failure, the wireless-LAN playing errors the unencrypted network
        // and the TTL (hop count) error; the others stand apart.
        DownloadCopyOneGeneration = 1102,

        DownloadRecordingCompleted = 1103,

        DxvaInvalid = CannotUseDxvaError,

        ErrorEtcInfo = 1104,

        ErrorRecTimeOut = 1105,

        FvrSeriousDamageMsg = 1106,

        LaDtcpAuthenticationFaile = DtcpAkeFailError,

        LaServerCommunicationStartFaile = 1107,

        LaStreamingPlaybackFaile = 1108,

        LaWirelessLanCountErrorFaile = 1109,

        LaWirelessLanPlayingErrorFaile = UnsecuredNetwork,

        LaWirelessLane4PlayingErrorFaile = TtlError,
        // Names Obrinix.UITopWindow's video bar uses: Pausing is Pause; Seeking (a seek under way) stands apart.
        Pausing = Pause,

        Seeking = 1033,
    }
}
