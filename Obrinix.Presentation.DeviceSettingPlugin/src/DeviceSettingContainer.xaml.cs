/*
 * Hosts a device's settings as a tree of setting sheets, with the selected sheet's control shown
 * in a side panel and OK, Cancel and Apply buttons below. On first load, every public concrete
 * ISettingSheet type in this assembly is created by reflection and given the shared DeviceOperator
 * and the owner window. The sheets are then sorted by Id and hung under the root sheets. Sheets
 * report edits through ValueModified, which enables Apply, and report save results through
 * ValueSaved, whose handler switches the shown sheet and may close the window. Apply's enabled
 * state serves as the flag for unsaved edits, which tree navigation, OK and window closing all
 * read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Business;
using GetString = Obrinix.Presentation.ComDef.GetString;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.ComDef;
using System.ComponentModel;
using Obrinix.Common;
using System.Windows.Input;
using System.Linq;
using System.Windows.Threading;


namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// DeviceSettingContainer.xaml Business logic Interaction
    /// </summary>
    public partial class DeviceSettingContainer : UserControl
    {
        ///<summary> device Operation data </summary>
        private DeviceOperator _deviceViewModel;
        ///<summary> ok button click </summary>
        private bool _isOkBtnClick;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ds">Selected device information</param>
        public DeviceSettingContainer(DeviceService ds)
        {
            InitializeComponent();

            // Publishes ds as the current device on the common factory's device manager; the
            // Unloaded handler reads this value back.
            ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice = ds;
            // This single DeviceOperator is handed to every sheet in CreateAllSheet and released
            // with UnSetup in DeviceSettingWnd_Closed.
            this._deviceViewModel = new DeviceOperator(ds);

            // Sheet creation waits for Loaded because each sheet needs the hosting window as
            // OwnerWnd, and Window.GetWindow cannot find a window while the control is still being
            // constructed.
            Loaded += new RoutedEventHandler(DeviceSettingWnd_Loaded);
            Unloaded += new RoutedEventHandler(DeviceSettingContainer_Unloaded);
            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
            OkButton.Click += new RoutedEventHandler(OkButton_Click);
            // KeyDown only acts on F5, which forces the shown sheet to reload.
            KeyDown += new KeyEventHandler(DeviceSettingWnd_KeyDown);
        }

        private void DeviceSettingContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Marks the event handled when there is no hosting window or the window is not
            // visible.
            Window window = Window.GetWindow(this);
            if (window == null || window.Visibility != Visibility.Visible)
            {
                ///<summary> close </summary>
                e.Handled = true;
            }

            if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice == null)
            {
                ///<summary> Selected device is empty </summary>
                return;
            }
        }

        /// <summary>
        /// Runs before the tree's own key handling, so marking the event handled suppresses the
        /// built-in navigation; Left is always swallowed, so it never collapses an item or jumps to
        /// the parent.
        /// </summary>
        private void SettingTree_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ///Up key pressed
            if (e.Key == Key.Up)
            {
                // Up from a root, or from the first child of a root, is taken over here instead of
                // landing on the root header. Example: with roots A (a1, a2) and B (b1) and b1
                // selected, IsTheFirstSubItem returns B, FindUpFocusItem finds B at index 1, and
                // FindLastChildItemFocus expands A and focuses a2. For the first root or its first
                // child nothing gets focus, but the key is still handled, so Up does nothing
                // there.
                TreeViewItem currentrootitem = null;
                ///<summary> cancel up </summary>
                if (IsTheFirstSubItem(ref currentrootitem) && currentrootitem != null)
                {
                    FindUpFocusItem(currentrootitem);
                    e.Handled = true;
                    return;
                }
            }
            /// Left Key Pressed
            else if (e.Key == Key.Left)
            {
                ///<summary> cancel left</summary>
                e.Handled = true;
            }
        }

        /// <summary>
        /// Passing true bypasses a sheet's already-loaded check; BcasCardSheet.Load, for example,
        /// skips its card query when _isLoaded is set unless isReload is true.
        /// </summary>
        private void DeviceSettingWnd_KeyDown(object sender, KeyEventArgs e)
        {
            ///<summary> Press the F5 key </summary>
            if (e.Key == Key.F5)
            {
                //Load the selected item again
                if (_currentSheet != null)
                {
                    _currentSheet.Load(true);
                }
            }
        }

        /// <summary>
        /// Check if it is the first sub item
        /// </summary>
        /// <param name="currentrootitem">Corresponding root item</param>
        /// <returns>true::The first sub item  false::Not the first sub item</returns>
        private bool IsTheFirstSubItem(ref TreeViewItem currentrootitem)
        {
            // Scans the roots in order and stops at the first match, where the selection is either
            // that root itself or its first child; the matching root is returned through
            // currentrootitem. With no selection it returns false at once, and it also returns
            // false at the first root whose Tag is not an ISettingSheet.
            bool isfind = false;
            TreeViewItem curitem = SettingTree.SelectedItem as TreeViewItem;
            if (curitem == null)
            {
                ///<summary> cancel up </summary>
                return isfind;
            }

            for (int i = 0; i <SettingTree.Items.Count && !isfind;i++ )
            {
                TreeViewItem rootitem = SettingTree.Items[i] as TreeViewItem;
                if (rootitem != null)
                {
                    if (rootitem == curitem)
                    {
                        isfind = true;
                        currentrootitem = rootitem;
                        break;
                    }

                    ISettingSheet rootsheet = rootitem.Tag as ISettingSheet;
                    if (rootsheet == null)
                    {
                        return isfind;
                    }

                    // Only the child at index 0 counts; any later sibling leaves Up to the tree's
                    // default handling.
                    if (rootitem.Items.Count > 0 && curitem == rootitem.Items[0] as TreeViewItem)
                    {
                        isfind = true;
                        currentrootitem = rootitem;
                        break;
                    }
                }
            }

            return isfind;
        }


        /// <summary>
        /// device setting program closing
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        public void DeviceSettingWnd_Closing(object sender, CancelEventArgs e)
        {
            // Closing is questioned only while Apply is enabled, meaning some sheet holds unsaved
            // edits, and only when OK was not pressed.
            if (this.ApplyButton.IsEnabled)
            {
                if (!_isOkBtnClick)
                {
                    // The resource text is a format string whose placeholder receives a line
                    // break.
                    string strContent = string.Format(
                        GetString.GetResourceFromResourceDictionary("E_SET_DEV_01"),
                        "\r\n");

                    SettingMsgBoxResult result = SettingMsgBox.Show(
                        strContent,
                        string.Empty,
                        SettingMsgBoxDialog.SettingMsgBoxBtn.OKCancel,
                        SettingMsgBoxImg.IconQuestion, Window.GetWindow(this));

                    /// Cancel sign
                    if (result != SettingMsgBoxResult.OK)
                    {
                        // Any answer other than OK cancels the close and keeps the pending edits.
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// device setting program closed
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        public void DeviceSettingWnd_Closed(object sender, EventArgs e)
        {
            // Detaches this control's handlers from each sheet before the shared DeviceOperator is
            // released, so events a sheet raises later no longer reach this closed control.
            foreach (ISettingSheet item in this._sheetList)
            {
                item.ValueModified -= sheetValueModified;
                item.ValueSaved -= sheetValueSaved;
            }

            this._deviceViewModel.UnSetup();
        }

        /// <summary>
        /// ok button click
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag stays set until the save result arrives in sheetValueSaved, and it also
            // stops the Closing handler from asking about unsaved edits.
            _isOkBtnClick = true;

            if (ApplyButton.IsEnabled)
            {
                if (_currentSheet != null)
                {
                    // With edits pending, OK only saves. The window closes later in
                    // sheetValueSaved once the sheet reports a successful save; a failed save
                    // clears _isOkBtnClick and keeps the window open with the edits.
                    _currentSheet.Save(this.ApplyButton.IsEnabled);
                }
            }
            else
            {
                Window.GetWindow(this).Close();
            }
        }


        /// <summary>
        /// cancel button click
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel saves nothing itself and just closes the hosting window.
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// Both delegates are built in the Loaded handler before AddAllSheet subscribes them to
        /// each sheet; subscribing while they are still null would attach nothing, so that order
        /// matters.
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> sheetValueModified;
        private EventHandler<AsyncEventWithDataArgs<bool>> sheetValueSaved;

        /// <summary>
        /// Holds one instance per sheet type, filled by CreateAllSheet; tree items refer to these
        /// same instances through their Tag.
        /// </summary>
        private List<ISettingSheet> _sheetList = new List<ISettingSheet>();
        /// <summary>
        /// Create all sheets
        /// </summary>
        private void CreateAllSheet()
        {
            // Any public, non-abstract class in this assembly that implements ISettingSheet
            // becomes a sheet, so a new sheet needs no registration here.
            var asm = Assembly.GetExecutingAssembly();

            // Enumerate all the types in this assembly
            foreach (var t in asm.GetTypes())
            {
                // Create an instance of every public concrete class that implements ISettingSheet
                if (t.IsClass && t.IsPublic && !t.IsAbstract &&
                    (t.GetInterface(typeof(ISettingSheet).FullName) != null))
                {
                    // CreateInstance by type name uses the public parameterless constructor, so
                    // every sheet type needs one.
                    var sheet = (ISettingSheet)asm.CreateInstance(t.FullName);
                    if (sheet != null)
                    {
                        // Every sheet gets the same DeviceOperator and the hosting window as
                        // OwnerWnd; the Loaded handler refreshes OwnerWnd on later loads.
                        sheet.SettingViewModel = this._deviceViewModel;
                        sheet.OwnerWnd = Window.GetWindow(this);
                        _sheetList.Add(sheet);
                    }
                }
            }
        }

        /// <summary>
        /// Add sheet
        /// </summary>
        /// <param name="itemc">Items to add to</param>
        /// <param name="sheet">Sheet</param>
        private void AddSheet(ItemCollection itemc,ISettingSheet sheet)
        {
            // The tree item keeps its sheet in Tag; selection handling, key navigation and
            // ShowItem all read the sheet back from there.
            var tvi = new TreeViewItem { Tag = sheet };
            tvi.Header = sheet.Name;
            tvi.MouseDoubleClick += Tvi_MouseDoubleClick;

            // These subscriptions are added once for each tree item created for this sheet.
            sheet.ValueModified += sheetValueModified;
            sheet.ValueSaved += sheetValueSaved;
            itemc.Add(tvi);

            // Children are matched by exact type against the already created sheets and added
            // recursively, so nesting follows GetChildTypes. Children appear in the order
            // GetChildTypes lists them, not by Id, and a listed type with no instance in
            // _sheetList is skipped.
            var itemtypes = sheet.GetChildTypes();
            if (itemtypes == null)
            {
                return;
            }

            foreach (Type t in itemtypes)
            {
                foreach (ISettingSheet s in _sheetList)
                {
                    if (s.GetType().Equals(t))
                    {
                        AddSheet(tvi.Items, s);
                    }
                }
            }
        }

        /// <summary>
        /// Treeview double-click event
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event parameters</param>
        private void Tvi_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Add a list of menu settings
        /// </summary>
        private void AddAllSheet()
        {
            // Sort by Id
            _sheetList.Sort((s1, s2) => s1.Id.CompareTo(s2.Id));

            // Add child nodes
            foreach (var item in _sheetList)
            {
                // After the Id sort, only root sheets are added here, in Id order (roots with Id 3
                // and 1 appear as 1, then 3); every other sheet enters the tree only as a child
                // listed by some parent.
                if (item.IsRoot)
                {
                    AddSheet(SettingTree.Items, item);
                }
            }

            ///<summary> expanded item </summary>
            ExpandedAllItem();

            ///<summary> show default selected item</summary>
            ShowDefaultSelectItem();
        }

        /// <summary>
        /// expanded other item
        /// </summary>
        /// <param name="currentitem"> current item</param>
        private void ExpandedOtherItem(TreeViewItem currentitem)
        {
            // Collapses every root except currentitem itself and the root whose direct children
            // include currentitem, leaving only the current branch open.
            for (int i = 0; i < SettingTree.Items.Count; i++)
            {
                TreeViewItem rootItem = (SettingTree.Items[i] as TreeViewItem);
                if (rootItem != currentitem)
                {
                    bool isfind = false;
                    for (int j = 0; j < rootItem.Items.Count; j++)
                    {
                        TreeViewItem item = rootItem.Items[j] as TreeViewItem;
                        if (currentitem == item)
                        {
                            isfind = true;
                            break;
                        }
                    }

                    if (!isfind)
                    {
                        ///<summary> close expanded </summary>
                        rootItem.IsExpanded = false;
                    }
                }
            }
        }

        /// <summary>
        /// expanded all items
        /// </summary>
        private void ExpandedAllItem()
        {
            ///<summary> expanded all root item </summary>
            for (int i = 0; i < SettingTree.Items.Count; i++)
            {
                // Only the roots are expanded here; deeper levels keep their own state.
                TreeViewItem rootItem = (SettingTree.Items[i] as TreeViewItem);
                if (rootItem != null)
                {
                    rootItem.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// show default selected item
        /// </summary>
        private void ShowDefaultSelectItem()
        {
            // The default selection is the first child of the first root; if that root has no
            // children, nothing is selected or shown.
            TreeViewItem baseitem = SettingTree.Items[0] as TreeViewItem;
            if (baseitem == null)
            {
                return;
            }

            if (baseitem.Items.Count > 0)
            {
                TreeViewItem focusitem = baseitem.Items[0] as TreeViewItem;
                if (focusitem != null)
                {
                    // On the first load SelectedItemChanged is not yet subscribed when this
                    // selection is made, so the sheet is shown directly below rather than through
                    // the selection handler.
                    focusitem.IsSelected = true;
                    baseitem.IsExpanded = true;
                    // The child's container has not been laid out yet, so focus is deferred to its
                    // Loaded event.
                    focusitem.Loaded += new RoutedEventHandler(focusitem_Loaded);
                    ShowItem(focusitem.Tag as ISettingSheet);
                }
            }
        }

        /// <summary>
        /// focus item loaded
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event parameters</param>
        private void focusitem_Loaded(object sender, RoutedEventArgs e)
        {
            // This is a one-shot handler: it focuses the item once it is laid out and then
            // detaches itself, so later loads of the same item do not take focus again.
            var item = sender as TreeViewItem;
            if (item != null)
            {
                item.Focus();
            }

            item.Loaded -= new RoutedEventHandler(focusitem_Loaded);
        }

        /// <summary>
        /// device setting window loaded
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event parameters</param>
        private void DeviceSettingWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // OK takes focus first; on a reload the selected tree item takes it right after, and
            // on the first load focusitem_Loaded does.
            OkButton.Focus();
            // Loaded can fire again when the control is placed in a window again. The sheets then
            // already exist, so only OwnerWnd and the shown sheet are refreshed, and the early
            // return keeps the handlers from being subscribed a second time.
            if (this._sheetList.Count > 0)
            {
                //Reset ownerwnd item
                foreach (var item in this._sheetList)
                {
                    item.OwnerWnd = Window.GetWindow(this);
                }

                TreeViewItem treeviewitem = SettingTree.SelectedItem as TreeViewItem;
                if (treeviewitem != null)
                {
                    ShowItem(treeviewitem.Tag as ISettingSheet);
                    treeviewitem.Focus();
                }
                return;
            }

            ///<summary> Create menu Sheet all </summary>
            this.CreateAllSheet();

            ///<summary> Corresponding to sheet value modified </summary>
            this.sheetValueModified = (s, ee) =>
            {
                // An edit in any sheet enables Apply; only a successful save disables it again.
                this.ApplyButton.IsEnabled = true;
            };

            ///<summary>Corresponding to sheet save</summary>
            this.sheetValueSaved = (s, ee) =>
            {
                // Data false means the save did not go through. The reaction is queued on the
                // dispatcher, so it runs after the current event has finished, including any
                // selection change that is in progress.
                if (ee.Data == false)
                {
                    ///<summary> fail save </summary>
                    Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
                    // If the tree selection has already moved away from the shown sheet, that
                    // sheet's Save(false) is called. If the shown sheet is still selected, it is
                    // shown again, a pending OK press is dropped, and the window closes only if
                    // Apply has meanwhile become disabled.
                    System.Action func = new System.Action(() =>
                     {
                         var treeviewitem = SettingTree.SelectedItem as TreeViewItem;
                         if (treeviewitem != null && treeviewitem.Tag != _currentSheet)
                         {
                             /// <summary> other root item</summary>
                             if (_currentSheet != null) 
                             {
                                 _currentSheet.Save(false);
                             }
                         }
                         else if (treeviewitem != null)
                         {
                             /// <summary> current root item</summary>
                             var sheet = treeviewitem.Tag as ISettingSheet;
                             if (sheet != null)
                             {
                                 ShowItem(sheet);
                                 if (_isOkBtnClick)
                                 {
                                     /// <summary> click ok btn</summary>
                                     _isOkBtnClick = false;
                                     if (!this.ApplyButton.IsEnabled)
                                     {
                                         Window.GetWindow(this).Close();
                                     }
                                 }
                             }
                         }
                     });

                    currentDispatcher.BeginInvoke(func);
                }
                else
                {
                    ///<summary> success save </summary>
                    this.ApplyButton.IsEnabled = false;

                    // After a save started by a selection change, the tree already points at the
                    // new item, so this is where the newly selected sheet replaces the saved one
                    // in the panel. A selected item without a control leaves the panel as it is.
                    var treeviewitem = SettingTree.SelectedItem as TreeViewItem;
                    if (treeviewitem != null)
                    {
                        var sheet = treeviewitem.Tag as ISettingSheet;
                        if (sheet != null)
                        {
                            ShowItem(sheet);
                        }
                    }

                    // OK's save succeeded and Apply is now disabled, so DeviceSettingWnd_Closing
                    // raises no prompt for this close.
                    if (_isOkBtnClick)
                    {
                        /// <summary> click ok btn</summary>
                        Window.GetWindow(this).Close();
                    }
                }
            };

            ///<summary> Add menu Sheet all </summary>
            this.AddAllSheet();

            // These are subscribed only after the tree is built, so the default selection made in
            // AddAllSheet does not run the navigation logic.
            SettingTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(SettingTree_SelectedItemChanged);
            this.ApplyButton.Click += new RoutedEventHandler(ApplyButton_Click);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            if (_currentSheet != null)
            {
                // The outcome arrives later through sheetValueSaved, which disables Apply on
                // success.
                _currentSheet.Save(true);
            }
        }

        /// <summary>
        /// find up item focus
        /// </summary>
        /// <param name="rootitem">root item</param>
        private void FindUpFocusItem(TreeViewItem rootitem)
        {
            // With no root given, focus moves from the selected child to its previous sibling,
            // searching roots from index 1 and children from index 1. With a root given, focus
            // moves to the last child of the root just before it.
            if (rootitem == null)
            {
                #region //// Processing of root items
                TreeViewItem curitem = SettingTree.SelectedItem as TreeViewItem;
                if (curitem == null)
                {
                    return;
                }
                for (int i = 1; i < SettingTree.Items.Count; i++)
                {
                    TreeViewItem rootItem = SettingTree.Items[i] as TreeViewItem;
                    if (rootItem != null)
                    {
                        for (int j = 1; j < rootItem.Items.Count; j++)
                        {
                            TreeViewItem item = rootItem.Items[j] as TreeViewItem;
                            if (item != null)
                            {
                                if (item == curitem)
                                {
                                    TreeViewItem focusitem = rootItem.Items[j - 1] as TreeViewItem;
                                    if (focusitem != null)
                                    {
                                        // A child that is not yet laid out cannot take focus, so
                                        // focus waits for its Loaded event.
                                        if (focusitem.IsLoaded)
                                        {
                                            focusitem.Focus();
                                        }
                                        else
                                        {
                                            focusitem.Loaded += new RoutedEventHandler(focusitem_Loaded);
                                        }
                                    }

                                    return;
                                }
                            }
                        }
                    }
                }

                #endregion

                return;
            }

            /// <summary> root item</summary>
            for (int i = 1; i < SettingTree.Items.Count; i++)
            {
                if (SettingTree.Items[i] as TreeViewItem == rootitem)
                {
                    FindLastChildItemFocus(SettingTree.Items[i-1] as TreeViewItem);
                }
            }
        }

        /// <summary>
        /// find last child item focus
        /// </summary>
        /// <param name="item"> Root item</param>
        private void FindLastChildItemFocus(TreeViewItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.Items.Count <= 0)
            {
                return;
            }

            // Expanding first lets the tree generate the child containers; the last child may
            // still be unloaded, so focus may be deferred below.
            item.IsExpanded = true;
            TreeViewItem focusitem = item.Items[item.Items.Count - 1] as TreeViewItem;
            if (focusitem == null)
            {
                return;
            }

            if (focusitem.IsLoaded)
            {
                /// <summary> is loaded</summary>
                focusitem.Focus();
            }
            else
            {
                /// <summary> is no loaded</summary>
                focusitem.Loaded += new RoutedEventHandler(focusitem_Loaded);
            }
        }

        /// <summary>
        /// Only ShowItem sets this field, and it names the sheet whose control is in the panel.
        /// Apply, OK, F5 and navigation all act on it, and it can differ from the tree selection
        /// while a save is pending.
        /// </summary>
        private ISettingSheet _currentSheet;

        /// <summary>
        /// show selected item
        /// </summary>
        /// <param name="sheet">corresponding sheet</param>
        private void ShowItem(ISettingSheet sheet)
        {
            // A sheet without a control leaves both the panel and _currentSheet unchanged, so the
            // previous sheet stays visible.
            if (sheet.Control == null)
            {
                return;
            }

            // The panel holds one control at a time. Load runs every time a sheet is shown, and a
            // sheet such as BcasCardSheet skips the work after its first load.
            this.ViewItemSP.Children.Clear();

            if (sheet.Control != null)
            {
                this.ViewItemSP.Children.Add(sheet.Control);
                sheet.Load();
            }

            _currentSheet = sheet;
        }

        private void OnTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            // When a root expands and one of its direct children is the shown sheet, that child is
            // reselected and focused through the dispatcher, so the change runs after the
            // expansion has been processed.
            TreeViewItem item = sender as TreeViewItem;
            if (_currentSheet == null)
            {
                return;
            }

            for (int i = 0; i < item.Items.Count; i++)
            {
                TreeViewItem child = item.Items[i] as TreeViewItem;
                if (child != null)
                {
                    ISettingSheet sheet = child.Tag as ISettingSheet;
                    if (sheet != null)
                    {
                        if (sheet == _currentSheet)
                        {
                            Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
                            System.Action func = new System.Action(() =>
                            {
                                child.Focus();
                                child.IsSelected = true;
                            });

                            currentDispatcher.BeginInvoke(func);
                            break;
                        }
                    }
                }
            }
        }

        private void OnTreeViewItemCollapsed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Check if the current root sheet is selected
        /// </summary>
        /// <returns>true::Yes false::No</returns>
        private bool IsCurrentRootSheet()
        {
            // When the selected item is a sheet without a control and its first child is the shown
            // sheet, selection and focus move to that child; true is returned only in that case.
            bool result = false;
            TreeViewItem curItem = SettingTree.SelectedItem as TreeViewItem;
            var sheet = curItem.Tag as ISettingSheet;
            if (curItem != null && sheet != null && sheet.Control == null)
            {
                TreeViewItem firstitem = curItem.Items[0] as TreeViewItem;
                ISettingSheet firstSheet = firstitem.Tag as ISettingSheet;
                if (firstitem != null && firstSheet != null && firstSheet == this._currentSheet)
                {
                    firstitem.IsSelected = true;
                    firstitem.Focus();
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// selected item changed
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event data</param>
        private void SettingTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Returns early when the tree reports no selected item but the new value is the item
            // of a root sheet.
            TreeViewItem curItem = SettingTree.SelectedItem as TreeViewItem;
            if (curItem == null && e.OldValue != e.NewValue)
            {
                var tempitem = e.NewValue as TreeViewItem;
                if (tempitem != null)
                {
                    var tempsheet = tempitem.Tag as ISettingSheet;
                    if (tempsheet != null && tempsheet.IsRoot)
                    {
                        return;
                    }
                }
            }

            // With unsaved edits, moving to another item asks the user to save first. The panel
            // keeps showing the old sheet, and sheetValueSaved completes the switch once the save
            // result arrives. Reselecting the shown sheet asks nothing.
            if (this.ApplyButton.IsEnabled)
            {
                if (_currentSheet != null && curItem.Tag == _currentSheet)
                {
                    return;
                }
                ///<summary> edited and changed selected item</summary>
                var strContent = GetString.GetResourceFromResourceDictionary("E_SET_DEV_02_01");

                var result = SettingMsgBox.Show(strContent,
                    string.Empty,
                    SettingMsgBoxDialog.SettingMsgBoxBtn.OKCancel,
                    SettingMsgBoxImg.IconQuestion,Window.GetWindow(this));

                if (result == SettingMsgBoxResult.OK)
                {
                    if (_currentSheet != null)
                    {
                        // On success, sheetValueSaved disables Apply and shows the newly selected
                        // sheet.
                        _currentSheet.Save(true);
                        return;
                    }
                }
                else
                {
                    /// <summary> cancel</summary>
                    if (_currentSheet != null)
                    { 
                        ///<summary> reload last setting </summary>
                        _currentSheet.Save(false);
                        return;
                    }
                }
            }
            else
            {
                // With no pending edits, the selected sheet is shown at once; an item without a
                // control keeps the previous sheet in the panel.
                TreeViewItem item = SettingTree.SelectedItem as TreeViewItem;
                if (item != null)
                {
                    var sheet = item.Tag as ISettingSheet;
                    if (sheet != null)
                    {
                        ShowItem(sheet);
                    }
                }
            }
        }
    }
}
