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

        ERR_FAILURE = 1,

        /// <summary>
        /// Other names callers use for the same two codes.
        /// </summary>
        ERROR_CODE_NONE = ERR_SUCCESS,
        SUCCESS = ERR_SUCCESS,
        FAIL = ERR_FAILURE,
        SUCCESSED = ERR_SUCCESS,
        FAILED = ERR_FAILURE,

        ERR_INVALIDPARAMETER = 2,
    }
}
