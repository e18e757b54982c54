/*
 * Builds the recording panel on first use, fills it from the view model and turns the user's
 * changes into pending values in SheetModifiedValue, which Save passes to ViewMode.ApplySettings.
 * The Control getter wires the handlers and then calls PrepareData, which binds the device list
 * and shows the selected device's stored disk and mode. A device change arrives through UIChanged,
 * and disk or mode clicks arrive through Click; both end in CollectValues. While PrepareData is
 * writing to the panel, _isDataPrepared makes both handlers ignore what they receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Recording sheet (ISAppRecordingSetting): the recording device, whether it records to its
    /// inside or an external disk, and its recording mode. The view model applies the choices
    /// under AppSet_HDDStore (the device and its inside-disk flag) and AppSet_RecordMode (the
    /// recording mode of every device).
    /// </summary>
    public class AppSettingRecordSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Null until Control is first read; PrepareData and SelectedDevice treat null as nothing
        /// to show.
        /// </summary>
        private ISAppRecordingSetting _control;

        private List<AppRecordDeviceList> _recordDevices = new List<AppRecordDeviceList>();

        /// <summary>
        /// The radio buttons of the panel in the order of AppSettingRecordModeEnum (DR to EER).
        /// </summary>
        private List<RadioButton> _recordModeButtons;

        /// <summary>
        /// True only while PrepareData runs, so changes the sheet makes itself are not collected as
        /// user edits.
        /// </summary>
        private bool _isDataPrepared;

        public AppSettingRecordSheet()
        {
            SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
        }

        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_Recorded; }
        }

        public override string SheetName
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_03"); }
        }

        public override UserControl Control
        {
            get
            {
                if (_control == null)
                {
                    LOG.Info("Create RecordSheet control:", this);
                    _control = new ISAppRecordingSetting();
                    // The list position is used as the enum value in both directions: checking
                    // button 2 (XR) stores mode 2, and a stored mode 2 checks button 2.
                    _recordModeButtons = new List<RadioButton>()
                    {
                        _control.RecordMode_DR, _control.RecordMode_Three, _control.RecordMode_XR, _control.RecordMode_XSR,
                        _control.RecordMode_LSR, _control.RecordMode_LR, _control.RecordMode_ER, _control.RecordMode_EER
                    };
                    _control.UIChanged += OnUIChanged;
                    _control.RB_Indside.Click += OnValueClicked;
                    _control.RB_External.Click += OnValueClicked;
                    foreach (RadioButton rb in _recordModeButtons)
                    {
                        rb.Click += OnValueClicked;
                    }
                    // Runs after _control is assigned because PrepareData returns at once while it
                    // is null.
                    PrepareData();
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        public override void PrepareData()
        {
            if (_control == null)
            {
                return;
            }
            _isDataPrepared = true;
            // The flag and the lock come before SelectedIndex changes, so the selection made here
            // is not reported as a user choice.
            _control.LockUIChanngedEvent();

            _recordDevices = ViewMode.GetDeviceServiceList().Select(t => new AppRecordDeviceList(t.Key, t.Value)).ToList();
            _control.DeviceList.ItemsSource = _recordDevices;
            // An empty list gives -1, so SelectedDevice is null and ShowDevice leaves the panel as
            // it is.
            _control.DeviceList.SelectedIndex = _recordDevices.Count > 0 ? ViewMode.GetRecordDeviceIndexFromDeviceList() : -1;
            ShowDevice(SelectedDevice);

            _control.ReleaseUIChangedEvent();
            _isDataPrepared = false;
        }

        /// <summary>
        /// Shows the disk and the recording mode stored for the device.
        /// </summary>
        private void ShowDevice(AppRecordDeviceList device)
        {
            if (device == null)
            {
                return;
            }
            bool inside = ViewMode.GetRecordDeviceHDDDiskSettingValue(device.RecordDeviceID);
            _control.UpdateHDDCategory(inside ? AppSettingHDDCategoryEnum.INSIDE : AppSettingHDDCategoryEnum.EXTERNAL);

            AppSettingRecordModeEnum mode;
            Dictionary<string, AppSettingRecordModeEnum> modes = ViewMode.GetAllDeviceRecordMode();
            // With no map, or no entry for this device, the single recording mode from
            // GetRecordMode is shown instead.
            if (modes == null || !modes.TryGetValue(device.RecordDeviceID, out mode))
            {
                mode = ViewMode.GetRecordMode();
            }
            int index = (int)mode;
            // Every button is set, so the previous device's choice is cleared; a mode beyond the
            // button count leaves none checked.
            for (int i = 0; i < _recordModeButtons.Count; i++)
            {
                _recordModeButtons[i].IsChecked = i == index;
            }
        }

        private AppRecordDeviceList SelectedDevice
        {
            // Null when nothing is selected or the item is not an AppRecordDeviceList.
            get { return _control == null ? null : _control.DeviceList.SelectedItem as AppRecordDeviceList; }
        }

        /// <summary>
        /// The panel reports a new recording device by its index in the list.
        /// </summary>
        private void OnUIChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            if (_isDataPrepared || e.Data.Key != AppSettingCategoryID.ChannelNumber)
            {
                return;
            }
            // The new device's stored values are shown first, so CollectValues reads them and not
            // the previous device's panel state.
            ShowDevice(SelectedDevice);
            CollectValues();
        }

        private void OnValueClicked(object sender, RoutedEventArgs e)
        {
            if (!_isDataPrepared)
            {
                CollectValues();
            }
        }

        /// <summary>
        /// Takes the device's disk and recording mode from the panel as pending values.
        /// </summary>
        private void CollectValues()
        {
            AppRecordDeviceList device = SelectedDevice;
            if (device == null)
            {
                return;
            }
            // Keyed by category, so only the last collected device's disk choice is pending; a
            // later device replaces it.
            SheetModifiedValue[AppSettingCategoryID.AppSet_HDDStore] =
                new KeyValuePair<AppRecordDeviceList, bool>(device, _control.RB_Indside.IsChecked == true);

            // -1 when no mode is checked; then only the disk value is stored.
            int index = _recordModeButtons.FindIndex(t => t.IsChecked == true);
            if (index >= 0)
            {
                Dictionary<string, AppSettingRecordModeEnum> modes = ViewMode.GetAllDeviceRecordMode();
                // Works on a copy that carries every device's mode, so the dictionary from
                // GetAllDeviceRecordMode is left unchanged until Save applies the copy.
                modes = modes == null ? new Dictionary<string, AppSettingRecordModeEnum>() : new Dictionary<string, AppSettingRecordModeEnum>(modes);
                modes[device.RecordDeviceID] = (AppSettingRecordModeEnum)index;
                SheetModifiedValue[AppSettingCategoryID.AppSet_RecordMode] = modes;
            }
            // Raised on every collection, even when the values equal the stored ones.
            FireValueModified(this, null);
        }

        public override void Save()
        {
            // Does nothing when no value is pending; otherwise it applies the values, reports the
            // sheet as unmodified and empties the pending set.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }

        /// <summary>
        /// Pending values are dropped and the panel is read again from the view model; without a
        /// created panel PrepareData does nothing.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            SheetModifiedValue.Clear();
            PrepareData();
        }
    }
}
