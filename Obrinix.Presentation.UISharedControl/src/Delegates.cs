using System.Windows.Controls;
using System.Windows;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 清除已经显示过的OSD信息
    /// </summary>
    public delegate void ClearLastOSDMsg();
    /// <summary>
    /// 窗口显示状态
    /// </summary>
    public enum WindowAction
    {
        ShowWindow = 0x00,
        CloseWindow,
        Show = ShowWindow,
        DIALOG_STARTUP = ShowWindow,
        Hide = CloseWindow,
        Close = CloseWindow,
        close = CloseWindow,
        Disappear = CloseWindow
    }

    /// <summary>
    /// 滚动方向
    /// </summary>
    public enum ScrollDirection
    {
        /// <summary>
        /// 向左
        /// </summary>
        Left = 0x00,
        /// <summary>
        /// 向右
        /// </summary>
        Right,
        /// <summary>
        /// 向上
        /// </summary>
        Up,
        /// <summary>
        /// 向下
        /// </summary>
        Down
    }

    /// <summary>
    /// The count says how many items to move in the given direction.
    /// </summary>
    public delegate void ActionWithTwoParameters(ScrollDirection direction, int moveItemsCount);


    /// <summary>
    /// Only Bits has an explicit value (0); the others follow in declaration order, so reordering
    /// changes their numbers.
    /// </summary>
    public  enum TimeType
    {
        /// <summary>
        /// 按位
        /// </summary>
        Bits =0x00,
        /// <summary>
        /// 时间格式 十位数
        /// </summary>
        Ten,
        /// <summary>
        /// 时时间格式
        /// </summary>
        Hour,
        /// <summary>
        /// 分时间格式
        /// </summary>
        Minute,
        /// <summary>
        /// 秒时间格式
        /// </summary>
        Second
    }

    public enum PROGRESSTYPE
    {
        /// <summary>
        /// NONE is the default value (0) of any unset field of this type.
        /// </summary>
        NONE,
        RECORD,
        RECORDINGSCHEDULE,
        FAILEDRECORD,
        CREATESCHEDULE,
        HDDMOVE,
        BDDVDMOVE,
        SCHEDULE = CREATESCHEDULE,
        DELETE = 7,
        EXPORT_DELETE = 8,
        MOVE = 9,
        MOVE_READY = 10
    }

    public enum ActionType
    {
        /// <summary>
        /// Numeric values follow declaration order from 0; inserting a member shifts every later
        /// value.
        /// </summary>
        DoCloseBackground = 0x00,
        NoCloseBackground,
        NoBackground,
        Dfault = DoCloseBackground,
        Default = DoCloseBackground,
        // Names the dialogs of Obrinix.Presentation.BDDVDMovePlugin, Obrinix.Presentation.HDDMovePlugin and Obrinix.Presentation pass. A dialog that opens and closes under one
        // name dims the background and restores it; the close name of a dialog that opens under
        // another one leaves the background to the dialog that stays or follows (as
        // EditScheduleDLG's close with isCloseBg false and HDDMovePluginView's close on start).
        Open = DoCloseBackground,
        INIT = DoCloseBackground,
        DIALOG_OK = DoCloseBackground,
        Closed = DoCloseBackground,
        Cancel = DoCloseBackground,
        ActiveAbort = DoCloseBackground,
        CANCELEXIT = DoCloseBackground,
        None = DoCloseBackground,
        NONE = DoCloseBackground,
        ESCAPEEXIT = DoCloseBackground,
        HIDE = DoCloseBackground,
        ShowDialog = DoCloseBackground,
        SHOW = DoCloseBackground,
        fadeIn = DoCloseBackground,
        Ok = DoCloseBackground,
        End = DoCloseBackground,
        Close = DoCloseBackground,
        Fade = DoCloseBackground,
        Dialog = DoCloseBackground,
        opacity = DoCloseBackground,
        CLOSE = NoCloseBackground,
        Hide = NoCloseBackground,
        No = NoCloseBackground,
        AbbortAtinit = NoCloseBackground,
        IGNOREEXIT = NoCloseBackground,
        Export = NoCloseBackground,
        scale = NoCloseBackground
    }
}
