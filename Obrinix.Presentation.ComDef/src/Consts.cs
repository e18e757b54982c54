using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Values of the recorder's schedule and title fields that ScheduleEditor compares and sets.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Recording quality of a reservation (quality field). The ATxxx values are the
        /// QualityMode numbers; BD is the recorded-as-broadcast quality (QualityMode.DR).
        /// </summary>
        public enum Quality
        {
            BD = QualityMode.DR,
            SHD = QualityMode.Three,
            AT210 = QualityMode.XR,
            AT220 = QualityMode.XSR,
            AT230 = QualityMode.SR,
            AT240 = QualityMode.LSR,
            AT250 = QualityMode.LR,
            AT260 = QualityMode.ER,
            AT270 = QualityMode.EER
        }

        /// <summary>
        /// recordingFlag of a schedule: 1 while it is recording (as EpgItemStatusManager reads it).
        /// </summary>
        public enum RecordingFlag
        {
            Doing = 1
        }

        /// <summary>
        /// Number of titles fetched from the recorder after a reservation change (the dialogs'
        /// ScheduleEditor asks for 10).
        /// </summary>
        public enum GetListType : uint
        {
            TitleServerConnect = 10
        }
    }

    /// <summary>
    /// broadcastingType values of titles by recording state, for the video list sort.
    /// </summary>
    public static class OBRINIXConst
    {
        public enum BcasTypeConstants
        {
            BCAS_TYPE_RECORDING = 200,
            BCAS_TYPE_RECORDED_NOT_ENCRYPTED = 201,
            BCAS_TYPE_RECORDED_ENCRYPTED = 202
        }
    }

    /// <summary>
    /// broadcastingType values of the vision (VR) titles that the channel group sort orders
    /// after the other types.
    /// </summary>
    public static class GlobalDefinition
    {
        public static class VideoBroadcastDef
        {
            public enum Broadcast_Type
            {
                BROADCASTING_TYPE_OUT_VISION = 300,
                BROADCASTING_TYPE_IN_VISION_TOKYO_VR = 301,
                BROADCASTING_TYPE_OUT_VISION_TEST = 302
            }
        }
    }
}
