/*
 * Yes/No confirmation dialog for deleting a record: the OK and Cancel handlers store the answer
 * and close the dialog, and callers then read that answer through Msgreturn or ConfirmClickBtn,
 * which return the same field.
 */
using System.Windows.Controls;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using System.Windows;

namespace Obrinix.Presentation.HDDMovePlugin
{
    public partial class DeleteRecordConfirmationDialog : ObrinixAnimationDialogBase
    {
        public DeleteRecordConfirmationDialog()
            : base(ActionType.CANCELEXIT)
        {
            this.InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
        }
        /// <summary>
        /// Defaults to No, so a close that bypasses both buttons still reports No.
        /// </summary>
        private DeleteConfirmReturn _msgreturn = DeleteConfirmReturn.DeleteRes_No;
        public DeleteConfirmReturn Msgreturn
        {
            get{ return _msgreturn;}
        }
        /// <summary>
        /// Same value as Msgreturn; read it after the dialog closes, since it stays No unless OK
        /// was clicked.
        /// </summary>
        public DeleteConfirmReturn ConfirmClickBtn()
        {
            return _msgreturn;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // The answer is stored before CloseDialog so it is already set when the caller reads
            // it.
            _msgreturn = DeleteConfirmReturn.DeleteRes_Yes;
            this.CloseDialog();
        }
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _msgreturn = DeleteConfirmReturn.DeleteRes_No;
            CloseDialog();
        }
        public override void CloseDialog()
        {
            // Replaces the CANCELEXIT close type set at construction before the base close runs.
            _enumCloseType = ActionType.IGNOREEXIT;
            base.CloseDialog();
        }
    }
}
