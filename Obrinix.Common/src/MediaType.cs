namespace Obrinix.Common
{
    /// <summary>
    /// 番組の種別
    /// </summary>
    public enum MediaType
    {
        /// <summary>
        /// テレビ番組
        /// </summary>
        TV = 1,

        /// <summary>
        /// ラジオ番組(将来拡張に備えて用意)
        /// </summary>
        RADIO = 2,

        /// <summary>
        /// データ放送(将来拡張に備えて用意)
        /// </summary>
        DATA = 3,
    }
}
