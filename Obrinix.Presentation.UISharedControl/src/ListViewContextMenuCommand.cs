/*
 * Declares shared routed commands that list-view context menus raise, grouped into program, video,
 * multi-item group and EPG actions. The commands carry no handlers themselves. Whichever element
 * wants to act on one must add a CommandBinding for that field, and WPF routes the command from
 * its target up the element tree to the first matching binding.
 */
using System.Windows.Input;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// ContextMenu Command
    /// </summary>
    public class ListViewContextMenuCommand
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListViewContextMenuCommand()
        {
        }

        #region Program Command

        /// <summary>
        /// Each command is created with no name, owner type or input gestures, so it can only be
        /// invoked from code or from a control whose Command is set to this field. The fields are
        /// static, so every list view in the process shares the same instances.
        /// </summary>
        public static RoutedCommand ShowHideColumnCommand = new RoutedCommand();
        public static RoutedCommand ModifyPriorityCommand = new RoutedCommand();
        public static RoutedCommand ModifyScheduleCommand = new RoutedCommand();
        public static RoutedCommand DeleteScheduleCommand = new RoutedCommand();
        public static RoutedCommand ConfirmProgramCommand = new RoutedCommand();
        public static RoutedCommand ViewProgramInfoCommand = new RoutedCommand();
        public static RoutedCommand ViewFailInfoCommand = new RoutedCommand();
        public static RoutedCommand ErrorConfirmCommand = new RoutedCommand();
        public static RoutedCommand DeleteFailRecordCommand = new RoutedCommand();

        #endregion


        #region VideoContext Command

        /// <summary>
        /// Commands for a single video item. Each is a separate instance, so a binding for
        /// LockCommand never handles UnLockCommand, and the reverse holds too.
        /// </summary>
        public static RoutedCommand StartPlayVideoCommand = new RoutedCommand();
        public static RoutedCommand ContinuePlayVideoCommand = new RoutedCommand();
        public static RoutedCommand PlayOnBRAVIACommand = new RoutedCommand();
        public static RoutedCommand WriteOutCommand = new RoutedCommand();
        public static RoutedCommand DiskWriteOutCommand = new RoutedCommand();
        public static RoutedCommand LockCommand = new RoutedCommand();
        public static RoutedCommand UnLockCommand = new RoutedCommand();
        public static RoutedCommand WatchLaterCommand = new RoutedCommand();
        public static RoutedCommand UnWatchLaterCommand = new RoutedCommand();
        public static RoutedCommand DeleteVideoCommand = new RoutedCommand();
        public static RoutedCommand VideoInformationCommand = new RoutedCommand();
        public static RoutedCommand StopRecordCommand = new RoutedCommand();
        public static RoutedCommand ReNameCommand = new RoutedCommand();
        public static RoutedCommand UpdateValidPeriodCommand = new RoutedCommand();
        public static RoutedCommand ResetNewFlagCommand = new RoutedCommand();
        public static RoutedCommand SetNewFlagCommand = new RoutedCommand();
        public static RoutedCommand ExpandOrShrinkCommand = new RoutedCommand();


        /// <summary>
        /// Group variants are distinct instances from their single-item counterparts, so a handler
        /// bound only to DeleteVideoCommand does not receive GroupDeleteCommand.
        /// </summary>
        public static RoutedCommand GroupDeleteCommand = new RoutedCommand();
        public static RoutedCommand GroupUpdateValidPeriodCommand = new RoutedCommand();
        public static RoutedCommand GroupStartPlayVideoCommand = new RoutedCommand();
        public static RoutedCommand GroupPcMoveCommand = new RoutedCommand();
        public static RoutedCommand GroupMediaMoveCommand = new RoutedCommand();
        public static RoutedCommand GroupResetNewFlagCommand = new RoutedCommand();
        public static RoutedCommand GroupSetNewFlagCommand = new RoutedCommand();
        public static RoutedCommand GroupLockCommand = new RoutedCommand();
        public static RoutedCommand GroupUnLockCommand = new RoutedCommand();
        #endregion

        /// <summary>
        /// These four sit outside both regions and are used the same way, through a CommandBinding
        /// on an element in the route.
        /// </summary>
        public static RoutedCommand EPGReservedCommand = new RoutedCommand();
        public static RoutedCommand EPGProgramInfoCommand = new RoutedCommand();
        public static RoutedCommand ContextMenuSearchCommand = new RoutedCommand();
        public static RoutedCommand CurrentEpgReservedCommand = new RoutedCommand();
    }
}
