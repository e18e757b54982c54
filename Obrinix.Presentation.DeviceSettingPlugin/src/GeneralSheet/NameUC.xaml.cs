/*
 * A text box editor for the device name that reports each text change to its sheet as a key/value
 * pair tagged DeviceBody_DeviceName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Obrinix.Common;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// NameUC.xaml の相互作用ロジック
    /// </summary>
    public partial class NameUC
    {
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<SettingCategoryId, object>>> UserChannged;


        public NameUC()
        {
            InitializeComponent();
        }


        #region Properties

        /// <summary>
        /// Setting this also raises TextChanged, so assignments made in code reach UserChannged
        /// just as typing does.
        /// </summary>
        public string DeviceName
        {
            get { return DeviceNameTB.Text; }
            set
            {
                DeviceNameTB.Text = value;
            }
        }

        #endregion

        #region Event Handler
        private void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            if (UserChannged != null)
            {
                // The value is boxed as object, so receivers must cast it back to string.
                var item = new KeyValuePair<SettingCategoryId, object>(SettingCategoryId.DeviceBody_DeviceName, tb.Text);
                UserChannged(this, new AsyncEventWithDataArgs<KeyValuePair<SettingCategoryId, object>>(item));
            }
        }
        #endregion
    }
}
