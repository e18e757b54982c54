namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// 予約タイプ
    /// </summary>
    public enum RESERVETYPE
    {
        /// <summary>
        /// 登録
        /// </summary>
        ORDER_RESERVE = 0,

        /// <summary>
        /// 変更
        /// </summary>
        UPDATE_RESERVE = 1
    }
}
