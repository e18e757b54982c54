/*
 * Code-behind for a control with external and internal HDD panels, plus a converter for bindings.
 * The panel heights follow the primary screen height: they are set in the constructor and again
 * whenever display settings change. Focus moves to the internal item when the external one becomes
 * disabled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// HDDInfoUC.xaml 的交互逻辑
    /// </summary>
    public partial class HDDInfoUC : UserControl
    {
        public HDDInfoUC()
        {
            InitializeComponent();
            this.DataContext = this;
            
            //WPF 高分辨率下的按钮大小问题
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            // A primary screen at most 715 units high (for example 715 or 600) gets 149-high
            // panels. Anything taller, such as 768, gets 140.
            if (SystemParameters.PrimaryScreenHeight - 715 <= 0.000001)
            {
                this.HDDExternalPanel.Height = 149;
                this.HDDInternalPanel.Height = 149;
            }
            else
            {
                this.HDDExternalPanel.Height = 140;
                this.HDDInternalPanel.Height = 140;
            }
            ///WPF 高分辨率下的按钮大小问题

            HDDExternalItem.IsEnabledChanged += new DependencyPropertyChangedEventHandler(HDDExternalItem_IsEnabledChanged);
        }
        //WPF 高分辨率下的按钮大小问题
        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (SystemParameters.PrimaryScreenHeight - 715 <= 0.000001)
            {
                this.HDDExternalPanel.Height = 149;
                this.HDDInternalPanel.Height = 149;
            }
            else
            {
                this.HDDExternalPanel.Height = 140;
                this.HDDInternalPanel.Height = 140;
            }
        }

        void HDDExternalItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moves keyboard focus to the internal item so it does not stay on the external item,
            // which is now disabled.
            if (HDDExternalItem.IsEnabled == false)
            {
                HDDInternalItem.Focus();
            }
        }
    }

    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps true to Visible and false to Hidden, which keeps the element's layout space.
            // Values that are not bool, including null, are returned as they are.
            if (value is bool)
                return (bool)value ? Visibility.Visible : Visibility.Hidden;
            return value;
        }

        public object ConvertBack(
                object value,
                Type targetType,
                object parameter,
                System.Globalization.CultureInfo culture)
        {
            // Converting back always yields null, so the converter works one way only.
            return null;
        }
    }
}
