using System;
using System.Windows;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// The progress dialog of a run over several items (deleting recordings, making schedules).
    /// SetVPBMessage sets the run up, F_Percentage counts one finished item, Cancel is raised by
    /// the cancel button, and CloseDialogEx closes the dialog, restoring the background or
    /// leaving it for a dialog that follows.
    /// </summary>
    public partial class ObrinixProgressBar : ObrinixAnimationDialogBase
    {
        private int _doneCount;
        private int _allCount;

        public event EventHandler Cancel;

        public ObrinixProgressBar()
            : base(ActionType.DoCloseBackground)
        {
            InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            CancelButton.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_012");
        }

        /// <summary>
        /// The number of records a delete run takes.
        /// </summary>
        public int DeleteAllCount { get; set; }

        /// <summary>
        /// Starts a run of allCount items (of the given kind) at 0 done.
        /// </summary>
        public void SetVPBMessage(PROGRESSTYPE type, int allCount)
        {
            _allCount = allCount;
            _doneCount = 0;
            ShowProgress();
        }

        /// <summary>
        /// Counts one more finished item of allCount.
        /// </summary>
        public void F_Percentage(int allCount)
        {
            _allCount = allCount;
            if (_doneCount < _allCount)
            {
                _doneCount++;
            }
            ShowProgress();
        }

        /// <summary>
        /// Closes the dialog; closeBackground false leaves the background for the dialog that
        /// follows.
        /// </summary>
        public void CloseDialogEx(bool closeBackground)
        {
            _enumCloseType = closeBackground ? ActionType.DoCloseBackground : ActionType.NoCloseBackground;
            CloseDialog();
        }

        private void ShowProgress()
        {
            Bar.Value = (0 < _allCount) ? (_doneCount * 100.0 / _allCount) : 0;
            CountText.Text = string.Format("{0} / {1}", _doneCount, _allCount);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null)
            {
                Cancel(this, EventArgs.Empty);
            }
        }
    }
}
