/*
 * Shows and edits a device's name in a settings sheet, and writes it back to the device through
 * the settings view model. NameSheet creates its NameUC editor on first access to Control and
 * listens to its edits. Load fetches the current name asynchronously and remembers it as the
 * baseline. Save either restores that baseline or validates the typed name and sends it. Both
 * directions use one-shot handlers that detach themselves from the view model events. Results are
 * reported through FireValueSaved.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.InitializeSettingPlugin;
using Obrinix.Presentation.SettingMsgBoxDialog;

#endregion

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    public class NameSheet : SettingSheetBase
    {
        #region Fields

        private UserControl _control;
        /// <summary>
        /// Holds the name last read from or written to the device. It is the baseline for detecting
        /// edits and the value restored when changes are discarded.
        /// </summary>
        private string _devicenameOfOrgin = string.Empty;

        #endregion


        #region Propertis

        public override int Id
        {
            get { return (int)SheetCategoryId.General_Name; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_02"); ; }
        }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override UserControl Control
        {
            // Builds the editor once and caches it. Load and Save read _control rather than this
            // property, so this getter must have run before either of them does anything.
            get
            {
                if (_control == null)
                {
                    var uc = new NameUC();
                    // Every text change in the editor comes back to this sheet through
                    // UC_UserChannged.
                    uc.UserChannged += UC_UserChannged;
                    #region Local Command  for  Help Btn
                    ShowWebPageBtnCmd = new RoutedCommand();
                    ShowWebPageBtnCmdBinding = new CommandBinding(ShowWebPageBtnCmd, ShowWebPageExcuted, ShowWebPageBtnCanExcuted);                    
                    uc.CommandBindings.Add(ShowWebPageBtnCmdBinding);
                    #endregion

                    _control = uc;
                    // Setting this sheet as the data context lets bindings in the editor reach
                    // ShowWebPageBtnCmd.
                    _control.DataContext = this;
                }

                return _control;
            }
        }


        #endregion


        #region Constructors

        public NameSheet()
        {
        }

        #endregion


        #region EventHandlers

        private void UC_UserChannged(object sender, AsyncEventWithDataArgs<KeyValuePair<SettingCategoryId, object>> e)
        {
            // Only device-name edits are handled; any other category or a non-string value is
            // ignored.
            if (e.Data.Key != SettingCategoryId.DeviceBody_DeviceName)
            {
                return;
            }

            var name = e.Data.Value as string;
            if (name == null)
            {
                return;
            }

            // A modification is raised only when the text differs from the baseline. Typing the
            // original name back raises nothing. Because of this, the sheet's own writes of the
            // baseline into the box, in Load and in a discard, stay silent.
            if (name != _devicenameOfOrgin)
            {
                FireValueModified(this, null);
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// With isSave false, the typed text is replaced by the baseline and success is reported.
        /// Otherwise the name is checked in order: not empty, printable ASCII only, and not already
        /// used by another device. A duplicate may still be kept if the user answers Yes. Each
        /// refusal reports a failed save.
        /// </summary>
        public override void Save(bool isSave = true)
        {
            var uc = _control as NameUC;
            if (uc == null)
            {
                _log.Info("_control as NameUC fail", this);
                return;
            }

            if (!isSave)
            {
                if (uc != null)
                {
                    uc.DeviceName = _devicenameOfOrgin;
                }

                FireValueSaved(this, null, true);
                return;
            }

            var devicename = uc.DeviceName;
            if (devicename.Equals(string.Empty))
            {
                SettingMsgBox.Show(
                    string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_01_01"),
                        "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Warning, _ownerWnd);

                FireValueSaved(this, null, false);
                return;
            }
            if (IsHaveNotRequireASCII(devicename))
            {
                SettingMsgBox.Show(
                    string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_01_02"),
                        "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Warning, _ownerWnd);

                FireValueSaved(this, null, false);
                return;
            }
            if (IsHaveSameNameDevice(devicename))
            {
                SettingMsgBoxResult resulttask =
                    SettingMsgBox.Show(
                        string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_01_03"),
                            "\r\n"), string.Empty, SettingMsgBoxBtn.YESNO, SettingMsgBoxImg.Warning, _ownerWnd);

                if (resulttask != SettingMsgBoxResult.Yes)
                {
                    FireValueSaved(this, null, false);
                    return;
                }
            }

            // Success or failure is reported later by the asynchronous handler in SetDeviceName,
            // not here.
            SetDeviceName(devicename);
        }

        private void SetDeviceName(string devicename)
        {
            EventHandler<AsyncEventWithDataArgs<object>> namesetHandler = null;
            // Detaches itself first so that each request is answered exactly once. A response that
            // is not a BoxNameSetResponse returns without reporting any result.
            namesetHandler = (s, e) =>
            {
                _settingViewModel.DeviceNameSetUpdate -= namesetHandler;

                var result = e.Data as BoxNameSetResponse;
                if (result == null)
                {
                    return;
                }

                // A transport exception or a nonzero error code shows a message and reports a
                // failed save. The baseline keeps its old value.
                if (e.Error != null || result.errorcode != 0)
                {
                    SetBoxNameError(result.errorcode, e.Error);
                    FireValueSaved(this, null, false);
                    return;
                }

                if (result.errorcode == 0)
                {
                    // Moving the baseline to the saved name means later edits are compared with
                    // what the device now holds.
                    _devicenameOfOrgin =devicename;
                    FireValueSaved(this, null, true);
                }
            };

            _settingViewModel.DeviceNameSetUpdate += namesetHandler;
            _settingViewModel.DeviceNameSet(devicename);
        }

        /// <summary>
        /// Compares names without regard to case, so "Printer" matches an existing "PRINTER". The
        /// device being edited is skipped by Id. If CurrentDeviceService is null, no device is
        /// compared and the result is false.
        /// </summary>
        private bool IsHaveSameNameDevice(string devicename)
        {
            bool ishave = false;

            if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection != null)
            {
                foreach (DeviceService dev in
                        ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection)
                {
                    if (_settingViewModel.CurrentDeviceService != null &&
                        _settingViewModel.CurrentDeviceService.Properties.Id != dev.Properties.Id)
                    {
                        if (dev.Properties.Name.ToLower().Equals(devicename.ToLower()))
                        {
                            ishave = true;
                            break;
                        }
                    }
                }
            }
            return ishave;
        }

        /// <summary>
        /// Accepts only 0x20 (space) through 0x7E. "Box 1" passes, while a tab (0x09) or 'é' (0xE9)
        /// makes it return true. An empty name returns false, but Save rejects empty names before
        /// this check.
        /// </summary>
        private bool IsHaveNotRequireASCII(string devicename)
        {
            bool ishave = false;
            char[] nameSeq = devicename.ToCharArray();
            foreach (char code in nameSeq)
            {
                if (code < 0x20 || code > 0x7e)
                {
                    ishave = true;
                }
            }
            return ishave;
        }

        public override void Load(bool isReload = false)
        {
            // Skips the fetch after the first successful call unless a reload is asked for.
            if (_isLoaded && !isReload)
            {
                return;
            }

            LoadDeviceName(isReload);
            _isLoaded = true;            
        }

        private void LoadDeviceName(bool isReload)
        {
            var uc = _control as NameUC;
            if (uc == null)
            {
                return;
            }

            EventHandler<AsyncEventWithDataArgs<object>> namegetHandler = null;
            // Handles one response and then detaches itself. When the first load fails, the box
            // and the baseline are both cleared. When a reload fails, both keep their previous
            // values. On success both take the device's name and success is reported.
            namegetHandler = (s, e) =>
            {
                _settingViewModel.DeviceNameGetUpdate -= namegetHandler;

                var result = e.Data as BoxNameGetResponse;
                if (result == null)
                {
                    return;
                }

                if (e.Error != null || result.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, result.errorcode, "BoxNameGetResponse");
                    if (!isReload)
                    {
                        // Chained assignment: the baseline is set to empty first, then the box.
                        uc.DeviceName =_devicenameOfOrgin= string.Empty;
                        return;                        
                    }
                }
                else
                {
                    _log.Info("BoxNameGetResponse: name=" + result.name, this);
                    uc.DeviceName = _devicenameOfOrgin = result.name;
                    FireValueSaved(this, null, true);
                }
            };

            _settingViewModel.DeviceNameGetUpdate += namegetHandler;
            _settingViewModel.DeviceNameGet();
        }

        private void SetBoxNameError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Normal;
            // An exception takes precedence over the error code. Codes not listed below, including
            // 305 and 451, use the generic message with the code inserted and an error image. The
            // listed codes use the Normal image.
            if (e != null)
            {
                // Where string.Format is used, the line break is passed as the format argument;
                // the other keys are shown as they are.
                msg = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;

                    case 302:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;

                    case 303:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;

                    case 304:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;

                    case 306:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;

                    case 307:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;

                    case 308:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;

                    case 309:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;

                    case 305:
                    case 451:
                    default:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Error;
                        break;
                }
            }
           
            SettingMsgBox.Show(msg, string.Empty, SettingMsgBoxBtn.OK, img, _ownerWnd);
        }

        private void GetBoxNameError(int errorcode)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Normal;

            // Codes 312, 315 and 999 get the generic message with the code inserted and an error
            // image. Any other unlisted code leaves the message empty.
            switch (errorcode)
                {
                    case 300:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                        break;

                    case 301:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;

                    case 302:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;

                    case 303:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;

                    case 304:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;

                    case 305:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_030");
                        break;

                    case 306:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;

                    case 307:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;

                    case 308:
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;

                    case 309:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;

                    case 312:
                    case 315:
                    case 999:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Error;
                        break;
                }

                SettingMsgBox.Show(msg, string.Empty, SettingMsgBoxBtn.OK, img, _ownerWnd);
        }

        #endregion

        #region For Command
        public RoutedCommand ShowWebPageBtnCmd { get; set; }
        private CommandBinding ShowWebPageBtnCmdBinding { get; set; }
        private void ShowWebPageExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            _settingViewModel.ShowWeb();
        }
        private void ShowWebPageBtnCanExcuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // The help button is always enabled.
            e.CanExecute = true;
        }
        #endregion
    }
}
