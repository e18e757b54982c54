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
        WriteProtected,

        MediaNotInserted = NoDisc,

        BusyFinalizingDisc = 1000,

        BusyFormatting = 1001,

        BusyWritingDisc = 1002,

        // An idle drive after its selection (Obrinix.Data.Agent), the disc the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) reads as ContentSpace.
        Free = NoError,

        InsertedIntoDriveAndInitializedForSeeQVault = 1004,

        InsertedIntoDriveAndNotInitializedForSeeQVault = 1005,

        NoDevice = 1006,

        NotInitializedForSeeQVault = 1007,

        NotInsertedIntoDrive = 1008,

        RemovedDiscForSeeQVault = 1009,

        WritableWithOutDisc = 1010,
        // Names the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) uses: a disc with room to write (ContentSpace) or room after a
        // format (FormatSpace), one that is full, of the wrong kind or not writable.
        ContentSpace = NoError,
        FormatSpace = NeedFormat,
        WRONG_DISC = DiscNotSupported,
        NOT_WRITABLE_DISC = WriteProtected,
        FULL_DISC = 1011,
    }
}
