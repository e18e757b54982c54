namespace Obrinix.Common.Move
{
    /// <summary>
    /// DISC鍵ステータス
    /// </summary>
    public enum DiscKeyStatus
    {
        /// <summary>使用可</summary>
        Available = 0,

        /// <summary>有効期限発生(使用可)</summary>
        WillExpire = 1,

        /// <summary>有効期限切れ</summary>
        Expried = 2,

        /// <summary>失効</summary>
        Revoked = 3,

        /// <summary>使用不能</summary>
        Unavailable = 4,

        /// <summary>時刻取得不正</summary>
        TimeInfoIllegal = 5,

        /// <summary>試用期限切れ</summary>
        TrialExpired = 6,

        /// <summary>鍵期限切れ</summary>
        InvalidLicense = 7,

        /// <summary>アプリバージョン古い</summary>
        OldAppVersion = 8,

        /// <summary>ライセンス数超過</summary>
        ExceedLicenseNum = 9,

        /// <summary>試用機能の期限切れ(アプリ PC内時間による)機能制限PC単位)</summary>
        TrialExpiredLocal = 10,

        /// <summary>試用期限終了</summary>
        TrialEnd = 11,

        NoError = Available,

        Ok = Available,

        ActivateError = 1000,

        AuthFailed = 1001,

        Error_UnknownError = 1002,

        LicenseError = 1003,

        NoRebound = 1004,

        NotFound = 1005,

        NotReady = 1006,

        NotUsable = 1007,

        Other = 1008,

        Timeout = 1009,

        ValidForDownload = 1010,
        // Key states the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) tells the user of (NSM time error = time info illegal).
        NsmTimeError = TimeInfoIllegal,
        NsmSealedOut = 1011,
        AacsNoException = 1012,
        AacsSealedOut = 1013,
        CprmVrOutOfDateError = 1014,
        CprmVrDeviceSealedOut = 1015,
    }
}
