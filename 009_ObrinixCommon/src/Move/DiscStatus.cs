namespace Obrinix.Common.Move
{
    /// <summary>
    /// ディスクの状態のエラー
    /// </summary>
    public enum DiscStatus
    {
        /// <summary>
        /// エラーがない状態
        /// </summary>
        NoError,

        /// <summary>
        /// 対応していないディスクが入っている状態
        /// </summary>
        DiscNotSupported,

        /// <summary>
        /// ディスクが不良な場合（認識されない）
        /// </summary>
        DiscIsBad,

        /// <summary>
        /// ディスクがない場合
        /// </summary>
        NoDisc,

        /// <summary>
        /// フォーマットが必要な場合
        /// </summary>
        NeedFormat,

        /// <summary>
        /// 入っているディスクのライトプロテクトがかかっている場合
        /// </summary>
        WriteProtected
    }
}
