using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Members are serialized by name through EnumMember, so renaming one changes the contract,
    /// while the order sets the numbers.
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
        /// <summary>
        /// The two CACHE_UPDATE values only refresh cached data and do not change what is shown.
        /// </summary>
        [EnumMember]
        TITLESERVICE_CACHE_UPDATE,//一般录制节目的元数据，重新缓存不对外展示
        [EnumMember]
        RECORDINGSCHEDULESERVICE_CACHE_UPDATE,//预约的元数据，重新缓存不对外展示
        /// <summary>
        /// The DEVICECHANGED values match the ALL_DEVICESERVICE_OFFLINE and NewDeviceAdd values in
        /// PLUGINID.
        /// </summary>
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
        OFFLINE_UPDATE
    }

    /// <summary>
    /// The name suffix (_Int or _String) gives the type of the property's value.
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
        Property_LiveStreamingStopReason_Int

    }
}
