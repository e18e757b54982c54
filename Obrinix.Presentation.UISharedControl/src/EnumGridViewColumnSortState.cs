namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 排序状态
    /// </summary>
    public  enum EnumGridViewColumnSortState
    {
        /// <summary>
        /// 升序
        /// </summary>
        Ascending,
        /// <summary>
        /// 降序
        /// </summary>
        Descending,
        ASC = Ascending
    }
}
