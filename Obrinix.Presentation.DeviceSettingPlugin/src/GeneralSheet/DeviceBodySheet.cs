/*
 * Defines the root sheet of the General device settings, with Id General_Body and a localized
 * name, and reports five child sheet types through GetChildTypes. Save and Load are empty, so this
 * sheet reads and writes no setting values itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Setting.WebApi;


namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// 機器設定シート
    /// </summary>
    public class DeviceBodySheet : SettingSheetBase
    {
        #region fields

        /// <summary>
        /// Nothing in this class assigns this field, so Control returns null for this sheet.
        /// </summary>
        private UserControl _control;

        #endregion

        #region override properties

        public override int Id
        {
            get { return (int)SheetCategoryId.General_Body; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_01"); }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        public override UserControl Control
        {
            get { return this._control; }
        }

        #endregion

        #region override Method

        /// <summary>
        /// Returns the sheets placed under this root, including DeviceInitializeSheet, which
        /// reports IsRoot false.
        /// </summary>
        public override Type[] GetChildTypes()
        {
            return new Type[] { typeof(NameSheet),
                                typeof(HDDInfoSheet),
                                typeof(UpdateSheet),
                                typeof(DeviceInitializeSheet),
                                typeof(BcasCardSheet)
            };
        }

        public override void Save(bool isSave = true)
        {
        }

        public override void Load(bool isReload = false)
        {
        }
        #endregion
    }
}
