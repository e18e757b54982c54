/*
 * Shows the home devices as a row of buttons in grid columns, tracks which one is selected and
 * exposes it as SingleDevice for the XAML bindings. SetHomeDeviceList rebuilds the row from
 * HomeDevice by calling CreateDevice once per entry. A button click goes through ChangeDevice and
 * FindHomeDeviceIdByIndex, which store the chosen id in _currentDeviceId and report it through
 * DelegateForRefreshHomeDeviceList, so the next rebuild selects the same device. Each button also
 * carries a delete command that asks the user to confirm, marks the app settings for
 * reinitialization and restarts the application. The alert icon and logo handlers act on whichever
 * device is currently in SingleDevice.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.HomePlugin
{
    public partial class DeviceControlPart : UserControl, INotifyPropertyChanged
    {
        public HomeDevice HomeDevice { get; set; }
        public DelegateForRefreshHomeDeviceList DelegateForRefreshHomeDeviceList { get; set; }

        /// <summary>
        /// The button currently shown as selected, kept so ChangeDevice can clear its selection and
        /// tag when another button is clicked.
        /// </summary>
        private ObrinixButton _buttonSelected;

        public DelegateForAlertIconClick DelegateForAlertIconClick { get; set; }

        private HomeSingleDevice _singleDevice;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the same device is assigned again, so
        /// bindings against this control (its own DataContext) refresh.
        /// </summary>
        public HomeSingleDevice SingleDevice
        {
            set {
                _singleDevice = value;
                OnPropertyChanged("SingleDevice");
            }
            get {
                return _singleDevice;
            }
        }

        /// <summary>
        /// Clears the panel and rebuilds one button per device. When isShowLastStatus is set, the
        /// device chosen is the one matching the current SingleDevice id; otherwise it is the one
        /// matching _currentDeviceId, or the first device while that id is empty. For example, with
        /// three devices and no id stored yet, device 0 becomes SingleDevice and its button is
        /// selected.
        /// </summary>
        public void SetHomeDeviceList(bool isShowLastStatus = false)
        {
            if (this.HomeDevice == null) return;

            this.DeviceNamePanel.Children.Clear();
            this.DeviceNamePanel.ColumnDefinitions.Clear();

            for (int i = 0; i < this.HomeDevice.Count; i++)
            {
                bool isSelected = false;

                // A device matching the last shown SingleDevice is selected here, and the id
                // checks below are skipped for it.
                if (isShowLastStatus && SingleDevice != null && SingleDevice.DeviceId == this.HomeDevice[i].DeviceId)
                {
                    isSelected = true;
                    SingleDevice = this.HomeDevice[i];
                }
                else
                {
                    if (i == 0 && string.Empty == _currentDeviceId)
                    {
                        isSelected = true;
                        SingleDevice = this.HomeDevice[i];
                    }

                    if (string.Empty != _currentDeviceId && _currentDeviceId == this.HomeDevice[i].DeviceId)
                    {
                        isSelected = true;
                        SingleDevice = this.HomeDevice[i];
                    }
                }

                // With a single device the button is never drawn as selected, although
                // SingleDevice is still set to it above.
                if (this.HomeDevice.Count == 1)
                {
                    isSelected = false;
                }
                CreateDevice(i, this.HomeDevice.Count - 1, this.HomeDevice[i], isSelected);
            }

            // An empty list leaves no selection and returns before the device border is shown or
            // the text collapsed.
            if (this.HomeDevice.Count == 0)
            {
                SingleDevice = null;
                return;
            }

            this.DeviceBorder.Visibility = Visibility.Visible;
            this.DeviceText.Visibility = Visibility.Collapsed;
        }

        private ResourceDictionary _btnStyleResource = new ResourceDictionary();
        private string _btnStyleResourcePath = "pack://application:,,,/Obrinix.Presentation.HomePlugin;component/UI/UIStyle/UIButtonStyle.xaml";

        /// <summary>
        /// Id of the device last clicked; empty means no click yet, in which case SetHomeDeviceList
        /// falls back to the first device.
        /// </summary>
        private string _currentDeviceId = string.Empty;

        public DeviceControlPart()
        {
            // Set before InitializeComponent so bindings in the XAML resolve against this
            // control's own properties such as SingleDevice.
            this.DataContext = this;

            this.InitializeComponent();

            // CreateDevice looks up button styles by key in this dictionary, so it must be loaded
            // before any button is built.
            _btnStyleResource.Source = new Uri(_btnStyleResourcePath, UriKind.RelativeOrAbsolute);
        }

        private void TestFunction()
        {
            HomeSingleDevice device1 = new HomeSingleDevice(null);
            device1.DeviceName = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            device1.DeviceIsOnline = true;
            device1.InnerHDDTotal = 500;
            device1.InnerHDDUsed = 128;
            device1.OuterHDDTotal = 500;
            device1.OuterHDDUsed = 164;

            HomeSingleDevice device2 = new HomeSingleDevice(null);

            device2.DeviceName = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            device2.DeviceIsOnline = true;
            device2.InnerHDDTotal = 500;
            device2.InnerHDDUsed = 128;
            device2.OuterHDDTotal = 500;
            device2.OuterHDDUsed = 164;

            this.SingleDevice = device1;
            this.HomeDevice = new HomeDevice();
            this.HomeDevice.Add(device1);
            this.HomeDevice.Add(device2);

            for (int i = 0; i < this.HomeDevice.Count; i++)
            {
                CreateDevice(i, this.HomeDevice.Count - 1, this.HomeDevice[i]);
            }

            this.DeviceBorder.Visibility = Visibility.Visible;
            this.DeviceText.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on the delete command of a device button, whose DataContext is the HomeSingleDevice
        /// given to CreateDevice; the command is marked handled in every case.
        /// </summary>
        private void DeleteMachineExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ObrinixButton button = sender as ObrinixButton;
            if (null != button)
            {
                HomeSingleDevice hsd = button.DataContext as HomeSingleDevice;

                if (null != hsd)
                {
                    bool isDelMainLastDev = false; // That is to say: it is the last main device during the devices
                    // Only a device whose type supports main-device use can be the last main
                    // device; for other types the flag stays false.
                    if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsMainDevSupport(hsd.DeviceType))
                    {
                        int cntMainDev = 0;
                        foreach (Obrinix.Business.DeviceService device in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.AllDeviceCollection)   // Enumerate all the devices
                        {
                            if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsMainDevSupport(device.Properties.DeviceType))
                            {
                                cntMainDev++;
                            }
                        }
                        // Exactly one main-capable device in the whole collection means this is
                        // treated as the last one: a count of 1 takes the first branch below and a
                        // count of 2 takes the second.
                        isDelMainLastDev = (cntMainDev == 1);
                    }

                    if (isDelMainLastDev)
                    {
                        MessageDialog messageDialog = new MessageDialog();
                        var messageReturn = messageDialog.ObrinixMessageDialog(GetString.GetResourceFromResourceDictionary("D_SET_APP_09_14") as string, 
                            DialogType.Delete, Application.Current.MainWindow, IconType.Warning, true);

                        if (messageReturn == MessageReturn.OK)
                        {
                            // Confirming here clears the app configuration on the next start
                            // instead of deleting just this device, then restarts and closes this
                            // instance.
                            AppSettingMgr.GetInstance().IsAppInitialized = AppInitializedAction.InitializeWithClearAppConfig;
                            OBRINIXTool.RestartApp();
                            CloseCurrentApp();
                        }
                    }
                    else
                    {
                        IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        // The alternative message is used only when HomeServer supports
                        // main-device use and this device is the main device service; "\r\n" is
                        // passed as the format argument.
                        string str = (deviceManager.IsMainDevSupport(DeviceType.HomeServer) && deviceManager.IsMainDeviceService(hsd.DeviceId))
                            ? string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_09_06_1") as string, "\r\n")
                            : GetString.GetResourceFromResourceDictionary("D_SET_APP_09_06") as string;
                        MessageDialog messageDialog = new MessageDialog();
                        var messageReturn = messageDialog.ObrinixMessageDialog(str, 
                            DialogType.Delete, Application.Current.MainWindow, IconType.Warning, true);

                        if (messageReturn == MessageReturn.OK)
                        {
                            // Without a DeleteDevice delegate, confirming does nothing and the app
                            // is not restarted.
                            if (DeleteDevice != null)
                            {
                                DeleteDevice(hsd.DeviceId);

                                // Failures while saving the delete record are only logged, so the
                                // restart below still happens.
                                try
                                {
                                    LogUtil.WriteInfo("[223679][DeviceControlPart] DeleteMachineExecuted() - AppInit_DeleteDevice");
                                    AppSettingMgr.GetInstance().IsAppInitialized = AppInitializedAction.InitializeWithDeleteDevice;
                                    // We need to inform that the device has been deleted
                                    var info = new AppSettingDeleteDeviceInfo();
                                    info.DeviceId = hsd.DeviceId;
                                    var projectPropertyStatusInfo = new List<object>();
                                    projectPropertyStatusInfo.Add(info);
                                    Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(projectPropertyStatusInfo);
                                }
                                catch (Exception expn)
                                {
                                    LogUtil.WriteInfo(string.Format("[223679][DeviceControlPart] DeleteMachineExecuted() - AppInit_DeleteDevice Exception! {0}",
                                        expn));
                                }
                                OBRINIXTool.RestartApp();
                                CloseCurrentApp();
                            }
                        }
                    }
                }
            }

            e.Handled = true;
        }

        public DelegateForDeleteDevice DeleteDevice { get; set; }

        private void CloseCurrentApp()
        {
            // CloseMainWindow asks the main window to close rather than ending the process
            // directly.
            Process p = Process.GetCurrentProcess();
            p.CloseMainWindow();
        }

        /// <summary>
        /// Builds one device button and places it in grid column index, adding a column for it.
        /// maxIndex is the last index in the list and picks the edge style: with maxIndex 2, index
        /// 0 gets FirstDeviceBtn, 1 gets NoFirstDeviceBtn and 2 gets LastDeviceBtn, while maxIndex
        /// 0 gets SingleBtn.
        /// </summary>
        public void CreateDevice(int index, int maxIndex, HomeSingleDevice singleDevice, bool isSelected = false)
        {
            ObrinixButton button = new ObrinixButton();

            button.DataContext = singleDevice;

            button.Click += ChangeDevice;

            // Each button gets its own command instance bound to DeleteMachineExecuted, and the
            // sender tells the handler which device to delete.
            button.DeleteMachineCommand = new RoutedCommand();
            button.CommandBindings.Add(new CommandBinding(button.DeleteMachineCommand, this.DeleteMachineExecuted));

            button.AllCount = maxIndex;
            button.Index = index;
            button.IsSelected = isSelected;

            button.Name = "DeviceBtn" + index.ToString();

            if (isSelected)
            {
                button.Tag = "Focus";
                button.Focus();
                _buttonSelected = button;
            }


            if (maxIndex != 0)
            {
                if (index == 0)
                {
                    button.Style = _btnStyleResource["FirstDeviceBtn"] as Style;
                }
                else if (index == maxIndex)
                {
                    button.Style = _btnStyleResource["LastDeviceBtn"] as Style;
                }
                else
                {
                    button.Style = _btnStyleResource["NoFirstDeviceBtn"] as Style;
                }
            }
            else
            {
                button.Style = _btnStyleResource["SingleBtn"] as Style;
            }

            ColumnDefinition columnDefinition = new ColumnDefinition();
            this.DeviceNamePanel.ColumnDefinitions.Add(columnDefinition);
            Grid.SetColumn(button, index);
            this.DeviceNamePanel.Children.Add(button);

        }

        /// <summary>
        /// Moves the selection to the clicked button if it was not already selected. The device
        /// lookup and refresh delegate run on every click, with selectionChanged false when the
        /// same button is clicked again.
        /// </summary>
        private void ChangeDevice(object sender, RoutedEventArgs e)
        {
            bool isSelectionChanged = false;
            ObrinixButton button = sender as ObrinixButton;
            if (button != null && !button.IsSelected)
            {
                isSelectionChanged = true;
                if (_buttonSelected != null)
                {
                    _buttonSelected.IsSelected = false;
                    _buttonSelected.Tag = "";
                }
                button.IsSelected = true;
                button.Tag = "Focus";
                _buttonSelected = button;
            }
            if (button != null)
            {
                FindHomeDeviceIdByIndex(button.Index, isSelectionChanged);
            }
        }

        /// <summary>
        /// index is the button's position, which matches the device's position in HomeDevice from
        /// the last rebuild; indexes past the end are ignored.
        /// </summary>
        private void FindHomeDeviceIdByIndex(int index, bool selectionChanged)
        {
            if (HomeDevice != null && index < HomeDevice.Count)
            {
                _currentDeviceId = HomeDevice[index].DeviceId;

                if (this.DelegateForRefreshHomeDeviceList != null)
                {
                    this.DelegateForRefreshHomeDeviceList(_currentDeviceId, selectionChanged);
                }
            }
        }

        private void OnLogoClicked(object sender, MouseEventArgs e)
        {
            // Opens the device URL with the http scheme through the shell's default handler, but
            // only when a device is selected and has a URL.
            if (!((SingleDevice == null) || string.IsNullOrEmpty(SingleDevice.DeviceURL)))
            {
                Process.Start(string.Format("http://{0}", SingleDevice.DeviceURL));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        private void OnAlertIconButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.DelegateForAlertIconClick != null)
            {
                // Null is passed when no device is selected.
                this.DelegateForAlertIconClick(SingleDevice != null ? SingleDevice.DeviceId : null);
            }
        }
    }
}
