/*
 * Confirmation dialog that lists the records about to be deleted and lets the user drop entries
 * from the list before confirming. Yes and Cancel both run the closing animation and do their work
 * only when it ends. Yes then closes the dialog, passes the remaining records to ExecuteDeleteFunc
 * and calls SetRecordFocusDelegate with null. Cancel does the same without the delete callback.
 * DataSources is rebuilt from the DeleteRecord collection after each removal, so the callback
 * receives only the records still listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.ScheduleDialog.DeleteConfirm
{
    /// <summary>
    /// Lógica de interacción para DeleteConfirmDlg.xaml
    /// </summary>
    public partial class DeleteConfirmDlg : ObrinixAnimationDialogBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by the caller before showing the dialog. It receives the records the user confirmed.
        /// </summary>
        public Action<List<ObrinixRecord>> ExecuteDeleteFunc;
        public DelegateSetRecordFocus SetRecordFocusDelegate { get; set; }

        public delegate void DelegateSetRecordFocus(ListView listview);

        private List<ObrinixRecord> _DataSources;

        public List<ObrinixRecord> DataSources
        {
            get { return _DataSources; }
            set
            {
                _DataSources = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DataSources"));
                }
            }
        }

        /// <summary>
        /// A copy of the caller's list, so removing entries never changes the list that was passed
        /// in.
        /// </summary>
        private ObservableCollection<ObrinixRecord> _deleterecordcol;

        public ObservableCollection<ObrinixRecord> DeleteRecord
        {
            get { return _deleterecordcol; }
            set
            {
                _deleterecordcol = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DeleteRecord"));
                }
            }
        }

        /// <summary>
        /// Chooses the alert icon that matches the current theme.
        /// </summary>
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

        private DeleteConfirmDlg() : base(ActionType.Dialog)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list must be non-empty, because obrinixRecordList[0] throws on an empty list.
        /// DataSources is at first the caller's own list and is replaced by a new list after the
        /// first removal.
        /// </summary>
        public DeleteConfirmDlg(List<ObrinixRecord> obrinixRecordList) : this()
        {
            this.DataSources = obrinixRecordList;
            DeleteRecord = new ObservableCollection<ObrinixRecord>(obrinixRecordList);
            DeleteItemList.SelectedItem = obrinixRecordList[0];
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            ObrinixWindowAnimation obrinixWindowAnimation = new ObrinixWindowAnimation();

            // Closing, the delete callback and the focus reset wait until the close animation
            // ends.
            obrinixWindowAnimation.OncloseEvent += delegate
            {
                this.Close();
                if (this.ExecuteDeleteFunc != null)
                {
                    this.ExecuteDeleteFunc(this.DataSources);
                }

                if (this.SetRecordFocusDelegate != null)
                {
                    SetRecordFocusDelegate(null);
                }
            };

            obrinixWindowAnimation.WindowAnimation(WindowAction.Close, ActionType.Dialog, this);
        }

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

        /// <summary>
        /// Each pass removes the item at the current SelectedIndex, and the number of passes is
        /// fixed beforehand. Selection then moves to the item after the last removed one, or to the
        /// new last item. For example, with five items, removing index 2 leaves four and selects
        /// Items[2]. Removing index 4 leaves four, and since 4 equals Count, Items[3] is selected.
        /// </summary>
        private void DeleteItemBtn_Click(object sender, RoutedEventArgs e)
        {
            int countDeleteItem = DeleteItemList.SelectedItems.Count;

            if (countDeleteItem > 0)
            {
                int selected = 0;

                for (int i = 0; i < countDeleteItem; i++)
                {
                    selected = DeleteItemList.SelectedIndex;
                    DeleteRecord.RemoveAt(selected);
                }

                if (DeleteRecord.Count > 0)
                {
                    if (selected != DeleteRecord.Count)
                    {
                        DeleteItemList.SelectedItem = (ObrinixRecord)DeleteItemList.Items[selected];
                        DeleteItemList.ScrollIntoView(DeleteItemList.SelectedItem);
                    }
                    else
                    {
                        DeleteItemList.SelectedItem = (ObrinixRecord)DeleteItemList.Items[selected - 1];
                        DeleteItemList.ScrollIntoView(DeleteItemList.SelectedItem);
                    }
                }
                else if (DeleteRecord.Count == 0)
                {
                    // With nothing left, both buttons are disabled, so Yes can never send an empty
                    // list.
                    DeleteItemBtn.IsEnabled = false;
                    YesBtn.IsEnabled = false;
                }

                // Keeps DataSources in step with the visible list so that Yes deletes only the
                // remaining records.
                this.DataSources = DeleteRecord.ToList();
            }
        }
    }
}
