namespace Obrinix.Common
{
    /// <summary>
    /// 録画中フラグ(Record.recordingFlag の値: 0 = 録画中でない, 1 = 録画中)
    /// </summary>
    public enum RecordingFlag
    {
        /// <summary>
        /// 録画中でない
        /// </summary>
        OFF = 0,

        /// <summary>
        /// 録画中
        /// </summary>
        ON = 1,

        /// <summary>
        /// 録画中でない
        /// </summary>
        NotRecording = OFF,

        /// <summary>
        /// 録画中
        /// </summary>
        Recording = ON,
        EPG_RECORDING_STOPPED = OFF,
        RECORDING = ON,
    }
}
