/*
 * Defines a WPF window that only loads its XAML, plus a one-way binding converter that turns a
 * device ID into an opacity. Registered devices and missing data give 0.5, and unregistered
 * devices give 1, so bound elements show registered devices dimmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Security;
using System.Security.Principal;
using System.Windows.Interop;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// InitializeSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class InitializeSettingView : Window
    {
        public InitializeSettingView()
        {
            InitializeComponent();
        }

    }

    /// <summary>
    /// 已注册的设备Converter的Converter
    /// </summary>
    public class RegistedConverter1 : IValueConverter
    {
        /// <summary>
        /// Starts from 0.5 and raises it only when the ID, matched by its ToString text, resolves
        /// through the device manager to a service that is not registered.
        /// </summary>
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //设定不透明度的比率
            double rate = 0.5;
            if (value == null)
            {//当Id为空
                InitializeSettingTool.LOG.Info("devlog,device ip is null", this);
                return rate;
            }
            IDeviceManager pDevManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (pDevManager == null)
            {//当没有已注册设备的时候
                InitializeSettingTool.LOG.Info("devlog,Devicemanager is null", this);
                return rate;
            }
            //判断是否存在设备集合里
            //通过设备ID获取设备实体
            Business.DeviceService service = pDevManager.GetDeviceServiceFromAllDeviceByID(value.ToString());
            // Registration is checked on the service found among all devices; a false result is
            // the only path to full opacity.
            bool bReg = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsRegisterDeviceService(service);

            if (!bReg)
            {//设备没有注册
                rate = 1;
                InitializeSettingTool.LOG.Info("devlog,device is unRegistered,so device is enable", this);
            }
            return rate;

        }

        /// <summary>
        /// Conversion is one-way; nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}
