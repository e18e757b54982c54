#pragma warning disable 1591

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// manage export type
    /// </summary>
    public enum ExportType
    {
        /// <summary>
        /// 普通传
        /// </summary>
        Normal,

        /// <summary>
        /// AVC3传
        /// </summary>
        AvcThree,

        /// <summary>
        /// High
        /// </summary>
        HighSpeed,
    }

    /// <summary>
    /// manage export result
    /// </summary>
    public enum ExportResultType
    {
        /// <summary>
        /// success return value,other else error return value
        /// </summary>
        HDD_S_OK = 0x0000,
        /// <summary>
        /// trial left time is zero 
        /// </summary>
        HDD_ERR_TrialExpired = 0x0001,
        /// <summary>
        /// invalid license,such as dialog is not matched
        /// </summary>
        HDD_ERR_InvalidLicense = 0x0002,
        /// <summary>
        /// old app version,and encrypt time err
        /// </summary>
        HDD_ERR_OldAppVersion = 0x0003, //if the return is ERR_OldAppVersion,warning that app version is too old.
        /// <summary>
        /// license num full
        /// </summary>
        HDD_ERR_ExceedLicenseNum = 0x0004,
        /// <summary>
        /// export error,such as downloading original file error
        /// </summary>
        HDD_ERR_DBAccessError = 0x0005,
    }

    /// <summary>
    /// manage delete user result
    /// </summary>
    public enum DeleteConfirmReturn
    {
        /// <summary>
        /// confirm delete
        /// </summary>
        DeleteRes_Yes,

        /// <summary>
        /// not delete
        /// </summary>
        DeleteRes_No,
    }

    /// <summary>
    /// delete confirm button
    /// </summary>
    public enum DeleteBtn
    {
        /// <summary>
        /// yes button
        /// </summary>
        DeleteBtn_Yes,

        /// <summary>
        /// no button
        /// </summary>
        DeleteBtn_No,
    }

    /// <summary>
    /// Reasons a key download can fail: the download itself or an invalid time zone.
    /// </summary>
    public enum DownloadKeyFailEnum
    {
        DownLoadFail,
        InvalidTimeZone
    }
}
