namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Backed by uint so E_FAIL 0x80004005 fits, the HRESULT value of E_FAIL; S_FALSE is a success
    /// code, not a failure.
    /// </summary>
    public enum VNTERRORCODE : uint
    {
        /// <summary>
        /// 处理正常
        /// </summary>
        S_OK = 0x00000000,
        /// <summary>
        /// 处理没有正常结束
        /// </summary>
        S_FALSE = 0x00000001,
        /// <summary>
        /// 处理失败
        /// </summary>
        E_FAIL = 0x80004005,
        CE_FAIL = 2147500038,
        CE_OK = 2147500039,
        DEFVNTERR_E_FAIL = 2147500040,
        DEFVNTERR_OK = 2147500041,
        NODEIVECIEDNOTFOUND = 2147500042,
        NOERR = 2147500043,
        OBRINIX_E_OK = 2147500044,
        OBRINIX_E_TRANSACTION_FAIL = 2147500045,
        OBRINIX_NO_ERROR = 2147500046,
        OK = 2147500047,
        SUCCEED = 2147500048,
        fail = 2147500049,
        success = 2147500050,
    }
}
