/*
 * A list of items whose rows contain check boxes. It reports each check-box change to subscribers,
 * tagged with the row it belongs to. It can also disable one row by index. Row containers are
 * created by the ListView only after loading, so SetDisableItem stores the index and starts a 100
 * ms timer, either at once or from the list's Loaded handler. Each tick calls DisableCurrentPCItem
 * until the generator yields the container, then the timer stops. If the container is not loaded
 * yet, the row is disabled from its own Loaded handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Obrinix.Common;
using System.Windows.Controls.Primitives;

namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    /// <summary>
    /// DMSUC.xaml 的交互逻辑
    /// </summary>
    public partial class DMSUC : UserControl
    {
        /// <summary>
        /// Raised with the ListViewItem that holds the toggled check box, not the check box itself.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ListViewItem>> CheckBoxCheckedChanged;
        
        public DMSUC()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// 找到指定父类型
        /// </summary>
        /// <typeparam name="parentControl"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private parentControl FinVisualParent<parentControl>(DependencyObject obj) where parentControl : DependencyObject
        {
            if (obj == null)
            {
                return default(parentControl);
            }

            // Recursive walk up the visual tree: the direct parent is returned if it matches,
            // otherwise the search continues from it. Reaching the root gives a null parent, which
            // ends the recursion through the null check above and yields default (null).
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            if (parent != null && parent is parentControl)
            {
                return (parentControl)parent;
            }

            parentControl go = FinVisualParent<parentControl>(parent);
            if (go != null)
            {
                return go;
            }

            return default(parentControl);
        }
        
        private void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            // Climbs from the check box to its enclosing row, so handlers get the data item
            // through item.Content.
            ListViewItem item = FinVisualParent<ListViewItem>(checkBox);
            if (item.Content != null)
            {
                // The event only fires for rows that carry content. The args wrap the row with no
                // extra data.
                if (CheckBoxCheckedChanged != null)
                {
                    CheckBoxCheckedChanged(this, new AsyncEventWithDataArgs<ListViewItem>(item, null, false, null, null));
                }

            }
        }

        /// <summary>
        /// Created lazily on the first SetDisableItem call and reused for later calls.
        /// </summary>
        DispatcherTimer _timer = null;

        /// <summary>
        /// Row to disable, read by DisableCurrentPCItem on each tick. A later SetDisableItem call
        /// overwrites it.
        /// </summary>
        private int _index = -1;
        /// <summary>
        /// 设置要禁用的当前选项
        /// </summary>
        /// <param name="index"></param>
        public void SetDisableItem(int index)
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                _timer.Tick += _timer_Tick;
            }
            _index = index;
            
            // Once loaded, the timer starts only when the index is within the current items. For
            // example, index 2 needs Items.Count of at least 3. Otherwise nothing is scheduled.
            if (DLNAList.IsLoaded)
            {
                if (DLNAList.Items.Count >= index + 1)
                {
                    _timer.Start();
                }
            }
            else
            {
                // Before loading, the work is deferred to DLNAList_Loaded, which starts the timer
                // and makes one immediate attempt.
                DLNAList.Loaded += DLNAList_Loaded;
            }

        }

        private void DLNAList_Loaded(object sender, RoutedEventArgs e)
        {
            _timer.Start();
            DisableCurrentPCItem();
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            DisableCurrentPCItem();
        }

        private void DisableCurrentPCItem()
        {
            if (DLNAList.ItemContainerGenerator == null)
            {
                return;
            }
            // Polling continues while containers are still being generated. Error is also accepted
            // so the lookup is still tried in that state.
            if (DLNAList.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated || DLNAList.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.Error)
            {
                // Null while the row's container does not exist yet. In that case the timer is
                // left running and the next tick retries.
                ListViewItem item = DLNAList.ItemContainerGenerator.ContainerFromIndex(_index) as ListViewItem;

                if (item != null)
                {
                    // A container that exists but is not yet loaded is disabled later by
                    // item_Loaded.
                    if (item.IsLoaded)
                    {
                        item.IsEnabled = false;
                    }
                    else
                    {
                        item.Loaded += item_Loaded;
                    }
                    // Stops polling once a container was found, whether it was disabled now or
                    // deferred to its Loaded event.
                    _timer.Stop();

                }
            }
        }

        /// <summary>
        /// Runs when a deferred row finishes loading and disables it.
        /// </summary>
        void item_Loaded(object sender, RoutedEventArgs e)
        {
            ListViewItem item = sender as ListViewItem;
            if (item != null)
            {
                item.IsEnabled = false;
            }
        }
    }
}
