/*
 * Code-behind for a dialog that lists MoveRecord items from an HDDMoveViewMode data context for
 * export. The constructor registers the window as active, and closing the window deactivates it.
 * On load the view wires renaming to the view model, decides whether the delete-video option
 * shows, clears the PcMove unknown-copy-count devices and sorts by title ascending. The name and
 * date header buttons each remember a direction and stay mutually exclusive, and every sort goes
 * through HDDSort, which keeps the user's selection across reordering. Rows request missing
 * thumbnails as they load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Diagnostics.CodeAnalysis;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using Obrinix.Business;
using Obrinix.Business.Move;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// HDDMovePluginView.xaml の相互作用ロジック
    /// </summary>
    public partial class HDDMovePluginView : ObrinixAnimationDialogBase
    {
        #region Public Method

        public HDDMovePluginView() : base(ActionType.None)
        {
            InitializeComponent();
            this.HDDExportBeginBtn.Focus();
            Loaded += HDDMovePluginView_Loaded;
            // This activation is paired with the Deactivate in the Closed handler, so the window
            // counts as active from construction until it closes.
            ObrinixActiveWnds.Activate(WindowID.HddExportWindows);
            Closed += (s, e) =>
            {
                ObrinixActiveWnds.Deactivate(WindowID.HddExportWindows);
            };
        }

        void HDDMovePluginView_Loaded(object sender, RoutedEventArgs e)
        {
            // If DataContext is not an HDDMoveViewMode, the rename hookup and the visibility
            // choice are skipped, but the clearing and the initial sort below still run.
            HDDMoveViewMode mode = DataContext as HDDMoveViewMode;
            if (mode != null)
            {
                this.HDDExportList.ExpRenameEvent += mode.HDDRenameTitle;
                // The null check treats no match as every record's device supporting title
                // updates; a single unsupported device is enough to hide the delete option.
                MoveRecord record = mode.MoveRecordCol.FindMatched(r => !r.RecordItem.CurrentDevice.Properties.IsUpdateTitleSupport);

                // 如果有不是最新版的地方一覧重命名，隐藏删除此视频选项框
                mode.DeleteVideoVisibility = (record == null) ? Visibility.Visible : Visibility.Hidden;
            }

            // A failure while clearing is only logged and not rethrown, so loading carries on and
            // the initial sort still happens.
            try
            {
                LogUtil.WriteInfo("HDDMovePluginView_Loaded() - CopyCountUnknownDevices.Clear()");
                BusinessFactoryGetter.Instance.PcMove.CopyCountUnknownDevices.Clear();
            }
            catch (Exception ex)
            {
                LogUtil.WriteInfo(string.Format("HDDMovePluginView_Loaded() - CopyCountUnknownDevices.Clear() Exception! {0}", ex));
            }

            // The initial title-ascending sort leaves the sort buttons' IsSelected and
            // IsAscendSort untouched.
            HDDSort(SortKey.SortByTitle, ListSortDirection.Ascending);
        }

        #endregion

        #region Public Interface Method

        public void CloseDialogEx(bool isStartBtn)
        {
            // Only a close caused by the start button records Export; otherwise _enumCloseType
            // keeps its current value when CloseDialog runs.
            if (isStartBtn == true)
            {
                _enumCloseType = ActionType.Export;
            }
            this.CloseDialog();
        }

        #endregion

        #region Private Methods

        private void ComboBoxTextPress_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SeparatedComboBox comboBox = sender as SeparatedComboBox;
            // Adding Count before the modulo keeps the index non-negative and wraps past the end:
            // with 3 items, index 2 becomes (2+1+3)%3 = 0, and no selection (-1) becomes
            // (-1+1+3)%3 = 0.
            int nextIndex = (comboBox.SelectedIndex + 1 + comboBox.Items.Count) % comboBox.Items.Count;
            comboBox.SelectedItem = comboBox.Items[nextIndex];
        }
        private void ComboBoxTextPress_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void HDDBtnMouseEnter(object sender, MouseEventArgs e)
        {
            ObrinixButton btn = sender as ObrinixButton;
            if (null != btn)
            {
                btn.MouseOver = true;
            }
        }

        private void HDDBtnMouseLeave(object sender, MouseEventArgs e)
        {
            ObrinixButton btn = sender as ObrinixButton;
            if (null != btn)
            {
                btn.MouseOver = false;
            }
        }

        private void HDDNameSortBtn_Click(object sender, RoutedEventArgs e)
        {
            ObrinixButton btn = sender as ObrinixButton;

            if (btn == null)
            {
                return;
            }

            // The first click on an unselected button selects it, clears the date button's
            // selection and sorts in the direction that button remembers. Each later click on the
            // selected button flips IsAscendSort and sorts that way, so a selected ascending
            // button sorts descending on the next click.
            ListSortDirection direction = ListSortDirection.Descending;

            if (btn.IsSelected == true)
            {
                if (btn.IsAscendSort == true)
                {
                    btn.IsAscendSort = false;
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    btn.IsAscendSort = true;
                    direction = ListSortDirection.Ascending;
                }
            }
            else
            {
                btn.IsSelected = true;
                btn.MouseOver = false;
                HDDDateSortBtn.IsSelected = false;
                if (btn.IsAscendSort == true)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    direction = ListSortDirection.Descending;
                }
            }

            HDDSort(SortKey.SortByTitle, direction);
        }

        /// <summary>
        /// This uses the same logic as the name button with the roles swapped: it selects this
        /// button, deselects the name button and sorts by date.
        /// </summary>
        private void HDDDateSortBtn_Click(object sender, RoutedEventArgs e)
        {
            ObrinixButton btn = sender as ObrinixButton;

            if (btn == null)
            {
                return;
            }

            ListSortDirection direction = ListSortDirection.Descending;

            if (btn.IsSelected == true)
            {
                if (btn.IsAscendSort == true)
                {
                    btn.IsAscendSort = false;
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    btn.IsAscendSort = true;
                    direction = ListSortDirection.Ascending;
                }
            }
            else
            {
                btn.IsSelected = true;
                btn.MouseOver = false;
                HDDNameSortBtn.IsSelected = false;
                if (btn.IsAscendSort == true)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    direction = ListSortDirection.Descending;
                }
            }

            HDDSort(SortKey.SortByDate, direction);
        }

        private void HDDSort(SortKey sortKey, ListSortDirection direction)
        {
            HDDMoveViewMode mode = DataContext as HDDMoveViewMode;
            // The selected records are copied out first because UnselectAll empties SelectedItems.
            // They are re-added after the sort, so the selection follows the records rather than
            // their old positions.
            List<MoveRecord> tmp = new List<MoveRecord>();
            foreach (MoveRecord item in HDDExportList.SelectedItems)
            {
                tmp.Add(item);
            }

            HDDExportList.UnselectAll();

            if (mode != null)
            {
                IComparer<MoveRecord> cmp = ObrinixExportListSortCustomCompareFactory.GetHDDCompare(sortKey, direction);
                ObrinixObservableCollectionExtension.Sort(mode.MoveRecordCol, cmp, direction);
            }

            foreach (MoveRecord item in tmp)
            {
                HDDExportList.SelectedItems.Add(item);
            }
            
            // This scrolls to the first of the restored selected records so that it stays in view
            // after reordering.
            HDDExportList.ScrollIntoView(HDDExportList.SelectedItem);
        }

        /// <summary>
        /// This reapplies the current sort from the buttons' stored state. With neither button
        /// selected it does nothing; if both are selected, the date sort runs first and the title
        /// sort last, so the title order is what remains.
        /// </summary>
        public void ReFreshHDDSort()
        {
            if (HDDDateSortBtn.IsSelected == true)
            {
                if (HDDDateSortBtn.IsAscendSort == true)
                {
                    HDDSort(SortKey.SortByDate, ListSortDirection.Ascending);
                }
                else
                {
                    HDDSort(SortKey.SortByDate, ListSortDirection.Descending);
                }
            }
            if (HDDNameSortBtn.IsSelected == true)
            {
                if (HDDNameSortBtn.IsAscendSort == true)
                {
                    HDDSort(SortKey.SortByTitle, ListSortDirection.Ascending);
                }
                else
                {
                    HDDSort(SortKey.SortByTitle, ListSortDirection.Descending);
                }
            }
        }

        #endregion

        private void OnListViewItemLoaded(object sender, RoutedEventArgs e)
        {
            // Each row queues a thumbnail fetch for its record only when the record has none, so
            // thumbnails are requested row by row as rows load.
            MoveRecord record = (sender as ListViewItem).DataContext as MoveRecord;
            if (record != null && record.RecordItem.Record.thumbnail == null)
            {
                VideoInfoAdditionalQueue.GetInstance().GetAsync(record.RecordItem, VideoInfoAdditionalQueue.UseType.ListView);
            }
        }
    }
}
