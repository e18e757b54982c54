using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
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
            InitializeEvent.Instance.InitInfoGetEvent += AnswerInitInfo;
            InitializeSettingPluginWindow wizard = new InitializeSettingPluginWindow(PanelID.IS_WelcomPanel);
            initialized = wizard.ShowInitDlg();
            InitializeEvent.Instance.InitInfoGetEvent -= AnswerInitInfo;
        }

        /// <summary>
        /// Once it has registered its device, the wizard asks for the information the program
        /// starts on (InitInfoGet). The answer comes from that device as the device manager holds it
        /// (its current device, which becomes the main device): NOGETINITINFO where there is none,
        /// IDNOTSET_FORWEA or IDEMPTY_FORWEA where its id is missing or empty, otherwise NONE.
        /// </summary>
        internal static void AnswerInitInfo(object sender, AsyncEventWithNoDataArgs e)
        {
            DeviceService device = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice;
            StartInfoCheckError result = StartInfoCheckError.NONE;
            if ((null == device) || (null == device.Properties) || !device.Properties.IsValid)
            {
                result = StartInfoCheckError.NOGETINITINFO;
            }
            else if (null == device.Properties.Id)
            {
                result = StartInfoCheckError.IDNOTSET_FORWEA;
            }
            else if (0 == device.Properties.Id.Length)
            {
                result = StartInfoCheckError.IDEMPTY_FORWEA;
            }
            InitializeEvent.Instance.InitInfoGetBack(result);
        }
    }
}
