/*
 * Result codes for device calls; S_OK, S_FALSE and E_FAIL follow the COM HRESULT values, and many
 * alias names map onto them.
 */
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// The uint base stores E_FAIL and the codes above int.MaxValue without negative numbers.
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
        CE_FAIL = E_FAIL,
        CE_OK = S_OK,
        DEFVNTERR_E_FAIL = E_FAIL,
        DEFVNTERR_OK = S_OK,
        NODEIVECIEDNOTFOUND = 2147500042,
        NOERR = S_OK,
        OBRINIX_E_OK = S_OK,
        OBRINIX_E_TRANSACTION_FAIL = 2147500045,
        OBRINIX_NO_ERROR = S_OK,
        OK = S_OK,
        SUCCEED = S_OK,
        fail = E_FAIL,
        success = S_OK,
    }
}
