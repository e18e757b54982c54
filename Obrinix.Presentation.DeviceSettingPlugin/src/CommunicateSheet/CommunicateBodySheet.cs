/*
 * Root settings sheet for the communication category. It takes its identifier from SheetCategoryId
 * and its localized title from the resource dictionary, and it returns NetInfoSheet and DMSSheet
 * as its child types. It holds no values of its own, so Save and Load do nothing, and Control
 * stays null because nothing here assigns it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    public class CommunicateBodySheet : SettingSheetBase
    {
        #region ISettingSheet Members

        private UserControl _control = null;
        public override UserControl Control
        {
            get
            {
                return _control;
            }
        }
        public override int Id
        {
            get { return (int)SheetCategoryId.Communicate_Body; }
        }
        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_07"); }
        }

        public override bool IsRoot
        {
            get { return true; }
        }
        public override void Save(bool isSave = true)
        {

        }
        public override void Load(bool isReload = false)
        {
        }
        public override Type[] GetChildTypes()
        {
            // A new array is built on each call, listing NetInfoSheet first and DMSSheet second.
            return new Type[] { typeof(NetInfoSheet), typeof(DMSSheet)};
        }
        #endregion
    }
}
