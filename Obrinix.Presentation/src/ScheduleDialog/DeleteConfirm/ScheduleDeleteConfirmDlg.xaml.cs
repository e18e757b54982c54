/*
 * Confirmation dialog for deleting recording schedules that shows the given list as it is, with no
 * way to edit it. Yes and Cancel both start the closing animation and do their work only when it
 * ends. Yes closes the dialog, passes DataSources to ExecuteDeleteFunc and calls
 * SetRecordFocusDelegate with null, while Cancel only closes and resets focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.ScheduleDialog.DeleteConfirm
{
    /// <summary>
    /// ScheduleDeleteConfirmDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class ScheduleDeleteConfirmDlg : ObrinixAnimationDialogBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by the caller before showing the dialog. It receives the same list given to the
        /// constructor.
        /// </summary>
        public Action<List<ObrinixRecordingSchedule>> ExecuteDeleteFunc;
        public DelegateSetRecordFocus SetRecordFocusDelegate { get; set; }

        public delegate void DelegateSetRecordFocus(ListView listview);
        private List<ObrinixRecordingSchedule> dataSources;

        public List<ObrinixRecordingSchedule> DataSources
        {
            get { return dataSources; }
            set
            {
                dataSources = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DataSources"));
                }
            }
        }

        public string AlertImage
        {
            get
            {
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Normal)
                {
                    return (@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/WindowCommon/icon_alert.png");
                }
                else
                {
                    return (@"/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/WindowCommon/icon_alert.png");
                }
            }
        }

        private ScheduleDeleteConfirmDlg() : base(ActionType.Dialog)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list is stored as it is, without a copy, and the delete callback receives this same
        /// list.
        /// </summary>
        public ScheduleDeleteConfirmDlg(List<ObrinixRecordingSchedule> deleteRecordinglist) : this()
        {
            this.DataSources = deleteRecordinglist;
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            ObrinixWindowAnimation obrinixWindowAnimation = new ObrinixWindowAnimation();

            obrinixWindowAnimation.OncloseEvent += delegate
            {
                // The dialog closes before the delete callback runs, so the callback runs while
                // the window is already closed.
                this.Close();
                if (ExecuteDeleteFunc != null)
                {
                    ExecuteDeleteFunc(this.DataSources);
                }

                if (this.SetRecordFocusDelegate != null)
                {
                    SetRecordFocusDelegate(null);
                }
            };

            obrinixWindowAnimation.WindowAnimation(WindowAction.Close, ActionType.Dialog, this);
        }

        /// <summary>
        /// Closes without calling ExecuteDeleteFunc, so nothing is deleted.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ObrinixWindowAnimation obrinixWindowAnimation = new ObrinixWindowAnimation();

            obrinixWindowAnimation.OncloseEvent += delegate
            {
                this.Close();

                if (this.SetRecordFocusDelegate != null)
                {
                    SetRecordFocusDelegate(null);
                }
            };

            obrinixWindowAnimation.WindowAnimation(WindowAction.Close, ActionType.Dialog, this);
        }
    }
}
