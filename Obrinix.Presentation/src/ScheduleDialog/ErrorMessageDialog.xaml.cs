/*
 * Shows a dialog listing the items whose deletion failed, with only an OK action. The constructor
 * stores the list and source type, builds the XAML, binds the list box to the list and makes the
 * dialog its own data context. AlertImage then picks the light or dark alert icon from the current
 * theme, and both the button and CloseDialog close with the OK result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Presentation.ScheduleDialog
{
    public partial class ErrorMessageDialog : ObrinixAnimationDialogBase
    {
        public List<ObrinixDataSourceForDeleteFailed> ErrorMessageList
        {
            get { return _ErrorMessageList; }
            set { _ErrorMessageList = value; }
        }
        public string SourceType
        {
            get { return _SourceType; }
            set { _SourceType = value; }
        }

        /// <summary>
        /// Re-reads the theme setting on every get, so it reflects the mode current when the
        /// binding evaluates; any mode other than Light gets the dark-theme icon.
        /// </summary>
        public string AlertImage
        {
            get
            {
                if(AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_dialog_alert.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_dialog_alert.png";
                }
            }

        }

        private List<ObrinixDataSourceForDeleteFailed> _ErrorMessageList = new List<ObrinixDataSourceForDeleteFailed>();
        private string _SourceType;
        /// <summary>
        /// エラーが起きたリストのメッセージを表示するダイアログ。
        /// </summary>
        public ErrorMessageDialog(string sourcetype, List<ObrinixDataSourceForDeleteFailed> errormessagelist)
            : base(ActionType.Ok)
        {
            this.ErrorMessageList = errormessagelist;
            this.SourceType = sourcetype;
            InitializeComponent();
            // ItemsSource is set after InitializeComponent because the list box exists only after
            // the XAML is loaded.
            this.EPGScheduleFailedDetailListBox.ItemsSource = this.ErrorMessageList;
            // With the dialog as DataContext, XAML bindings such as AlertImage and SourceType
            // resolve against these properties.
            this.DataContext = this;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseDialog();
        }

        public override void CloseDialog()
        {
            // The close type is forced to OK before the base close, so any path through this
            // override reports OK.
            _enumCloseType = ActionType.Ok;
            base.CloseDialog();
        }
    }
}
