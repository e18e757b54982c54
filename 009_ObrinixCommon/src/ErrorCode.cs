namespace Obrinix.Common
{
    /// <summary>
    /// エラーコード
    /// </summary>
    public enum ERRORCODE
    {
        /// <summary>
        /// Zero means success and any non-zero value means failure, following the usual return-code
        /// convention.
        /// </summary>
        ERR_SUCCESS = 0,

        ERR_FAILURE = 1
    }
}
