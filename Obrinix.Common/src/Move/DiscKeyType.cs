namespace Obrinix.Common.Move
{
    /// <summary>
    /// DISC鍵の種別
    /// </summary>
    public enum DiscKeyType
    {
        /// <summary>
        /// AACS
        /// </summary>
        AACS,

        /// <summary>
        /// CPRM
        /// </summary>
        CPRM,

        /// <summary>
        /// NSM
        /// </summary>
        NSM,

        SqVdiskKey = NSM,

        Manage = 1000,

        DVXQ1 = 1001,

        SBMC = 1002,
    }
}
