/*
 * Modal confirmation dialog for deleting recordings. The result starts as DeleteRes_No and only
 * the OK button changes it to DeleteRes_Yes, so any other way of closing reports No. Both buttons
 * close through the CloseDialog override, which sets the close type to AbbortAtinit before the
 * base close runs. Msgreturn and ConfirmClickBtn return the same stored value.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// DeleteRecordConfirmationDialog.xaml クラス
    /// </summary>
    public partial class DeleteRecordConfirmationDialog : ObrinixAnimationDialogBase
    {
        /// <summary>
        /// 删除录像确认窗的返回状态
        /// </summary>
        public DeleteConfirmReturn Msgreturn
        {
            get
            {
                return _msgreturn;
            }
        }

        /// <summary>
        /// 删除录像确认窗的返回状态
        /// </summary>
        private DeleteConfirmReturn _msgreturn = DeleteConfirmReturn.DeleteRes_No;

        /// <summary>
        /// 删除录像确认窗
        /// </summary>
        public DeleteRecordConfirmationDialog()
            : base(ActionType.ActiveAbort)
        {
            InitializeComponent();
            // The window title comes from the APP_NAME string resource.
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
        }

        /// <summary>
        /// 取得点击按钮的类型（确定、取消
        /// </summary>
        /// <returns>確定、取消の状態</returns>
        public DeleteConfirmReturn ConfirmClickBtn()
        {
            return _msgreturn;
        }

        /// <summary>
        /// 点击确定按钮之后反应事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            _msgreturn = DeleteConfirmReturn.DeleteRes_Yes;

            // The result is set before closing, so it can be read once the dialog has closed.
            CloseDialog();
        }

        /// <summary>
        /// 点击取消按钮的反应事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _msgreturn = DeleteConfirmReturn.DeleteRes_No;

            CloseDialog();
        }

        /// <summary>
        /// Override CloseDialog()
        /// </summary>
        public override void CloseDialog()
        {
            //强制转化当前状态为开始关闭
            _enumCloseType = ActionType.AbbortAtinit;

            //调用父类的关闭动作
            base.CloseDialog();
        }
    }
}
