namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Describes the current status of a Video.
    /// </summary>
    public enum ObrinixRecordState
    {
        /// <summary>
        /// The video is ready to be played.
        /// </summary>
        Ready                         = 0x00,
        /// <summary>
        /// This video is on a offline disk and is not mounted, it must be mounted before using it.
        /// </summary>
        Offline                       = 0x01,
        /// <summary>
        /// The video is currently in a non-ready state and not available.
        /// </summary>
        NotReady                      = 0x02,
        /// <summary>
        /// The video is currently in a non-ready state and moving back the VRMacrovision
        /// reserved area space. The video may be available as it may have been partially
        /// reconstructed.
        /// </summary>
        NotReadyMoveback              = 0x03,
        /// <summary>
        /// Values from 0x04 onward are refusals: 0x04 to 0x06 block playback and 0x07 to 0x0A block
        /// moving.
        /// </summary>
        CantPlayNotSupportVideo       = 0x04,
        CantPlayExternalInput         = 0x05,
        CantPlayRecordingVideo        = 0x06,
        CantMoveHasntMoveRes          = 0x07,//不可保护：所有节目都不支持保护
        CantMoveExternalInput         = 0x08,
        CantMoveRecordingVideo        = 0x09,
        CantMoveNotSupportDevice      = 0x0A, //不可保护：全部是网上的节目
        CANPLAYCOMPLETE = Ready,
        CanPlay = Ready,
        EXTINPUT_EXPORT = CantMoveExternalInput,
        EXTINPUT_PLAYBACK = CantPlayExternalInput,
        NOMOVING_EXPORT = CantMoveHasntMoveRes,
        NO_PREPARATION = NotReady,
        NO_SUPPORT_EXPORT = CantMoveNotSupportDevice,
        NO_SUPPORT_PLAYBACK = CantPlayNotSupportVideo,
        NULL = 19,
        SWITCHING_TO_EXPORT = 20,
        SWITCHING_TO_PLAYBACK = 21,
        TIMESHIFT_PLAYBACK = CantPlayRecordingVideo,
    }
}
