/*
 * Layout-only view for the B-CAS card sheet; BcasCardSheet creates it, sets itself as the
 * DataContext and adds the re-fetch command binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// Bcas product UC
    /// </summary>
    public partial class BcasCardUC : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BcasCardUC()
        {
            InitializeComponent();
        }
    }
}
