namespace Obrinix.Common
{
    /// <summary>
    /// Values of a recording schedule entry as the set-top box's schedule service reports them.
    /// </summary>
    public static class RecordingScheduleEntry
    {
        /// <summary>
        /// RecordingSchedule.stbSyncStatus: 2 synced, 3 registering, 4 sent but the box's list
        /// failed (such entries become failure records).
        /// </summary>
        public enum STBSyncStatus
        {
            NotSync = 0,
            SendButListNG = 4,
            Copy = 5,
        }
    }
}
