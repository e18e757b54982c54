/*
 * Reports the area picked in AreaComboBox to UIChanged subscribers as an IsInterestedRecord
 * setting change, paired with that area's id. The first selection change is skipped, and every
 * later one with a selection is reported.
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
    /// IsInterestedRecordSetting.xaml 的交互逻辑
    /// </summary>
    public partial class IsInterestedRecordSetting : UserControl
    {
        /// <summary>
        /// Stays true until the first SelectionChanged, so the selection set while the UI first
        /// loads is not reported as a change.
        /// </summary>
        private bool _isFirstUIStart = true;

        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

        public IsInterestedRecordSetting()
        {
            InitializeComponent();
        }

        private void AreaComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isFirstUIStart && AreaComboBox.SelectedIndex >= 0)
            {
                var id = AreaId.UnknownArea;
                // Looks the area up by position, so the combo items must follow the order of
                // AreaIdItem.AreaIds.
                id = AreaIdItem.AreaIds.ElementAt(AreaComboBox.SelectedIndex).Id;
                UIChanged(this,
                          new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(
                              new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.IsInterestedRecord,
                                                                             id), null, false, null, null));
            }
            // Cleared outside the if, so even a first event with no selection (index -1) ends the
            // startup phase.
            _isFirstUIStart = false;
        }
    }
}
