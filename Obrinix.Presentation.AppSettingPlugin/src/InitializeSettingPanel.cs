/*
 * A user control whose constructor only loads its XAML-defined content through
 * InitializeComponent; it has no state or behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using System.Windows.Media.Effects;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class InitializeSettingPanel : UserControl
    {
        public InitializeSettingPanel()
        {
            InitializeComponent();
        }
    }
}
