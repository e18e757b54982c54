/*
 * Declares the command numbers, the protect and modify-field enums, and a delegate for item-count
 * changes. The delegate is declared without any handler attached to it.
 */
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common;
using System.Windows.Threading;

using System.Windows;
using Obrinix.Business;

using System.Windows.Markup;
using System.Resources;
using Obrinix.Common.Setting;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.UIPluginManager;
namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// Numbering starts at 1, so the members run from NovoPlay = 1 to StopRecord = 12, and the
    /// default value 0 is not a named command.
    /// </summary>
    public enum Command_Enum
    {
        NovoPlay = 1,

        ContinuePlay,

        BRAVIA_Play,

        HDD_Writeout,

        Disk_Writeout,

        Lock,

        UnLock,

        Delete,

        ModityIsWatchLater,

        Rename,

        Information,

        StopRecord

    }

 




    /// <summary>
    /// A title's protectFlag: 1 is protected.
    /// </summary>
    public enum PROTECT_STATE
    {
        STATE_OFF = 0,
        STATE_ON = 1
    }

    /// <summary>
    /// None is 0, so a ModifyField that is never assigned reads as None.
    /// </summary>
    public enum ModifyField
    {
        None,
        IsWatchLater,
        NewFlag,
        ProtectFlag,
        IsFavourite
    }



    /// <summary>
    /// 項目数を変更したというのイベント
    /// </summary>
    /// <param name="pluginID">
    /// プラグインID
    /// </param>
    /// <param name="itemId">
    /// フィルターID
    /// </param>
    public delegate void ItemCountChangedEventHandler(int newCount, PLUGINID pluginID, FILTERLISTID itemId);
}
