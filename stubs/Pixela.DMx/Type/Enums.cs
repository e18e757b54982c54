// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the SDK's value types (members as its callers name them).
namespace Pixela.DMx.Type
{
    public enum TranscodeError
    {
        None,
    }

    public enum WritingErrorCode
    {
        WET_SUCCESS,
        AudioParmError,
        DiskFullError,
        InputFileOpenError,
        InputFileReadError,
        TranscodeOutputFileCloseError,
        TranscodeOutputFileCreateError,
        TranscodeOutputFileOpenError,
        TranscodeOutputFileReadError,
        TranscodeOutputFileSeekError,
        TranscodeOutputFileWriteError,
        TranscodeTempFileCloseError,
        TranscodeTempFileCreateError,
        TranscodeTempFileOpenError,
        TranscodeTempFileReadError,
        TranscodeTempFileSeekError,
        TranscodeTempFileWriteError,
        UnsupportedOutputValue,
        WET_DB_NOT_READY,
        WET_DISCNOTGOOD2GAL,
        WET_DISCWRITEPROTECT,
        WET_INVALIDSESION,
        WET_KEYNOTFOUND,
        WET_KEYNOTREADY,
        WET_KEYNOTVALID,
        WET_KEYUPDATE,
        WET_LIC_603_DISABLE,
        WET_LIC_AUTH_FAILE,
        WET_LIC_DL_ACT_OR_DECT,
        WET_LIC_NOREBOUND,
        WET_LIC_NORMALERROR,
        WET_NOACTIVATEREQ,
        WET_NOBEGINSESSION,
        WET_NODESTRUCTION_LICENSE,
        WET_NOLICENSESESSION,
        WET_NOOPERATION,
        WET_NOT_DOWNLOAD_KEY,
        WET_NO_USABLESTATUS,
        WET_OUTOFDISCSPACE,
        WET_PATCH_KEY_BREAK,
        WET_PATCH_KEY_DL_DENY,
        WET_PATCH_KEY_DL_DENY_SSL_ERR,
        WET_PATCH_KEY_DL_DENY_URLSTR_ERR,
        WET_PATCH_KEY_SERVER_PROCESS_DENY,
        WET_PATCH_KEY_USER_COUNT_EXCEED,
        WET_TIMEOUT,
        WET_WRITECHECKFAILURE,
        WET_WRITEFAILURE,
        WritingParmError,
    }

    public enum FilesystemFormat
    {
        FAT32,
        NTFS,
        ExFAT,
        XFS,
        Ext4,
        UFS2,
    }

    public enum DriveStatus
    {
        NoDevice,
        IDLE,
        WritableWithOutDisc,
        WritingDisc,
        FinalizeWriting,
        FORMATTING,
        NotInsertedIntoDrive,
        NotInitializedForSeeQVault,
        InsertedIntoDriveAndNotInitializedForSeeQVault,
        InsertedIntoDriveAndInitializedForSeeQVault,
        RemovedDiscForSeeQVault,
    }

    public enum WritingKeyType
    {
        DRMControl,
        DTCP_IP,
    }

    public enum ContentVerificationErrorCode
    {
        CidRevESError,
        EpochFilterError,
        HttpStatusError,
        ILicError,
        InvalidMacError,
        NetworkError,
        SettingFileNotExist,
        Timeout,
    }

    public enum MediumType
    {
        Unknown,
        DVD_R_SL,
        DVD_R_DL,
        DVD_RW_SL,
        DVD_RW_DL,
        DVD_PLUS_R_DL,
        BD_R_SL,
        BD_R_DL,
    }

    public enum DualMono
    {
        MONO1,
        MONO2,
        MONO1_MONO2,
        Higher,
        Lower,
        HigherLower,
    }

    public enum VideoWideMode
    {
        Normal,
        Fit,
        WideZoom,
    }

    public enum VideoEncodeType
    {
        Standard,
        BdAvc,
        BypassVideoStream,
        SpecBitrateReencoding,
        IPod,
    }

    public enum MediumStatus
    {
        Unknown,
        NoInformation,
        Blank,
        NotBlank,
        Appendable,
        AppendableOnce,
        Completed,
        NotSupported,
    }

    public enum DxvaMode
    {
        Off,
        On,
    }

    public enum NsmMediaType
    {
        SD,
        USB,
    }

    public enum MediumFormatType
    {
        BDAV,
        DVDVR,
    }

    public enum NsmErrorCode
    {
        None,
        AlreadyContentBinded,
        InvalidContent,
        NotKeyActivated,
        RenewalActivated,
    }

    public enum CharCode
    {
        Unicode,
    }

    public enum AspectRatio
    {
        Aspect16_9,
    }

    public enum AudioDecodeMode
    {
        Stereo,
        Surround5_1,
        Dolby5_1,
    }

    public enum CharacterSet
    {
        GraphicCharacter,
    }

    public enum VideoRenderer
    {
        VMR9,
    }

    public enum Severity
    {
        NeedRebuildDevice,
        NeedRestartOS,
        NeedRestartProcess,
        NeedServerSetting,
    }

    public enum ServerAccessErrorCode
    {
        NetworkError,
        KeepaliveFailed,
        HttpsCertificateVerificationFailed,
    }

    public enum VideoProtectionErrorClass
    {
        ProtectionSigmaAusnVbi,
    }
}
