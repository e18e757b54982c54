/*
 * Code-behind for the device selection panel. On load it focuses Next and registers five controls
 * with a focus manager, which then receives the panel's key presses. The Next and Back command
 * handlers forward to commands of the ISDeviceSelectViewModel found in DataContext.
 * Double-clicking a list entry raises DeviceDoubleClick unless the entry is drawn at half opacity,
 * a context menu item opens the name cell of a row for editing, and committed name edits are
 * validated and sent through the view model's UpdateName. SetAnimationForSearch spins a search
 * image and locks the detail-search check box while a search runs, and UpdateUIListDefaultItem
 * selects a row, waiting for the list to load if needed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Business;
using System.Collections.Generic;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// ISDeviceSelectPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ISDeviceSelectPanel : UserControl
    {
        /// <summary>
        /// 导航事件
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> DeviceDoubleClick;

        /// <summary>
        /// Created on the first SetAnimationForSearch call and then reused, so later calls start
        /// and stop the animation on the same transform.
        /// </summary>
        private RotateTransform _rtf;
        
        private ObrinixSettingFocusManager _focusManager = new ObrinixSettingFocusManager();
        /// <summary>
        /// Raised only from UserControl_KeyDown; its one subscriber is the focus manager's handler,
        /// attached in MainWindow_Loaded.
        /// </summary>
        private event KeyDownEventHandler<KeyEventArgs> KeyDownEvent;

        public ISDeviceSelectPanel()
        {
            InitializeComponent();
            // The labels come from the resource dictionary; the appended (_B) and (_N) make B and
            // N the buttons' access keys.
            BackBtn.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_010") + "(_B)";
            NextButton.Content = GetString.GetResourceFromResourceDictionary("G_COMMON_011") + "(_N)";
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            NextButton.Focus();
            List<ObrinixSettingFocusElement> listEle = new List<ObrinixSettingFocusElement>();
            listEle.Add(new ObrinixSettingFocusElement(2, 0, UpdateButton));//Tabフォーカス順0番目
            listEle.Add(new ObrinixSettingFocusElement(3, 1, DeviceList));//Tabフォーカス順1番目
            listEle.Add(new ObrinixSettingFocusElement(1, 2, NextButton));//Tabフォーカス順2番目
            listEle.Add(new ObrinixSettingFocusElement(1, 3, CancelBtn));//Tabフォーカス順3番目
            listEle.Add(new ObrinixSettingFocusElement(1, 4, BackBtn));//Tabフォーカス順4番目
            _focusManager.CreateRule(listEle, null);
            // Removing before adding keeps a single subscription even when Loaded fires again, as
            // it can when the control is put back into the visual tree.
            KeyDownEvent -= _focusManager.KeyDownHandler;
            KeyDownEvent += _focusManager.KeyDownHandler;
        }
        private void NextButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Calls through the as-cast result, so this handler needs DataContext to be an
        /// ISDeviceSelectViewModel.
        /// </summary>
        private void NextButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as ISDeviceSelectViewModel).IS_DeviceSelect_NextCommand.Execute();
        }
        private void BackButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void BackButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as ISDeviceSelectViewModel).IS_DeviceSelect_BackCommand.Execute(sender, null);
        }

        private void DeviceSelectNextHandler(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            // The opacity check is an exact comparison with 0.5, and a sender that is not a
            // ListBoxItem does not stop the event.
            if(null != item && item.Opacity == 0.5)
            {
                //防止点击OffLine记录无消息提示直接跳转回到上一界面 
                return;
            }

            if (null != DeviceDoubleClick)
            {
                // The event is raised with null args, so subscribers must not read them.
                DeviceDoubleClick(this,null);
            }
        }
        public void UpdateUIListDefaultItem(int iItemIndex)
        {
            // If the list is not loaded yet, the index is set from its Loaded event. That lambda
            // stays subscribed, so a later Loaded sets this index again.
            if (DeviceList.IsLoaded)
            {
                DeviceList.SelectedIndex = iItemIndex;
            }
            else
            {
                DeviceList.Loaded += (s, e) => { DeviceList.SelectedIndex = iItemIndex; };
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem rName = sender as MenuItem;
            // Rows are matched below by comparing each row's DataContext with the menu item's
            // DataContext by reference.
            object deviceService = rName?.DataContext as object;
            // The search walks the visual tree, so only rows that currently exist as visuals can
            // be found; rows removed by virtualization are not.
            var list = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<DataGridRow>(DeviceList);
            if (list.Count > 0)
            {
                DataGridRow dgr = list.Where(i => i.DataContext == deviceService)?.FirstOrDefault() as DataGridRow;
                if (null != dgr)
                {
                    var cells = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<DataGridCell>(dgr);
                    // The name cell is the one whose Tag is the string DeviceName; with no such
                    // cell nothing enters edit mode.
                    DataGridCell dgc = cells.Where(i => (i.Tag as string) == "DeviceName")?.FirstOrDefault() as DataGridCell;
                    if (null != dgc)
                    {
                        // Entering edit mode here leads, on commit or cancel, to
                        // DeviceList_CellEditEnding.
                        dgc.IsEditing = true;
                    }
                }
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.KeyDownEvent != null)
            {
                // Before the first Loaded nothing is subscribed, so key presses before then reach
                // no focus handling.
                this.KeyDownEvent.Invoke(sender, ref e);
            }
        }
        public void SetAnimationForSearch(bool isanimation)
        {
            if (null == _rtf)
            {
                _rtf = new RotateTransform();
                SearchingImage.RenderTransform = _rtf;
                // An origin of (0.5, 0.5) makes the image spin around its centre instead of its
                // top-left corner.
                SearchingImage.RenderTransformOrigin = new Point(0.5, 0.5);
            }
            if (isanimation)
            {
                SearchingImage.Visibility = Visibility.Visible;
                this.DetailSearchCheckBox.IsEnabled = false;
                // One full turn (0 to 360 degrees) per second, repeated forever; FillBehavior.Stop
                // returns the angle to its base value if the animation ends.
                DoubleAnimation animation = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1), FillBehavior.Stop);
                animation.RepeatBehavior = RepeatBehavior.Forever;
                // SnapshotAndReplace replaces any rotation already running, so a second call with
                // true restarts the spin instead of stacking a second one.
                _rtf.BeginAnimation(RotateTransform.AngleProperty, animation, System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
            }
            else
            {
                SearchingImage.Visibility = Visibility.Collapsed;
                this.DetailSearchCheckBox.IsEnabled = true;
                // Passing null removes the animation from the angle property, which stops the
                // spin.
                _rtf.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }

        /// <summary>
        /// A cancelled edit (Escape) sends nothing and is not validated. On a commit, an invalid
        /// name sets Cancel, which keeps the cell in edit mode. A valid name goes to
        /// UpdateName, and its callback stores the name in Properties.Name on success. On failure
        /// it copies Properties.Name back to DeviceName, so the grid shows the last accepted name.
        /// </summary>
        private void DeviceList_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Edits that another handler has already cancelled, and edits that were cancelled
            // rather than committed, are skipped.
            if (!e.Cancel && e.EditAction == DataGridEditAction.Commit)
            {
                ISDeviceSelectViewModel ctx = this.DataContext as ISDeviceSelectViewModel;
                if (null != ctx)
                {
                    // Only TextBox editors are checked; any other editing element ends its edit
                    // without validation or an UpdateName call.
                    if (e.EditingElement is TextBox tb)
                    {
                        string name = tb.Text;
                        var validate = ctx.ValidateName(name);
                        if (validate)
                        {
                            DeviceService ds = e.Row.DataContext as DeviceService;
                            // The callback captures ds and name, so it updates the row's item that
                            // was edited even if the grid's selection has changed by the time it
                            // runs.
                            ctx.UpdateName(name, ds, (result) =>
                            {
                                if (result)
                                {
                                    ds.Properties.Name = name;
                                }
                                else
                                {
                                    ds.DeviceName = ds.Properties.Name;
                                }
                            }, false);
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
        }
    }
}
