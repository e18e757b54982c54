using System;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.AppSettingPlugin
{
  /// <summary>
  /// 页接口定义
  /// </summary>
  public interface IAppSettingSheet
  {
    /// <summary>
    /// 获取或页ID
    /// </summary>        
    int SheetID { get; }

    /// <summary>
    /// 获取或设置页名称
    /// </summary>        
    string SheetName { get; }

    /// <summary>
    /// 获取页控件
    /// </summary>       
    System.Windows.Controls.UserControl Control { get; }

    /// <summary>
    /// 保存
    /// </summary>
    void Save();

    /// <summary>
    /// 获取或设置整体页的ViewModel
    /// </summary>
    AppSettingViewModel ViewMode { get; set; }

    /// <summary>
    /// 获取或设置Window的Owner
    /// </summary>
    System.Windows.Window OwnerWnd { get; set; }

    /// <summary>
    /// 必须调用该方法保证统一数据源，即只去后台的config数据(同时对于非界面的变量，也需要刷新进来)
    /// </summary>
    void PrepareData();

    /// <summary>
    /// 发现n个页是否其之下的图标个数为0 用于删除整个页
    /// </summary>
    bool JudgeWhetherItemCountZero();

    /// <summary>
    /// 恢复成初始值
    /// </summary>
    void UndoDefaultValueModified();

    /// <summary>
    /// 卸载掉自己注册的事件
    /// </summary>
    void UnRegisterSheetEvent();

    /// <summary>
    /// 当页的值被修改后产生的事件
    /// </summary>
    event EventHandler<AsyncEventWithNoDataArgs> SheetValueModified;

    /// <summary>
    /// 当页回复成初始值后通知
    /// </summary>
    event EventHandler<AsyncEventWithNoDataArgs> SheetValueNotModified;
  }
}
