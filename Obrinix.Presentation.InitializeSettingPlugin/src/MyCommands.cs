using System.Windows.Input;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// Commands the wizard's window binds: ExitInitializeSettingCashCommand closes the window.
    /// </summary>
    public static class MyCommands
    {
        public static readonly RoutedCommand ExitInitializeSettingCashCommand = new RoutedCommand("ExitInitializeSettingCash", typeof(MyCommands));
    }
}
