namespace Obrinix.Presentation.ScheduleDialog
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Resources;
    using System.Windows.Threading;

    /// <summary>
    /// The delegate for no parameter.
    /// </summary>
    public delegate void DelegateForNoParameter();

    /// <summary>
    /// The delegate for parameter.
    /// </summary>
    /// <param name="recordingSchedule">
    /// The recording schedule.
    /// </param>
    public delegate void DelegateForParameter(Common.RecordingSchedule recordingSchedule);

    /// <summary>
    /// The delegate for parameter video.
    /// </summary>
    /// <param name="record">
    /// The record.
    /// </param>
    public delegate void DelegateForParameterVideo(List<ComDef.ObrinixRecord> record);

    /// <summary>
    /// The delegate for delete video.
    /// </summary>
    /// <param name="record">
    /// The record.
    /// </param>
    public delegate void DelegateForDeleteVideo(List<ComDef.ObrinixRecord> record);

    /// <summary>
    /// The delegate for string parameter.
    /// </summary>
    /// <param name="keyword">
    /// The keyword.
    /// </param>
    public delegate void DelegateForStringParameter(string keyword);

    /// <summary>
    /// The delegate set record focus.
    /// </summary>
    /// <param name="listview">
    /// The listview.
    /// </param>
    public delegate void DelegateSetRecordFocus(ListView listview);

    /// <summary>
    /// The delegate for error parameter.
    /// </summary>
    /// <param name="error">
    /// The error.
    /// </param>
    public delegate void DelegateForErrorParameter(Common.AsyncEventWithNoDataArgs error);

    /// <summary>
    /// The deletemark.
    /// </summary>
    public enum DELETEMARK
    {
        /// <summary>
        /// The normaldelete.
        /// </summary>
        NORMALDELETE = 0,

        /// <summary>
        /// The modifydelete.
        /// </summary>
        MODIFYDELETE = 1
    }

    /// <summary>
    /// The messagereturn.
    /// </summary>
    public enum MessageReturn
    {
        /// <summary>
        /// The btn_ yes.
        /// </summary>
        Btn_Yes,

        /// <summary>
        /// The btn_ no.
        /// </summary>
        Btn_No,

        /// <summary>
        /// The btn_ stop.
        /// </summary>
        Btn_Stop,

        /// <summary>
        /// The btn_ none.
        /// </summary>
        Btn_None,

        /// <summary>
        /// The invalid.
        /// </summary>
        Invalid,

        // Names other parts use for the same results: the OK/Yes button gives Btn_Yes, Cancel/No gives Btn_No.
        OK = Btn_Yes,
        Ok = Btn_Yes,
        Mbok = Btn_Yes,
        YES = Btn_Yes,
        IdYes = Btn_Yes,
        No = Btn_No,
        Cancel = Btn_No
    }

    /// <summary>
    /// The dialog type.
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// The warning.
        /// </summary>
        Warning,

        /// <summary>
        /// The warning yes.
        /// </summary>
        WarningYes,

        /// <summary>
        /// The warning yes default cancel.
        /// </summary>
        WarningYesDefaultCancel,

        /// <summary>
        /// The warning no animation.
        /// </summary>
        WarningNoAnimation,

        /// <summary>
        /// The warning no end background.
        /// </summary>
        WarningNoEndBackground,

        /// <summary>
        /// The warning for bdd vd.
        /// </summary>
        WarningForBDDVD,

        /// <summary>
        /// The warning for try again.
        /// </summary>
        WarningForTryAgain,

        /// <summary>
        /// The error.
        /// </summary>
        Error,

        /// <summary>
        /// The infomation.
        /// </summary>
        Infomation,

        /// <summary>
        /// The infomation no end background.
        /// </summary>
        InfomationNoEndBackground,

        // Names other parts use: one OK button (Infomation), OK and Cancel (Warning), Yes and No (WarningYes).
        OK = Infomation,
        Ok = Infomation,
        Normal = Infomation,
        MessageBox = Infomation,
        ONLYONEBUTTON = Infomation,
        DLGTYPE_CLOSE = Infomation,
        DeviceNotRegisterWarning = Infomation,
        OKCancel = Warning,
        OkCancel = Warning,
        CANCELOK = Warning,
        WARNING = Warning,
        YesNo = WarningYes,
        QUESTION = WarningYes,
        Delete = WarningYes,
        ERROR = Error,
        Retry_Cancel = WarningForTryAgain
    }

    /// <summary>
    /// The icon type.
    /// </summary>
    public enum IconType
    {
        /// <summary>
        /// The error.
        /// </summary>
        Error,

        /// <summary>
        /// The warning.
        /// </summary>
        Warning,

        /// <summary>
        /// The warning no default.
        /// </summary>
        WarningNoDefault,

        /// <summary>
        /// The none.
        /// </summary>
        None,

        // Names other parts use for the icons above
        Warn = Warning,
        WARNING = Warning,
        Exclamation = Warning,
        ERROR = Error,
        NONE = None,

        Information = 4,
        Info = Information,
        INFO = Information,
        INFORMATION = Information,
        IconInformation = Information,
        Msginformation = Information,
        Notice = 5,
        Question = 6,
        Sorry = 7,
        DeviceOffline = 8,
        Do = 9
    }
}
