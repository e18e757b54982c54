namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// errorcode of the recorder's setting replies. The recorder's table is not among the files: a
    /// code shown with a numbered message (EAS_ERR_nnn) takes that number; the codes shown with
    /// no numbered message stand apart.
    /// </summary>
    public enum ResponseErrorCode
    {
        NO_ERROR = 0,
        INVALID_PARAMETER = 2,
        OUT_OF_PARAMETERRANGE = 3,
        PARAMETER_UNDECIDED = 4,
        PARAMETERSET_DISACCORDANCE = 5,
        NO_SCHIP = 6,
        UNKNOWNERROR = 8,
        METHOD_NOT_PERMITTED = 25,
        DEVICE_BUSY = 30,
        DEVICE_INVALID = 31,
        NO_AVAILABLE_HDD = 32,
        NO_REWRITE_SIGNAL = 33,
        UNAVAILABLE = 1001,
        PARENTAL_RATINGINFO_NOTGET = 1002,
    }

    /// <summary>
    /// Texts put into messages.
    /// </summary>
    public static class MessageConst
    {
        public const string VBCRLF = "\r\n";
    }

    /// <summary>
    /// errorcode of the CS board list start request (numbers as in ResponseErrorCode).
    /// </summary>
    public enum BoardListGetStartErr
    {
        TargetErrorWLANCommError = 2,
        TargetErrorNWConnectFaile = 3,
        TargetErrorOBRINIXConnectFaile = 4,
        TargetErrorOBRINIXNotConnect = 5,
        TargetErrorARTSDec = 6,
        GeneralError = 8,
        CmndErrorCannotDetectDataDecoder = 24,
        CmndErrorCommandAlreadyExecuted = 100,
    }

    /// <summary>
    /// errorcode of the CS board list request.
    /// </summary>
    public enum BoardListGetErr
    {
        TargetErrorWLANCommError = 2,
        TargetErrorNWConnectFaile = 3,
        TargetErrorOBRINIXConnectFaile = 4,
        TargetErrorOBRINIXNotConnect = 5,
        TargetErrorARTSDec = 6,
    }

    /// <summary>
    /// errorcode of the CS board message start request.
    /// </summary>
    public enum BoardMsgGetStartErr
    {
        TargetErrorWLANCommError = 2,
        TargetErrorNWConnectFaile = 3,
        TargetErrorOBRINIXConnectFaile = 4,
        TargetErrorOBRINIXNotConnect = 5,
        TargetErrorARTSDec = 6,
        GeneralError = 8,
        CmndErrorCannotDetectDataDecoder = 24,
        CmndErrorCommandAlreadyExecuted = 100,
    }

    /// <summary>
    /// errorcode of the CS board message request.
    /// </summary>
    public enum BoardMsgGetErr
    {
        TargetErrorWLANCommError = 2,
        TargetErrorNWConnectFaile = 3,
        TargetErrorOBRINIXConnectFaile = 4,
        TargetErrorOBRINIXNotConnect = 5,
        TargetErrorARTSDec = 6,
    }

    /// <summary>
    /// status of InitializeProgressGet (see InitializeProgressGetResponse.status).
    /// </summary>
    public enum InitializeProgressStatus
    {
        EXECUTING = 1,
        COMPLETE = 2,
        ERROR = 3,
    }

    /// <summary>
    /// status of InternalHDDInitializeProgressGet (see InternalHDDInitializeProgressGetResponse.status):
    /// AUTHORIZE_ERROR is the documented abnormal end; BCAS_NOT_FOUND is not documented and
    /// stands apart.
    /// </summary>
    public enum InternalHDDInitializeProgressStatus
    {
        EXECUTING = 1,
        COMPLETE = 2,
        AUTHORIZE_ERROR = 1001,
        BCAS_NOT_FOUND = 1003,
    }
}
