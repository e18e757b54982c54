/*
 * Code-behind for a general settings panel whose device combo box reports the user's main-device
 * choice through UIChanged under the DEVICE category. It then shows a message box owned by the
 * window given to the constructor. The _isFirstUIStart flag makes the handler skip the first
 * selection change, treating that one as not made by the user. The auto-launch check box is set
 * from outside through Update_AutoStart_CheckBoxValue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppGeneralSettingPanel.xaml
    /// </summary>
    public partial class ISAppGeneralSettingPanel : UserControl
    {
        /// <summary>
        /// Base UI Changed
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

        /// <summary>
        /// Set once in the constructor and used only as the owner of the message box shown after a
        /// device change.
        /// </summary>
        private readonly System.Windows.Window ownerWnd;

        /// <summary>
        /// Ensure only change device by user!!!
        /// </summary>
        private bool _isFirstUIStart = true;

        public ISAppGeneralSettingPanel(System.Windows.Window wnd)
        {
            this.InitializeComponent();
            this.ownerWnd = wnd;
        }

        private void DeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is cleared below on every call, so the first call skips this block and
            // every later call runs it.
            if (_isFirstUIStart == false)
            {
                MainDeviceService deviceID = new MainDeviceService();
	            // SelectedItem is cast to ASettingDeviceService, so the combo box items must be of
	            // that type.
	            var device = (AppSettingGeneralSheet.ASettingDeviceService)DeviceList.SelectedItem;

                deviceID.MainDeviceServiceID = device.DeviceID;
                deviceID.MainDeviceServiceName = device.DeviceName;
                // The payload is a new MainDeviceService copying the selected item's ID and name,
                // paired with DEVICE so the listener can tell which setting changed.
                UIChanged.Invoke(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.DEVICE, deviceID)));

                // Shown after the event is raised, with text looked up from the resource
                // dictionary by key.
                SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_01_50"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.FAILICON, ownerWnd);
            }
            _isFirstUIStart = false;
        }

        private void StartViewComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        public void UpdateComboBoxValue(int iIndex)
        {
            return ;
        }

        public void UpdateRadioButtonValue(bool isChecked)
        {
            return;
        }

        public void Update_AutoStart_CheckBoxValue(bool isAuto)
        {
            this.AutoLaunchCB.IsChecked = isAuto;
        }
    }
}
