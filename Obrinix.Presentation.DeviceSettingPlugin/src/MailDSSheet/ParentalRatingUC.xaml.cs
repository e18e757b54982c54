/*
 * Code-behind for the ParentalRatingUC user control; its only code is the constructor, which loads
 * the XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    /// <summary>
    /// ParentalRatingUC.xaml の相互作用ロジック
    /// </summary>
    public partial class ParentalRatingUC : System.Windows.Controls.UserControl
    {
        public ParentalRatingUC()
        {
            InitializeComponent();
        }
    }
}
