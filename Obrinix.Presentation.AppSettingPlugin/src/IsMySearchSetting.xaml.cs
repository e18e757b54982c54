namespace Obrinix.Presentation.AppSettingPlugin
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using Obrinix.Common;
    using Obrinix.Presentation.ComDef;

    /// <summary>
    /// Interaction logic for IsMySearchSetting.xaml
    /// </summary>
    public partial class IsMySearchSetting : UserControl
    {
        /// <summary>
        /// Raised when the setting UI changes.
        /// </summary>
        public System.EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsMySearchSetting" /> class.
        /// </summary>
        public IsMySearchSetting()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// SelectionChanged is a routed event, so a selection change inside any child control, such
        /// as a ComboBox within a tab, bubbles here too and also raises UIChanged.
        /// </summary>
        private void SearchTabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the category SELECT_ISMYSEARCH is sent, with a null value, so the host must
            // read the current state itself.
            if (this.UIChanged != null)
                this.UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.SELECT_ISMYSEARCH, null), null, false, null, null));
        }
    }
}
