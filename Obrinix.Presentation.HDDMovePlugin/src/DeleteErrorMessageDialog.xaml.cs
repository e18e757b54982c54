/*
 * Shows a dialog that lists failed delete entries, binding the caller's list directly to its list
 * box. When the dialog is closed through its CloseDialog override, the close type is reset to
 * NONE.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// DeleteErrorMessageDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class DeleteErrorMessageDialog : ObrinixAnimationDialogBase
    {
        private List<ObrinixDataSourceForDeleteFailed> _ErrorMessageList = new List<ObrinixDataSourceForDeleteFailed>();
        public List<ObrinixDataSourceForDeleteFailed> ErrorMessageList
        {
            get { return _ErrorMessageList; }
            set { _ErrorMessageList = value; }
        }

        private string _SourceType;
        public string SourceType
        {
            get { return _SourceType; }
            set { _SourceType = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DeleteErrorMessageDialog(string sourcetype, List<ObrinixDataSourceForDeleteFailed> errormessagelist)
            : base(ActionType.NONE)
        {
            ErrorMessageList = errormessagelist;
            SourceType = sourcetype;
            InitializeComponent();
            // ItemsSource is set after InitializeComponent, which creates the list box field. It
            // is the caller's own List instance, which raises no change notifications, so entries
            // added later do not show up.
            EPGScheduleFailedDetailListBox.ItemsSource = ErrorMessageList;
        }

        /// <summary>
        /// OKボタンの処理
        /// </summary>
        /// <param name="sender">イベント元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.CloseDialog();
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        public override void CloseDialog()
        {
            // The close type is reset to NONE before the base close runs, both for the OK button
            // and for other callers.
            this._enumCloseType = ActionType.NONE;

            base.CloseDialog();
        }

    }
}
