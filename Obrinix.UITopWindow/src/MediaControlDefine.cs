/*
 * Declares the shared enums and delegate types used by the top-window media controls: cast play
 * states, control bar kinds, media kinds, menu item kinds, window-state button sources and the
 * result of switching broadcasting type. It also declares callback signatures for menu opening,
 * menu item clicks, index changes and header clicks. None of these members carries behaviour, and
 * every enum value comes from implicit numbering starting at 0.
 */
namespace Obrinix.UITopWindow
{
    using Obrinix.Presentation.ComDef;

    /// <summary>
    /// 投放到电视时的播放状态
    /// </summary>
    public enum BRAVIAPlayStatus
    {
        Normal,
        Connecting,
        OnCompletedConnecting,
        ConnectedSuccess,
        ConnectedFailed,
        /// <summary>
        /// NoConnecting has the same value as Normal (0), so the two compare equal. A switch cannot
        /// use both as separate case labels, and converting the value to text may give either name.
        /// </summary>
        NoConnecting = Normal,
    }

    /// <summary>
    /// 菜单打开时的事件代理
    /// </summary>
    public delegate void BraviaMenuOpened();

    /// <summary>
    /// 控制条菜单项点击的事件代理
    /// </summary>
    /// <param name="e"></param>
    /// <param name="pluginID"></param>
    public delegate void ControlBarMenuItemClickEventHandler(VideoAndTVMenuItemType e, PLUGINID pluginID);

    /// <summary>
    /// 控制条类型
    /// </summary>
    public enum ControlBarType
    {
        VideoControlBar,
        SceneSearchControlBar,
        VideoMiniModelControlBar,
        TvControlBar,
        EPGListControlBar,
        TvMiniModelControlBar,
        None,
    }

    /// <summary>
    /// 索引改变的事件代理
    /// </summary>
    /// <param name="id"></param>
    public delegate void IndexPropertyChangeEventHandler(int id);

    /// <summary>
    /// 菜单头点击的事件代理
    /// </summary>
    /// <param name="BRAVIADeviceId"></param>
    public delegate void LevelHeaderMenuClick(string BRAVIADeviceId);

    /// <summary>
    /// 播放的媒体类型
    /// </summary>
    public enum PlayMediaType
    {
        Video,
        TV,
        None,
    }

    /// <summary>
    /// 切换播放带的结果
    /// </summary>
    public enum SwitchBroadcastingTypeResult
    {
        Success,
        Fail_ChannelList_Null,
        Fail_ChannelList_Count_Zero,
    }

    /// <summary>
    /// 视频、TV菜单项类型
    /// </summary>
    public enum VideoAndTVMenuItemType
    {
        Menu,
        VideoSwitching,
        WideSwitching,
        VoiceSwitching,
        SubTitle,
        NicoNicoPlayer,
        ItemInfo,
        PlayList,
        None,
    }

    /// <summary>
    /// 窗口状态控制按钮名称
    /// </summary>
    public enum enWindowStateControlButtonName
    {
        MinButton,
        MaxButton,
        FullScreenButton,
        F11Key,
        PlayPanelDoubleClick,
        CloseButton,
        MiniModeButton,
    }
}
