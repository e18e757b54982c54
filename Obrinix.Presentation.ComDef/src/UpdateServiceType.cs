/*
 * Lists update and device-event kinds in UPDATESERVICE and device status properties in
 * StatusPropertyType as shared numeric codes. Many of the later names are aliases that reuse an
 * earlier member's value. The remaining added names take fixed numbers that continue after the
 * implicitly numbered members.
 */
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Members up to OFFLINE_UPDATE get implicit values counting from 0, so NORMAL_UPDATE_GUIDE is
    /// 27 and OFFLINE_UPDATE is 30. Inserting or reordering any of them shifts every later number
    /// and breaks values already stored or sent.
    /// </summary>
    public enum UPDATESERVICE
    {
        [EnumMember]
        NORMAL_UPDATE = 0,           //一般情况
        [EnumMember]
        CHANNELLOGOSERVICE_UPDATE,  //频道图标
        [EnumMember]
        RECORDINGSCHEDULESERVICE_UPDATE,//预约
        [EnumMember]
        TITLESERVICE_UPDATE,  //一般录制节目
        [EnumMember]
        FAILRECORDINGSERVICE_UPDATE,
        [EnumMember]
        CHANNELSERVICE_UPDATE,
        [EnumMember]
        TITLESERVICE_CACHE_UPDATE,//一般录制节目的元数据，重新缓存不对外展示
        [EnumMember]
        RECORDINGSCHEDULESERVICE_CACHE_UPDATE,//预约的元数据，重新缓存不对外展示
        [EnumMember]
        DEVICECHANGED_ALLDEVICE_OFFLINE,
        [EnumMember]
        DEVICECHANGED_NEWDEVICE_UPDATE,
        [EnumMember]  
        EVENT_REQUESTERROR_OCCURED,
        [EnumMember]
        EVENT_REQUEST_TIMEOUT,
        [EnumMember]
        EVENT_REQUEST_REGRESS,
        [EnumMember]                                        
        EVENT_EMMMAIL_CHANGED,
        [EnumMember]
        EVENT_CAMSG_CHANGED,
        [EnumMember]
        EVENT_SIGNALSTRENGTH_BAD,
        [EnumMember]
        EVENT_SIGNALSTRENGTH_ZERO,
        [EnumMember]
        EVENT_SIGNALSTRENGTH_RECOVERY,
        [EnumMember]
        EVENT_SIGNALSTATUS_RECOVERY,
        [EnumMember]                                        
        EVENT_ECMLASTRESPONSECODE_ERROR,
        [EnumMember]
        EVENT_BCASCARDINSERT_CHANGED,
        [EnumMember]
        EVENT_THRMINBERFORE_RECORDING,
        [EnumMember]                                        
        EVENT_RECORD_START,
        [EnumMember]
        EVENT_RECORD_END,
        [EnumMember]
        EVENT_RECORD_INTERRUPT,
        [EnumMember]
        EVENT_EXTERNALHDDSTATUS_CHANGED,
        [EnumMember]
        MANUAL_UPDATE,
        [EnumMember]
        NORMAL_UPDATE_GUIDE,
        [EnumMember]
        MANUAL_UPDATE_GUIDE,
        [EnumMember]
        MAINDEVICE_CHANGED,
        [EnumMember]
        OFFLINE_UPDATE,
        /// <summary>
        /// Explicit numbers resume at 31, right after OFFLINE_UPDATE. Because aliases still use up
        /// a slot in the running count, 32, 35, 38, 48, 56 and 60 belong to no member, and casting
        /// them gives an unnamed value.
        /// </summary>
        ClearAllMessages = 31,
        /// <summary>
        /// An alias like this shares the value of the member it names. A switch therefore can't
        /// have case labels for both names, and ToString on the value may return either name.
        /// </summary>
        EVENT_3MINBERFORE_RECORDING = EVENT_THRMINBERFORE_RECORDING,
        EVENT_CONNECT_CLOSE = 33,
        EVENT_CONNECT_OPEN = 34,
        EXTERNALHDDSTATUE_UPDATE = EVENT_EXTERNALHDDSTATUS_CHANGED,
        GET_DEVICE_CH = 36,
        GET_GBLOCK_CHARASSIGN = 37,
        GET_SCH_CH = CHANNELSERVICE_UPDATE,
        GET_STREAM_STATUS = 39,
        HOMEDEVICELIST_UPDATE = 40,
        HOMEDEVICEOFFLINE_UPDATE = 41,
        HOMEDEVICEONLINE_UPDATE = 42,
        HistoryNotify = 43,
        HistoryPopup = 44,
        MAIN_DEVICE_CHANGED = MAINDEVICE_CHANGED,
        RemoteToKB_ITEM_UPDATE = 45,
        RemoteToKB_SELECT_UPDATE = 46,
        RemovePopupMessage = 47,
        TITLESERVICE = TITLESERVICE_UPDATE,
        TvPlayChannelChanged = 49,
        TvProgramChanged = 50,
        TvReservationChanged = 51,
        UPDATE_DEVICE_DATA = 52,
        UP_ALERTMMESSAGE = 53,
        UP_ALL = 54,
        UP_AUTORESERVATRON = 55,
        UP_CH_LOGO = CHANNELLOGOSERVICE_UPDATE,
        UP_GBLOCKING = 57,
        UP_LIVENOSIGNAL = 58,
        UP_MESSAGE = 59,
        UP_RESERVATION = RECORDINGSCHEDULESERVICE_UPDATE,
        UP_VIDEONOSIGNAL = 61,
        VNTSRV_LOCAL_RECORDED = 62,
    }

    /// <summary>
    /// Properties 0 to 12 are numbered implicitly in list order, and BoxDiskFullStatus continues at
    /// 13. RECSTARTED and V_REC_ID both equal Property_TvTimerInfoNowID_String (6), so a check for
    /// any one of these names also matches the others.
    /// </summary>
    public enum StatusPropertyType
    {
        Property_None = 0,
        Property_ErrorCode_Int,//DVR机设备故障
        Property_PowerStatus_Int,//DVR机起动状态
        Property_TuningStatus_Int,//调谐状态
        Property_BCASCardInsertStatus_Int,//数字CARD卡的插拔状态
        Property_ExternalHDDStatus_Int,//外接硬盘状态       
        Property_TvTimerInfoNowID_String,//NOW，NEXT数据状态
        Property_TvTimerInfoNextID_String,
        Property_TsSignalStatus_Int,//信号状态
        Property_TunerLockStatus_Int,//信号状态
        Property_SignalStrengthStatus_Int,//信号强度状态
        Property_ECMLastResponseCodeSw_Int,//CA状态
        Property_LiveStreamingStopReason_Int,
        BoxDiskFullStatus = 13,
        CurrentPartnerStatus = 14,
        IsValidRaccessConnection = 15,
        RECSTARTED = Property_TvTimerInfoNowID_String,
        TunerStatus = Property_TuningStatus_Int,
        TuningLockStatus = Property_TunerLockStatus_Int,
        // The id of the reservation recording now, which the box status reports as the current timer.
        V_REC_ID = Property_TvTimerInfoNowID_String,
    }
}
