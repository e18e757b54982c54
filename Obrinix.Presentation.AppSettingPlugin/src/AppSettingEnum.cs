namespace Obrinix.Presentation.AppSettingPlugin
{
  /// <summary>
  /// 图标枚举列表
  /// </summary>
  public enum AppSettingPhiListEnum : int
  {
    APPSETTINGPLMPEG,
    APPSETTINGPLH264,
    APPSETTINGPLDR,
    APPSETTINGPL3TIMES,
    APPSETTING3DAnimation,
    APPSETTINGNO3DAnimation,
    APPSETTINGPLH264THREE,
  }

  /// <summary>
  /// 数据存储枚举列表
  /// </summary>
  public enum AppDBValueEnum : int
  {
    /// <summary>
    /// Members number from 0 in declaration order, so reordering or inserting changes the integers
    /// kept for stored values.
    /// </summary>
    APPSET_MINIFRONT, //界面缩小，但不叠加
    APPSET_FRONTFULLSCREEN, //界面全屏，且叠加
    APPSET_FRONT, //初始界面，但叠加
  }

  /// <summary>
  /// 用户设置移动
  /// </summary>
  public enum AppSettingHDDMoveChangeEnum : int
  {
    //转换硬盘(否则认为是合并硬盘)
    APPSET_STARTCHANGEDIR,
    /// <summary>
    /// Members take their integer values from declaration order, so inserting one shifts those
    /// after it.
    /// </summary>
    APPSET_STARTMERGEDIR,
  }
}
