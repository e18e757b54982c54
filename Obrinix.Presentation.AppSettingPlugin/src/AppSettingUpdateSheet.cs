/*
 * Shows the start-up version check as a check box and keeps the user's choice as a pending value
 * until Save applies it. The panel is made on first read of Control, loaded by PrepareData, and a
 * click stores the box's current state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Update sheet (ISAppUpdateSettingPanel): whether the program looks for a newer version when
    /// it starts. The view model applies it under AppSet_StartVersionCheck.
    /// </summary>
    public class AppSettingUpdateSheet : AppSettingSheetBase
    {
        private ISAppUpdateSettingPanel _control;

        public AppSettingUpdateSheet()
        {
            SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
        }

        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_Update; }
        }

        public override string SheetName
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_11"); }
        }

        public override UserControl Control
        {
            get
            {
                if (_control == null)
                {
                    LOG.Info("Create UpdateSheet control:", this);
                    _control = new ISAppUpdateSettingPanel();
                    // The handler is attached before PrepareData, and PrepareData sets the box
                    // through UpdateStartCheckVerson rather than by a click.
                    _control.CheckBox_StartUpdate.Click += CheckBox_StartUpdate_Click;
                    PrepareData();
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        public override void PrepareData()
        {
            if (_control != null)
            {
                _control.UpdateStartCheckVerson(ViewMode.GetIsStartUpdate());
            }
        }

        private void CheckBox_StartUpdate_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate or unchecked box is stored as false; each click overwrites the same
            // key.
            SheetModifiedValue[AppSettingCategoryID.AppSet_StartVersionCheck] = _control.CheckBox_StartUpdate.IsChecked == true;
            FireValueModified(this, null);
        }

        public override void Save()
        {
            // With nothing pending, Save leaves the stored setting and the modified state alone.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }

        public override void UndoDefaultValueModified()
        {
            // Re-reads GetIsStartUpdate so the box shows the stored value again.
            SheetModifiedValue.Clear();
            PrepareData();
        }
    }
}
