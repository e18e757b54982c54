/*
 * Code-behind for a recording settings panel. Two combo boxes report their selected index through
 * UIChanged: RecordDevice under SNRefresh and DeviceList under ChannelNumber. UpdateHDDCategory
 * checks the radio button that matches a given HDD category. Both selection handlers share the
 * IsDataPrepareFromDB flag, which starts true and is cleared by whichever handler runs first. As a
 * result, only the very first selection change across both boxes is held back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppRecordingSetting.xaml
    /// </summary>
    public partial class ISAppRecordingSetting : UserControl
    {
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

        /// <summary>
        /// Shared by both selection handlers; it stays true until the first selection change in
        /// either box.
        /// </summary>
        bool IsDataPrepareFromDB = true;

        public ISAppRecordingSetting()
        {
            InitializeComponent();
        }

        public void LockUIChanngedEvent()
        {
        }

        public void ReleaseUIChangedEvent()
        {
        }

        /// <summary>
        /// Update HDD Category
        /// </summary>
        /// <param name="category"></param>
        public void UpdateHDDCategory(AppSettingHDDCategoryEnum category)
        {
            // Any category other than INSIDE or EXTERNAL leaves both radio buttons unchanged.
            switch (category)
            {
                case AppSettingHDDCategoryEnum.INSIDE:
                {
                    RB_Indside.IsChecked = true;
                    break;
                }
                case AppSettingHDDCategoryEnum.EXTERNAL:
                {
                    RB_External.IsChecked = true;
                    break;
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsDataPrepareFromDB == false)
            {
                // The index is boxed as the object payload; WPF reports -1 when nothing is
                // selected.
                object dataSource = this.RecordDevice.SelectedIndex;

                UIChanged.Invoke(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.SNRefresh, dataSource)));

            }
            // Cleared on every call. If DeviceList fires first, for example, the first
            // RecordDevice change is already reported.
            IsDataPrepareFromDB = false;
        }

        private void DeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsDataPrepareFromDB == false)
            {
                object dataSource = this.DeviceList.SelectedIndex;

                // Pairs the DeviceList index with ChannelNumber, so the listener can tell it apart
                // from the RecordDevice event.
                UIChanged.Invoke(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.ChannelNumber, dataSource)));

            }
            IsDataPrepareFromDB = false;
        }
    }
}
