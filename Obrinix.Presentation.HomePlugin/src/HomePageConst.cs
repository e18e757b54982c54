using System.Collections.Generic;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// 所有弹出EPG详细界面的类型，以此为区分
    /// </summary>
    public enum Optype
    { 
        /// <summary>
        /// The popup kinds take their implicit values from their order, so CurrentEPG is 0 and also
        /// the default of an unset Optype field. Inserting or reordering members changes any value
        /// stored or compared as a number. DelegateForGetOPFlag, DelegateForSetOPFlag and
        /// DelegateForSendClosedMessage all carry these values, so one list serves both setting the
        /// flag and reporting a close.
        /// </summary>
        CurrentEPG,
        /// <summary>
        /// AttionEPG is the kind used when a popup comes from the Home "Attion" area, which
        /// DelegateForPopEPG also serves.
        /// </summary>
        AttionEPG,
        VideoList,
        /// <summary>
        /// SearchEPG is last, with value 3. A new kind added after it keeps the existing values
        /// unchanged. A cast from an integer outside 0 to 3 still compiles and yields an unnamed
        /// Optype.
        /// </summary>
        SearchEPG
        
    }

    /// <summary>
    /// Home界面中Media导航上的三个按钮状态
    /// </summary>
    public enum ButtonStatus
    {
        /// <summary>
        /// PlayButton is 0, so a ButtonStatus field that is never assigned reads as the play state.
        /// Code that relies on this default breaks if another member is placed first.
        /// </summary>
        PlayButton,
        ReserveButton,
        /// <summary>
        /// The three states follow the three Media navigation buttons in order. Adding a member
        /// means every switch over ButtonStatus must handle it, since nothing in the enum limits
        /// values to these three.
        /// </summary>
        ProgramInfoButton
    }

    /// <summary>
    /// 播放、预约或停止播放（提示开始）过一个EPG时
    /// </summary>
    /// <param name="item">EPG数据项</param>
    public delegate void DelegateForSetIsNew(Obrinix.Presentation.ComDef.EPGItem item);

    /// <summary>
    /// 判断是否正在播放或预约数据项
    /// </summary>
    /// <param name="item">EPG数据项</param>
    public delegate bool DelegateForJudgeIsPlaying(Obrinix.Presentation.ComDef.EPGItem item);

    /// <summary>
    /// 返回当前弹出EPG详细界面的类型
    /// </summary>
    public delegate Optype DelegateForGetOPFlag();

    /// <summary>
    /// 设置搜索项
    /// </summary>
    /// <param name="searchId">搜索项的枚举值</param>
    public delegate void DelegateForSetIsMySearch(Obrinix.Presentation.ComDef.AppSetMySearchRecordEnum searchId);

    /// <summary>
    /// 返回PopEPG详细界面的比较器
    /// </summary>
    public delegate IComparer<Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem.NetEPGItem> DelegateForGetPopCompare();

    /// <summary>
    /// 搜索本地数据库，并输出搜索结果
    /// </summary>
    /// <param name="keywords">搜索关键词</param>
    /// <param name="type">广播类型</param>
    public delegate void DelegateForGuide(string keywords, Obrinix.Common.BroadcastingType type);

    /// <summary>
    /// 修改Navi的搜索框上的关键词
    /// </summary>
    /// <param name="keywords">搜索关键词</param>
    public delegate void DelegateForKeyWord(string keywords);

    /// <summary>
    /// 修改Navi的搜索框上的关键词并确定搜索范围
    /// </summary>
    /// <param name="keywords">搜索关键词</param>
    /// <param name="id">搜索范围</param>
    public delegate void DelegateForKeyWordAndPluginId(string keywords, Obrinix.Presentation.ComDef.PLUGINID id);

    /// <summary>
    /// 点击当前节目的某个EPG后，输出EPG详细界面
    /// </summary>
    /// <param name="currentEPG">当前节目的EPG数据项</param>
    /// <param name="broadcastingType">广播类型</param>
    public delegate void DelegateForCurrentEPG(Obrinix.Presentation.ComDef.HomeCurrentEPG currentEPG, Obrinix.Common.BroadcastingType broadcastingType);

    /// <summary>
    /// 点击当前节目的Program Info时，输出EPG详细介绍界面
    /// </summary>
    public delegate void DelegateForCurrentEPGInfo(Obrinix.Presentation.ComDef.HomeCurrentEPG currentEPG);

    /// <summary>
    /// 删除一个存储空间盘
    /// </summary>
    public delegate void DelegateForDeleteDevice(string dsID);

    /// <summary>
    /// 点击“Detail”或“ShowMore"切换到EPG详细界面
    /// </summary>
    /// <param name="type">广播类型</param>
    public delegate void DelegateForEPGDetail(Obrinix.Common.BroadcastingType type);

    /// <summary>
    /// 鼠标移动到当前节目的某个EPG卡片上，更新其背景色
    /// </summary>
    public delegate void DelegateForExploreChangeGenerColor(Obrinix.Presentation.ComDef.EPGSearchItem epgUIItem);

    /// <summary>
    /// Home界面“MyRecords”的“推荐”时，输出EPG详细介绍界面
    /// </summary>
    /// <param name="popEPG">点击的数据项</param>
    /// <param name="broadcastingType">广播类型</param>
    public delegate void DelegateForMySearchEPG(Obrinix.Presentation.ComDef.EPGSearchItem popEPG, Obrinix.Common.BroadcastingType broadcastingType);

    /// <summary>
    /// Home界面“MyRecords”的某个检索条件包含的EPG数目减少
    /// </summary>
    public delegate void DelegateForMySearchMessage(Obrinix.Presentation.ComDef.HomeSingleMySearch singMySearch);

    /// <summary>
    /// 点击Home界面的“Attion”或第三类eventupdate时，输出EPG详细介绍界面
    /// </summary>
    /// <param name="popEPG">点击的数据项</param>
    /// <param name="broadcastingType">广播类型</param>
    public delegate void DelegateForPopEPG(Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem.NetEPGItem popEPG, Obrinix.Common.BroadcastingType broadcastingType);

    /// <summary>
    /// 鼠标移动到Home界面推荐EPG卡片或者第三类eventupdate推荐EPG卡片时，更新其背景色
    /// </summary>
    public delegate void DelegateForPopEPGChangeGenerColor(Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem.NetEPGItem popEPG);

    /// <summary>
    /// 取消播放录制项
    /// </summary>
    /// <param name="record">录制项</param>
    /// <param name="broadcastingType">广播类型</param>
    public delegate void DelegateForUnPlay(Obrinix.Presentation.ComDef.ObrinixRecord record, Obrinix.Common.BroadcastingType broadcastingType);

    /// <summary>
    /// 点击某个Plugin后，当前界面可见
    /// </summary>
    public delegate void DelegateForNoParameter();

    /// <summary>
    /// 传入int值
    /// </summary>
    public delegate void DelegateForOneIntParameter(int index);

    /// <summary>
    /// Home界面“Media”显示12小时或24小时的图标闪烁效果
    /// </summary>
    public delegate void DelegateForAlertIconClick(string deviceId);

    /// <summary>
    /// 发送关闭消息
    /// </summary>
    /// <param name="type">弹出EPG详细界面的类型</param>
    public delegate void DelegateForSendClosedMessage(Optype type);

    /// <summary>
    /// 恢复Plugin和Navi的动画
    /// </summary>
    public delegate void DelegateForRecoverPluginAndNaviAnimation();

    /// <summary>
    /// 连接电视或者电视断开时，隐藏或显示HomeDevice的三个按钮
    /// </summary>
    public delegate void DelegateForRefreshHomeDeviceList(string deviceId, bool selectionChanged);

    /// <summary>
    /// 更新预约
    /// </summary>
    public delegate void DelegateForUpdateSchedule(bool isUpdateSchedule);

    /// <summary>
    /// 设置当前弹出EPG详细界面的类型
    /// </summary>
    /// <param name="type">弹出EPG详细界面的类型</param>
    public delegate void DelegateForSetOPFlag(Optype type);
}
