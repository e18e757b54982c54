/*
 * Code-behind for the mail view; MailSheet creates it, binds to it and handles its commands.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace Obrinix.Presentation.DeviceSettingPlugin.MessageSheet
{
    // mail設定画面のUI
    public partial class MailUC : UserControl
    {
        public MailUC()
        {
            InitializeComponent();
        }
    }
}
