namespace Obrinix.UITopWindow
{
    /// <summary>
    /// Five-way (arrow key) focus routing of the top window's panels: the direction from which a
    /// group of elements is reached, used as the group id of its ObrinixFocusElement entries.
    /// </summary>
    public class FiveWayRouter
    {
        public enum RouterDirection
        {
            down = 1,
            right = 3,
        }
    }

    /// <summary>
    /// Focus positions in the scene search bar; each entry is its own group, in tab order.
    /// </summary>
    public enum NotificationSubFocusPosition
    {
        ObrinixFocusSceneSearchList = 0,
        ObrinixFocusSceneSearchCloseBnt = 1,
    }

    /// <summary>
    /// Tab order of the current EPG panel: the shown programme list, then the channel mode box,
    /// the previous and next channel buttons and the close button.
    /// </summary>
    public enum ObrinixFocusControl
    {
        ObrinixEpgPanelList1 = 0,
        ObrinixEpgPanelButton = 1,
        ObrinixEpgPanelPreBtn = 2,
        ObrinixEpgPanelNextBtn = 3,
        ObrinixEpgPanelCloseBtn = 4,
    }

    /// <summary>
    /// Key areas of the top window's video mini-mode bar, in tab order from left to right; each
    /// area is its own focus group.
    /// </summary>
    public enum M_TOP_KeyArea
    {
        W_M_PLYVIDEO_BUTTON_PLAY = 0,
        W_M_PLYVIDEO_BUTTON_PLAY_NORMAL = 1,
        W_M_PLYVIDEO_BUTTON_CHAPTERPREV = 2,
        W_M_PLYVIDEO_BUTTON_CHAPTERNEXT = 3,
        W_M_PLYVIDEO_BUTTON_REWIND = 4,
        W_M_PLYVIDEO_BUTTON_FORWARD = 5,
        W_M_PLYVIDEO_SEEKBAR = 6,
        W_M_PLYVIDEO_BUTTON_VOLUME = 7,
    }
}
