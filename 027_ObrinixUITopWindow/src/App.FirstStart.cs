using Obrinix.Presentation.InitializeSettingPlugin;

namespace Obrinix.UITopWindow
{
    public partial class App
    {
        /// <summary>
        /// Shows the first-start wizard from its welcome page, modal.
        /// </summary>
        partial void RunFirstStartWizard(ref bool initialized)
        {
            InitializeSettingPluginWindow wizard = new InitializeSettingPluginWindow(PanelID.IS_WelcomPanel);
            initialized = wizard.ShowInitDlg();
        }
    }
}
