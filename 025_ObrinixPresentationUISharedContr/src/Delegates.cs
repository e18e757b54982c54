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
        Hide = CloseWindow,
        Close = CloseWindow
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
        BDDVDMOVE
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
        Default = DoCloseBackground
    }
}
