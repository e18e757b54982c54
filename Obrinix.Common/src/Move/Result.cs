namespace Obrinix.Common.Move
{
    /// <summary>
    /// 結果
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// 未完了
        /// </summary>
        NotYet = 0,

        /// <summary>
        /// 未完了エラー
        /// </summary>
        Error = 1,

        /// <summary>
        /// 完了
        /// </summary>
        Done = 2
    }
}
