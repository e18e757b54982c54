using System;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.SpecialPlugin
{
    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order, so reordering them or
    /// inserting a member before another changes the number behind any value already cast to int or
    /// stored.
    /// </summary>
    public enum Optype
    {
        currentEPG,
        attionEPG,
        /// <summary>
        /// Adding new members after this one keeps the existing numeric values unchanged.
        /// </summary>
        videoList
    }


    #region Delegate

    #region EPGHomeControl
    /// <summary>
    /// 高亮显示回调
    /// </summary>
    public delegate void DelegateForCurrentEPGInfo(HomeCurrentEPG currentEPG);

    /// <summary>
    /// Shared callback for signals that carry no data, so any void method without parameters can be
    /// attached.
    /// </summary>
    public delegate void DelegateForNoParameter();
    #endregion

    #region VideoListControl
    /// <summary>
    /// 录像查看
    /// </summary>
    public delegate void DelegateForVideo(Record currentVideo);
    #endregion

    #region EPGPlugin
    /// <summary>
    /// 添加或获取节目单信息
    /// </summary>
    public delegate void DelegateForGetDetail(BroadcastingType type, int serviceid);
    /// <summary>
    /// 更新预约
    /// </summary>
    public delegate void DelegateForUpdateSchedule(bool isUpdateSchedule);
    /// <summary>
    /// 打开节目单
    /// </summary>
    public delegate void DelegateForEPGDetail(BroadcastingType type);
    /// <summary>
    /// 向播放器发送播放节目
    /// </summary>
    public delegate void DelegateForTVPlay(ChannelItem currentEPG);
    /// <summary>
    /// 退出节目单前解绑播放器状态
    /// </summary>
    public delegate void DelegateForNotifyCondition(PlaybackCondition condition);
    /// <summary>
    /// 更新播放器状态
    /// </summary>
    public delegate void DelegateForUpdatePlayStatus(PlaybackStatus status);

    #endregion
    /// <summary>
    /// 关键字查询回调
    /// </summary>
    public delegate void DelegateForKeyWord(string keywords);
    /// <summary>
    /// 查询回调 
    /// </summary>
    public delegate void DelegateForGuide(string keywords, BroadcastingType type);

    #region EventDetail
    /// <summary>
    /// 关闭当前节目详情
    /// </summary>
    public delegate void DelegateForDetail(EPGItem currentEPG);
    #endregion
    #region EPGGuideControl
    /// <summary>
    /// 颜色条位置回调
    /// </summary>
    public delegate void DelegateForMoveLine(double value);
    #endregion
    /// <summary>
    /// 显示错误信息回调
    /// </summary>
    public delegate void DelegateForShowErrorInfo();
    /// <summary>
    /// 显示提示框
    /// </summary>
    public delegate void DelegateForShowDialog(String msg);
    #endregion
}
