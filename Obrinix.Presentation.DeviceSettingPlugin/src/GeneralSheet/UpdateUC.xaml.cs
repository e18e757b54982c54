/*
 * Code-behind that only loads the XAML. UpdateSheet creates this control, adds the update command
 * binding and sets itself as the DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// 機種設定で使用する UserControl
    /// </summary>
    public partial class UpdateUC : UserControl
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public UpdateUC()
        {
            InitializeComponent();
        }
    }
}
