/*
 * A WPF user control for network settings that reads and writes an IP address, subnet mask,
 * gateway, two DNS servers, a proxy address and a proxy port by setting id, and reports user edits
 * through events. Setup runs after InitializeComponent, stores each IP entry control under its
 * setting id, and attaches one shared handler to all of them. That handler finds the sender's id
 * and raises UserChanged with the id and the current text. GetUIValue and SetUIValue check the two
 * proxy ids first and then the dictionary. IsIPAutoCheck keeps the automatic and manual radio
 * buttons opposite, and RadioButton_Checked turns a check into IPAutoUseChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    /// <summary>
    /// NetInfoUC.xaml 的交互逻辑
    /// </summary>
    public partial class NetInfoUC : UserControl
    {
        /// <summary>
        /// 接收到UI改变时触发
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<SettingCategoryId, string>>> UserChanged;
        /// <summary>
        /// One delegate instance is shared by every IP control, so the sender is the only way to
        /// tell which setting changed.
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> _ipctrl_changedHandler;

        /// <summary>
        /// Only the five IP settings are stored here; the proxy address and port are text boxes
        /// handled by the switch statements instead.
        /// </summary>
        private Dictionary<SettingCategoryId, IPControl> _ctrlDict = new Dictionary<SettingCategoryId, IPControl>();
        public NetInfoUC()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the named controls stored in Setup are
            // created there and would otherwise be null.
            Setup();
        }

        private void Setup()
        {
            _ctrlDict.Add(SettingCategoryId.DeviceBody_NetWorkInfoSet_IP, Ipv4AddrTB);
            _ctrlDict.Add(SettingCategoryId.DeviceBody_NetWorkInfoSet_SubNetMark, SubnetMaskTB);
            _ctrlDict.Add(SettingCategoryId.DeviceBody_NetWorkInfoSet_Gateway, GatewayTB);
            _ctrlDict.Add(SettingCategoryId.DeviceBody_NetWorkInfoSet_PrimaryDNS, PrimaryDNSTB);
            _ctrlDict.Add(SettingCategoryId.DeviceBody_NetWorkInfoSet_SecondaryDNS, SecondaryDNSTB);

            // Finds the setting id by a linear scan of the dictionary, comparing control
            // references, and raises nothing if the sender is not an IPControl.
            _ipctrl_changedHandler = (s, e) =>
                {
                    IPControl ctrl = s as IPControl;
                    if (ctrl == null)
                    {
                        return;
                    }
                    foreach (var obj in _ctrlDict)
                    {
                        if (obj.Value == ctrl)
                        {
                            if (UserChanged != null)
                            {
                                var data = new KeyValuePair<SettingCategoryId, string>(obj.Key, ctrl.IPText);
                                UserChanged(this, new AsyncEventWithDataArgs<KeyValuePair<SettingCategoryId, string>>(data));
                            }
                            // Stops at the first match, so at most one UserChanged is raised per
                            // text change.
                            break;
                        }
                    }
                };
            foreach (var obj in _ctrlDict)
            {
                obj.Value.IPCtrl_TextChanged += _ipctrl_changedHandler;
            }
        }

        /// <summary>
        /// 获取用户界面的值
        /// </summary>
        public void GetUIValue(SettingCategoryId key, ref string text)
        {
            // text is passed by ref so that an id matching neither the switch nor the dictionary
            // leaves the caller's value untouched; for example, Port sets ProxyProtTB.Text and
            // then finds no dictionary entry.
            switch (key)
            {
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_ProxyAddr:
                    text = ProxyAddrTB.Text;
                    break;
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_Port:
                    text = ProxyProtTB.Text;
                    break;
                default:
                    break;
            }
            // Proxy ids are never added to the dictionary, so this loop cannot overwrite a value
            // taken from the switch.
            foreach (var obj in _ctrlDict)
            {
                if (obj.Key == key)
                {
                    text = obj.Value.IPText;
                    break;
                }
            }
        }
        /// <summary>
        /// 设置用户界面的值
        /// </summary>
        public void SetUIValue(SettingCategoryId key, string text)
        {
            switch (key)
            {
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_ProxyAddr:
                    ProxyAddrTB.Text = text;
                    break;
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_Port:
                    ProxyProtTB.Text = text;
                    break;
                default:
                    break;
            }
            // An id known to neither the switch nor the dictionary is silently ignored.
            foreach (var obj in _ctrlDict)
            {
                if (obj.Key == key)
                {
                    obj.Value.IPText = text;
                    break;
                }
            }
        }

        /// <summary>
        /// 自动获取IP地址改变时触发.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> IPAutoUseChanged;
        /// <summary>
        /// 表示是否选择为自动选项
        /// </summary>
        public bool IsIPAutoCheck
        {
            get
            {
                // Value throws InvalidOperationException if IsChecked is null.
                return this.IPUseRB.IsChecked.Value;
            }
            set
            {
                // Both buttons are set explicitly, so the two options stay opposite whichever
                // value is assigned.
                if (value)
                {
                    this.IPUseRB.IsChecked = true;
                    this.IPUnUseRB.IsChecked = false;
                }
                else
                {
                    this.IPUseRB.IsChecked = false;
                    this.IPUnUseRB.IsChecked = true;
                }
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton org = sender as RadioButton;
            if (org == null)
            {
                return;
            }
            // Only IPUseRB reports true; IPUnUseRB, or any other RadioButton sender, reports
            // false.
            bool isAuto = false;
            if (org == IPUseRB)
            {
                isAuto = true;
            }
            else if (org == IPUnUseRB)
            {
                isAuto = false;
            }
            if (this.IPAutoUseChanged != null)
            {
                this.IPAutoUseChanged(this, new AsyncEventWithDataArgs<bool>(isAuto));
            }
        }

    }
}
