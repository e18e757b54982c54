/*
 * Fills a read-only HDD information page from the recorder in two stages: one HDD list request,
 * then one information request per listed HDD, sent one at a time. Each answer arrives through a
 * view-model event whose handler removes itself before doing anything else. UI changes are posted
 * to the control's dispatcher. The list answer enables the external tab and starts the chain. Each
 * information answer fills the internal or external fields by the entry's internalFlag, then asks
 * for the next HDD.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using GetString = Obrinix.Presentation.ComDef.GetString;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// HDD information page under the device body: asks the recorder for its HDD list, then for
    /// each HDD's information, and shows the internal HDD's name and size and the external HDD's
    /// name (the external tab is disabled when there is none).
    /// </summary>
    public class HDDInfoSheet : SettingSheetBase
    {
        /// <summary>
        /// Created on the first read of Control. The handlers reach Control.Dispatcher before
        /// touching _control, so it exists when they set its fields.
        /// </summary>
        private HDDInfoUC _control;

        public override int Id
        {
            get { return (int)SheetCategoryId.General_HDDInfo; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_03"); }
        }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override UserControl Control
        {
            get
            {
                if (_control == null)
                {
                    _control = new HDDInfoUC();
                }
                return _control;
            }
        }

        /// <summary>
        /// Nothing is saved: the page only shows values read from the recorder.
        /// </summary>
        public override void Save(bool isSave = true)
        {
        }

        public override void Load(bool isReload = false)
        {
            // A second Load without isReload sends no request.
            if (_isLoaded && !isReload)
            {
                return;
            }

            EventHandler<AsyncEventWithDataArgs<object>> hddlistgetHandler = null;
            hddlistgetHandler = (s, e) =>
            {
                // Removed first, so each request is handled once and a reload's handler does not
                // stack on this one.
                _settingViewModel.HDDListGetUpdate -= hddlistgetHandler;
                HDDListGetResponse response = e.Data as HDDListGetResponse;
                if (e.Error != null || response == null || response.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, response == null ? 0 : response.errorcode, "HDDListGet");
                    return;
                }
                // A copy, so GetHddInfo can use it up with RemoveAt; a null HDD array gives an
                // empty list and no information requests.
                var hdds = new List<HDDListGetResponse.Hdd>(response.HDD ?? new HDDListGetResponse.Hdd[0]);
                Control.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _control.HDDExternalItem.IsEnabled = hdds.Exists(h => h.internalFlag != 0);
                    GetHddInfo(hdds);
                }));
            };
            _settingViewModel.HDDListGetUpdate += hddlistgetHandler;
            _settingViewModel.HDDListGet();

            // Set when the request is sent, not when it answers, so a failed list is not asked for
            // again unless isReload is true.
            _isLoaded = true;
        }

        /// <summary>
        /// Asks for the first HDD of the list, shows it, and goes on with the rest.
        /// </summary>
        private void GetHddInfo(List<HDDListGetResponse.Hdd> hdds)
        {
            if (hdds.Count == 0)
            {
                return;
            }
            HDDListGetResponse.Hdd item = hdds[0];
            hdds.RemoveAt(0);

            EventHandler<AsyncEventWithDataArgs<object>> hddinfogetHandler = null;
            hddinfogetHandler = (s, e) =>
            {
                _settingViewModel.HDDInfoGetUpdate -= hddinfogetHandler;
                HDDInfoGetResponse response = e.Data as HDDInfoGetResponse;
                if (e.Error != null || response == null || response.errorcode != 0 || response.HDD == null)
                {
                    ErrorOrErrorcodeLog(e.Error, response == null ? 0 : response.errorcode, "HDDInfoGet");
                }
                Control.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (response != null && response.HDD != null && e.Error == null && response.errorcode == 0)
                    {
                        if (item.internalFlag == 0)
                        {
                            _control.HardDiskName.Text = response.HDD.name;
                            // Bytes in decimal gigabytes with one decimal: 500107862016 gives
                            // "500.1GB".
                            _control.HDDInternalTotalSizeTB.Text = string.Format("{0:F1}GB", response.HDD.totalVolumeSize / 1000000000.0);
                        }
                        else
                        {
                            _control.HardDiskNametext.Text = response.HDD.name;
                        }
                    }
                    // Called even after a failed answer, so one bad HDD does not stop the rest;
                    // the chain ends when the list is empty.
                    GetHddInfo(hdds);
                }));
            };
            _settingViewModel.HDDInfoGetUpdate += hddinfogetHandler;
            _settingViewModel.HDDInfoGet(item.id);
        }
    }
}
