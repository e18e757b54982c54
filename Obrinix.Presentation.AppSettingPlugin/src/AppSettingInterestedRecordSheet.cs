/*
 * Backs the settings sheet for interested-record options. It builds the view once, fills bindable
 * properties from stored settings, and records each user edit in SheetModifiedValue, which Save
 * passes to ViewMode.ApplySettings. The content-type, broadcast-type and free-mode check boxes
 * share one working dictionary, _uichangedDictionary, and their routed commands update it through
 * the shared _updateCheckBoxEnum field. Sort-mode radio buttons go through UpdateSortMode, the
 * area choice arrives through the view's UIChanged event, and nine exclusion text boxes write into
 * slots of an AppSettingPopEPGExcept list. Stored values must be loaded before the DataContext is
 * set, and the commands must exist before their bindings are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
	/// <summary>
	/// Acts both as the sheet the settings host asks for and as the DataContext of the
	/// IsInterestedRecordSetting view. Bindable properties here mirror the view's controls, and
	/// change notification comes from the inherited OnPropertyChanged. Pending edits are kept in
	/// the inherited SheetModifiedValue map, keyed by AppSettingCategoryID, until Save or
	/// UndoDefaultValueModified clears it.
	/// </summary>
	class AppSettingInterestedRecordSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Identifies this sheet to the settings host by the AppSet_InterestedRecord value, cast to
        /// int.
        /// </summary>
        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_InterestedRecord; }
        }

        /// <summary>
        /// Fixed display name the host shows for this sheet.
        /// </summary>
        public override string SheetName
        {
            get { return "注目番組"; }
        }

        #region IAppSettingSheet

        /// <summary>
        /// Holds the single view instance. It stays null until Control is first read, and several
        /// handlers treat null as "view not built yet".
        /// </summary>
        private System.Windows.Controls.UserControl _control;
        /// <summary>
        /// Builds the view lazily on first read and returns the same instance afterwards, so the
        /// wiring below runs once per sheet. The steps are ordered: commands are created before
        /// they are added to the control, stored values are loaded before the DataContext is set,
        /// and the UIChanged handler is attached last.
        /// </summary>
        public override System.Windows.Controls.UserControl Control
        {
            get
            {
                if (null == _control)
                {
                    // Created before any handler is attached, because every subscription below
                    // goes through this instance.
                    _control = new Obrinix.Presentation.AppSettingPlugin.IsInterestedRecordSetting();

                    // Must come before InitializeCommandBindings, which adds the CommandBinding
                    // objects created here. Called later, those properties would still be null
                    // when they are added.
                    InitializeCommand();

                    IsInterestedRecordSetting vo = _control as IsInterestedRecordSetting;
                    // Runs the visual-tree adjustment on Loaded, when the combo box template has
                    // been applied and its inner parts can be found.
                    vo.Loaded += new RoutedEventHandler(interestedRecordSetting_Loaded);

                    // All nine exclusion text boxes share one handler, which tells them apart by
                    // the Name of the sending TextBox. Renaming a box in the view without updating
                    // that handler would drop its edits.
                    vo.Except1TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except2TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except3TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except4TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except5TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except6TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except7TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except8TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);
                    vo.Except9TB.TextChanged += new TextChangedEventHandler(ExceptTextBlock_TextChanged);

                    // Attaches all 24 bindings to the view itself, so routed commands raised by
                    // controls inside the view reach these handlers as they bubble up.
                    InitializeCommandBindings();

                    // Loads content flags, area, sort mode and exclusion strings into the bound
                    // properties before the view starts reading them.
                    PrepareData();

                    // The DataContext is set after PrepareData, so the bindings show the stored
                    // settings, and the area list, built when its binding first reads it, selects
                    // the stored area (PrepareAreaInfo only reads it).
                    _control.DataContext = this;

                    // Area changes are not recorded through the DeviceAreaSelect setter. They
                    // reach the sheet only through this event, which AS_AreaSelectChanged turns
                    // into a modified value.
                    vo.UIChanged+= new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID,object>>>(AS_AreaSelectChanged);


                }
                return _control;
            }
        }

        /// <summary>
        /// Vertically centres the text part of the area combo box once the view is in the visual
        /// tree. If the view is not the expected type, nothing is done.
        /// </summary>
        private void interestedRecordSetting_Loaded(object sender, RoutedEventArgs e)
        {
            IsInterestedRecordSetting vo = _control as IsInterestedRecordSetting;
            if (null == vo)
                return;
            VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(vo.AreaComboBox, System.Windows.VerticalAlignment.Center);
        }

        /// <summary>
        /// Receives a category/value pair from the view. Only AreaSetting_SelectedArea is stored,
        /// but the sheet is reported as modified for any category that arrives.
        /// </summary>
        private void AS_AreaSelectChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            KeyValuePair<AppSettingCategoryID, object> kvpArea = e.Data;
            if (kvpArea.Key == AppSettingCategoryID.AreaSetting_SelectedArea)//search area select changed.
            {

                // Dictionary.Add throws on an existing key, so the old entry is removed first. The
                // net effect is that the latest area choice replaces the earlier one.
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AreaSetting_SelectedArea))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.AreaSetting_SelectedArea);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.AreaSetting_SelectedArea, kvpArea.Value);
            }
            // Runs even when the key was not the area key, so the host is told of a change even
            // though nothing new was stored.
            FireValueModified(this, null);
        }
         /// <summary>
         /// Copies the text of whichever exclusion box changed into the matching ExceptTBnString
         /// property, which in turn writes the exclusion list and marks the sheet as modified.
         /// </summary>
         void ExceptTextBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
          IsInterestedRecordSetting vo= _control as IsInterestedRecordSetting;
            if (null == vo)
                return;
            // Text changes raised before the view is loaded are ignored. Setting the DataContext
            // in Control happens before Loaded, so text pushed in by the initial bindings is not
            // treated as a user edit.
            if (false == vo.IsLoaded)
                return;
            TextBox textblock = sender as TextBox;
            if (null == textblock)
                return;

            // The copy is deferred through the dispatcher at Send priority, so it runs after the
            // current TextChanged processing has finished but ahead of lower-priority queued work.
            // The lambda reads textblock.Text when it runs, not when the event fired.
            vo.Dispatcher.BeginInvoke(new Action(() =>
            {
                TextChange[] pcct = new TextChange[e.Changes.Count];
                e.Changes.CopyTo(pcct, 0);
                string strDebugText = textblock.Text;
                if (null != textblock)
                {
                    // Matches the sender by its XAML Name. A box whose name matches none of the
                    // nine branches is ignored.
                    if (textblock.Name.Equals("Except1TB"))
                    {
                        // The property is set only when the text really differs. Each setter
                        // records a modification and raises PropertyChanged, so echoing a value
                        // the binding just pushed would mark the sheet modified with no user
                        // change.
                        if (textblock.Text != ExceptTB1String)
                        {
                            ExceptTB1String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except2TB"))
                    {
                        if (textblock.Text != ExceptTB2String)
                        {
                            ExceptTB2String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except3TB"))
                    {
                        if (textblock.Text != ExceptTB3String)
                        {
                            ExceptTB3String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except4TB"))
                    {
                        if (textblock.Text != ExceptTB4String)
                        {
                            ExceptTB4String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except5TB"))
                    {
                        if (textblock.Text != ExceptTB5String)
                        {
                            ExceptTB5String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except6TB"))
                    {
                        if (textblock.Text != ExceptTB6String)
                        {
                            ExceptTB6String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except7TB"))
                    {
                        if (textblock.Text != ExceptTB7String)
                        {
                            ExceptTB7String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except8TB"))
                    {
                        if (textblock.Text != ExceptTB8String)
                        {
                            ExceptTB8String = textblock.Text;
                        }
                    }
                    else if (textblock.Name.Equals("Except9TB"))
                    {
                        if (textblock.Text != ExceptTB9String)
                        {
                            ExceptTB9String = textblock.Text;
                        }
                    }
                }
            }
            ), DispatcherPriority.Send);
        }

        /// <summary>
        /// Creates one RoutedCommand and one CommandBinding per control: the default button, 13
        /// content types, 3 sort modes, 5 broadcast types and 2 free modes. Each binding pairs a
        /// command with its Executed and CanExecute handlers below. The commands are fresh
        /// instances per sheet, so the view can only reach them through the public properties on
        /// its DataContext.
        /// </summary>
        private void InitializeCommand()
        {
            // Command for restoring defaults, handled by AS_Default_CmdBinding_Executed.
            this.AS_Default_Command = new RoutedCommand();
            this.AS_Default_CmdBinding = new CommandBinding(this.AS_Default_Command, AS_Default_CmdBinding_Executed, AS_Default_CmdBinding_CanExecute);

            #region region  ContentType changed cmd
            // Content-type commands. Each Executed handler sets _updateCheckBoxEnum to its own
            // ContentSort key and then stores the matching ContentType_ field in
            // _uichangedDictionary.
            this.AS_Video_News_CBCommand = new RoutedCommand();
            this.AS_Video_News_CBCmdBinding = new CommandBinding(this.AS_Video_News_CBCommand, AS_Video_News_CBCmdBinding_Executed, AS_Video_News_CmdBinding_CanExecute);

            this.AS_Video_Sports_CBCommand = new RoutedCommand();
            this.AS_Video_Sports_CBCmdBinding = new CommandBinding(this.AS_Video_Sports_CBCommand, AS_Video_Sports_CBCmdBinding_Executed, AS_Video_Sports_CmdBinding_CanExecute);

            this.AS_Video_Information_CBCommand = new RoutedCommand();
            this.AS_Video_Information_CBCmdBinding = new CommandBinding(this.AS_Video_Information_CBCommand, AS_Video_Information_CBCmdBinding_Executed, AS_Video_Information_CmdBinding_CanExecute);


            this.AS_Video_Drama_CBCommand = new RoutedCommand();
            this.AS_Video_Drama_CBCmdBinding = new CommandBinding(this.AS_Video_Drama_CBCommand, AS_Video_Drama_CBCmdBinding_Executed, AS_Video_Drama_CmdBinding_CanExecute);


            this.AS_Video_Music_CBCommand = new RoutedCommand();
            this.AS_Video_Music_CBCmdBinding = new CommandBinding(this.AS_Video_Music_CBCommand, AS_Video_Music_CBCmdBinding_Executed, AS_Video_Music_CmdBinding_CanExecute);

            this.AS_Video_Variety_CBCommand = new RoutedCommand();
            this.AS_Video_Variety_CBCmdBinding = new CommandBinding(this.AS_Video_Variety_CBCommand, AS_Video_Variety_CBCmdBinding_Executed, AS_Video_Variety_CmdBinding_CanExecute);

            this.AS_Video_Movies_CBCommand = new RoutedCommand();
            this.AS_Video_Movies_CBCmdBinding = new CommandBinding(this.AS_Video_Movies_CBCommand, AS_Video_Movies_CBCmdBinding_Executed, AS_Video_Movies_CmdBinding_CanExecute);


            this.AS_Video_Animation_CBCommand = new RoutedCommand();
            this.AS_Video_Animation_CBCmdBinding = new CommandBinding(this.AS_Video_Animation_CBCommand, AS_Video_Animation_CBCmdBinding_Executed, AS_Video_Animation_CmdBinding_CanExecute);


            this.AS_Video_Documentary_CBCommand = new RoutedCommand();
            this.AS_Video_Documentary_CBCmdBinding = new CommandBinding(this.AS_Video_Documentary_CBCommand, AS_Video_Documentary_CBCmdBinding_Executed, AS_Video_Documentary_CmdBinding_CanExecute);

            this.AS_Video_Theatre_CBCommand = new RoutedCommand();
            this.AS_Video_Theatre_CBCmdBinding = new CommandBinding(this.AS_Video_Theatre_CBCommand, AS_Video_Theatre_CBCmdBinding_Executed, AS_Video_Theatre_CmdBinding_CanExecute);


            this.AS_Video_Hobby_CBCommand = new RoutedCommand();
            this.AS_Video_Hobby_CBCmdBinding = new CommandBinding(this.AS_Video_Hobby_CBCommand, AS_Video_Hobby_CBCmdBinding_Executed, AS_Video_Hobby_CmdBinding_CanExecute);

            this.AS_Video_Welfare_CBCommand = new RoutedCommand();
            this.AS_Video_Welfare_CBCmdBinding = new CommandBinding(this.AS_Video_Welfare_CBCommand, AS_Video_Welfare_CBCmdBinding_Executed, AS_Video_Welfare_CmdBinding_CanExecute);


            this.AS_Video_Others_CBCommand = new RoutedCommand();
            this.AS_Video_Others_CBCmdBinding = new CommandBinding(this.AS_Video_Others_CBCommand, AS_Video_Others_CBCmdBinding_Executed, AS_Video_Others_CmdBinding_CanExecute);

            #endregion region  ContentType changed cmd


            #region region SortMode
            // Sort-mode commands. All three call UpdateSortMode, which works out the mode from the
            // three SortMode flags instead of from which command ran.
            this.AS_SortMode_Date_RBCommand = new RoutedCommand();
            this.AS_SortMode_Date_RBCmdBinding = new CommandBinding(this.AS_SortMode_Date_RBCommand, AS_SortMode_Date_RBCmdBinding_Executed, AS_SortMode_Date_RBCmdBinding_CanExecute);


            this.AS_SortMode_Score_RBCommand = new RoutedCommand();
            this.AS_SortMode_Score_RBCmdBinding = new CommandBinding(this.AS_SortMode_Score_RBCommand, AS_SortMode_Score_RBCmdBinding_Executed, AS_SortMode_Score_RBCmdBinding_CanExecute);

            this.AS_SortMode_Channel_RBCommand = new RoutedCommand();
            this.AS_SortMode_Channel_RBCmdBinding = new CommandBinding(this.AS_SortMode_Channel_RBCommand, AS_SortMode_Channel_RBCmdBinding_Executed, AS_SortMode_Channel_RBCmdBinding_CanExecute);

            #endregion region SortMode

            #region region Broadcast type and free mode cmd
            // Broadcast-type commands. They share the content-type path and write their flags into
            // the same dictionary under the TD, BS, CS, CS12x and Hikari keys.
            this.AS_Video_TD_CBCommand = new RoutedCommand();
            this.AS_Video_TD_CBCmdBinding = new CommandBinding(this.AS_Video_TD_CBCommand, AS_Video_TD_CBCmdBinding_Executed, AS_Video_TD_CmdBinding_CanExecute);

            this.AS_Video_BS_CBCommand = new RoutedCommand();
            this.AS_Video_BS_CBCmdBinding = new CommandBinding(this.AS_Video_BS_CBCommand, AS_Video_BS_CBCmdBinding_Executed, AS_Video_BS_CmdBinding_CanExecute);

            this.AS_Video_CS_CBCommand = new RoutedCommand();
            this.AS_Video_CS_CBCmdBinding = new CommandBinding(this.AS_Video_CS_CBCommand, AS_Video_CS_CBCmdBinding_Executed, AS_Video_CS_CmdBinding_CanExecute); 


            this.AS_Video_CS12x_CBCommand = new RoutedCommand();
            this.AS_Video_CS12x_CBCmdBinding = new CommandBinding(this.AS_Video_CS12x_CBCommand, AS_Video_CS12x_CBCmdBinding_Executed, AS_Video_CS12x_CmdBinding_CanExecute);

            this.AS_Video_TalleLix_CBCommand = new RoutedCommand();
            this.AS_Video_TalleLix_CBCmdBinding = new CommandBinding(this.AS_Video_TalleLix_CBCommand, AS_Video_TalleLix_CBCmdBinding_Executed, AS_Video_TalleLix_CmdBinding_CanExecute);

            // Free and not-free commands, also stored in the shared dictionary under the FREE and
            // NOTFREE keys.
            this.AS_EPG_FREE_CBCommand = new RoutedCommand();
            this.AS_EPG_FREE_CBCmdBinding = new CommandBinding(this.AS_EPG_FREE_CBCommand, AS_EPG_FREE_CBCmdBinding_Executed, AS_EPG_FREE_CmdBinding_CanExecute);

            this.AS_EPG_NOTFREE_CBCommand = new RoutedCommand();
            this.AS_EPG_NOTFREE_CBCmdBinding = new CommandBinding(this.AS_EPG_NOTFREE_CBCommand, AS_EPG_NOTFREE_CBCmdBinding_Executed, AS_EPG_NOTFREE_CmdBinding_CanExecute);

            #endregion
        }

        /// <summary>
        /// Adds every binding created in InitializeCommand to the view. A command created but not
        /// added here would bubble past the view unhandled.
        /// </summary>
        private void InitializeCommandBindings()
        {
 
            // Default-restore binding. Its handler resets all groups except the area.
            _control.CommandBindings.Add(this.AS_Default_CmdBinding);

            _control.CommandBindings.Add(this.AS_Video_News_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Sports_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Information_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Drama_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Music_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Variety_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Movies_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Animation_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Documentary_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Theatre_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Hobby_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Welfare_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_Others_CBCmdBinding);

            _control.CommandBindings.Add(this.AS_SortMode_Date_RBCmdBinding);
            _control.CommandBindings.Add(this.AS_SortMode_Score_RBCmdBinding);
            _control.CommandBindings.Add(this.AS_SortMode_Channel_RBCmdBinding);

            _control.CommandBindings.Add(this.AS_Video_TD_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_BS_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_CS_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_CS12x_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_Video_TalleLix_CBCmdBinding);

            _control.CommandBindings.Add(this.AS_EPG_FREE_CBCmdBinding);
            _control.CommandBindings.Add(this.AS_EPG_NOTFREE_CBCmdBinding);
        }

        #endregion IAppSettingSheet

        /// <summary>
        /// Area read from settings by PrepareAreaInfo or UndoDefaultValueModified.
        /// AreaInfoCollection uses it to pick the initial selection, and ARIB applies only until
        /// one of those runs.
        /// </summary>
        Obrinix.Common.AreaId areaId = Common.AreaId.ARIB;

        /// <summary>
        /// Backing values for the nine exclusion text boxes, in slot order. Each is mirrored into
        /// _popepgexcept.ExceptString at index n-1 by its property setter.
        /// </summary>
        private string exceptTB1String = string.Empty;
        private string exceptTB2String = string.Empty;
        private string exceptTB3String = string.Empty;
        private string exceptTB4String = string.Empty;
        private string exceptTB5String = string.Empty;
        private string exceptTB6String = string.Empty;
        private string exceptTB7String = string.Empty;
        private string exceptTB8String = string.Empty;
        private string exceptTB9String = string.Empty;
        /// <summary>
        /// Ensures both the pending-change map and the two flag dictionaries exist before any
        /// Prepare or command method touches them. PrepareData clears _uichangedDictionary, so it
        /// must not be null.
        /// </summary>
        public AppSettingInterestedRecordSheet()
            : base()
        {
            // Keeps a map that already exists and creates one only when none is set yet.
            if (null == SheetModifiedValue)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }

            // Replaced by the loaded dictionary in PrepareData, so this instance is only a
            // placeholder until then.
            _interestedDictionary = new Dictionary<ContentSort, bool>();
            // This instance is kept for the sheet's lifetime and only cleared and refilled.
            // SheetModifiedValue may hold a reference to it.
            _uichangedDictionary = new Dictionary<ContentSort, bool>();

        }

        /// <summary>
        /// The three sort-mode flags act as a radio group. Their setters only store and notify;
        /// they neither clear each other nor record a modification. UpdateSortMode reads them to
        /// build the pending value.
        /// </summary>
        private bool _sortModeDate;
        public bool SortModeDate
        {

            get { return _sortModeDate; }
            set
            {
                _sortModeDate = value;
                OnPropertyChanged("SortModeDate");
            }
        }
        private bool _sortModeScore;
        public bool SortModeScore
        {

            get { return _sortModeScore; }
            set
            {
                _sortModeScore = value;
                OnPropertyChanged("SortModeScore");
            }
        }
        private bool _sortModeChannel;
        public bool SortModeChannel
        {

            get { return _sortModeChannel; }
            set
            {
                _sortModeChannel = value;
                OnPropertyChanged("SortModeChannel");
            }
        }

        /// <summary>
        /// Sets the flag for the stored sort mode to true and leaves the other two as they were. No
        /// modification is recorded, because UpdateSortMode is not called here.
        /// </summary>
        private void PrepareSortModeValue()
        {
            SortMode appSetSortMode = ViewMode.GetAppPopEpgSortMode();
            switch (appSetSortMode)
            {
                case SortMode.CHANNEL:
                    this.SortModeChannel = true;
                    break;
                case SortMode.SCORE:
                    this.SortModeScore = true;
                    break;
                case SortMode.DATE:
                // Any stored value other than CHANNEL or SCORE is shown as date order.
                default:
                    this.SortModeDate = true;
                    break;
            }
        }
        #region custom code

        /// <summary>
        /// Flag set as loaded from storage. The UI copy below is what edits change.
        /// </summary>
        Dictionary<ContentSort, bool> _interestedDictionary;
        /// <summary>
        /// Working copy that the check-box commands edit in place. It is stored by reference under
        /// INTERESTRECORDSETTING, so later edits also change the pending value already in
        /// SheetModifiedValue.
        /// </summary>
        Dictionary<ContentSort, bool> _uichangedDictionary;
        /// <summary>
        /// Loads every group of settings into the bound properties: content and broadcast flags,
        /// area, sort mode and exclusion strings. The Control getter calls it before setting the
        /// DataContext.
        /// </summary>
        public override void PrepareData()
        {
            _interestedDictionary = ViewMode.GetVideoContentSort();
            // Refilled entry by entry rather than replaced, so references to this dictionary held
            // elsewhere stay valid. Keys missing from the loaded set are simply absent from the
            // copy.
            _uichangedDictionary.Clear();
            foreach (KeyValuePair<ContentSort, bool> item in _interestedDictionary)
            {
                _uichangedDictionary.Add(item.Key, item.Value);
            }

            // Pushes the flags to the check-box properties. Keys with no entry leave their
            // property at its previous value.
            UpdateContentSortUISourceValue(_uichangedDictionary);

            PrepareAreaInfo();

            PrepareSortModeValue();
            // Goes through the PopEPGExcept setter, which copies the nine strings into the text
            // properties. Each of those setters also records INTERESTRECORDSETTING_EXCEPT and
            // calls FireValueModified, so after loading that entry is present in
            // SheetModifiedValue.
            PrepareExceptString();
        }

        /// <summary>
        /// Only stores the id. The list and its selection are built when AreaInfoCollection is
        /// first read.
        /// </summary>
        private void PrepareAreaInfo()
        {
            areaId = ViewMode.GetAppSelectedArea();
        }

        /// <summary>
        /// Assigns the stored exclusion list, which also refreshes the nine text properties when
        /// the list has exactly nine entries.
        /// </summary>
        private void PrepareExceptString()
        {
            PopEPGExcept = ViewMode.GetAppPopEPGExceptList();
        }

        /// <summary>
        /// Restores the view to the values held in the settings store, discarding pending edits.
        /// The flags come from AppSettingMgr, not from ViewMode as in PrepareData, and the area is
        /// reselected by position.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            AppSettingMgr mgr = AppSettingMgr.GetInstance();
            // Replaces the loaded set with the stored flags; the working copy is rebuilt from it
            // below.
            _interestedDictionary = mgr.GetAppSetInterestDBValue();
            _uichangedDictionary.Clear();


            foreach (KeyValuePair<ContentSort, bool> item in _interestedDictionary)
            {
                _uichangedDictionary.Add(item.Key, item.Value);
            }
            // Pushes the freshly read dictionary rather than the copy. Both hold the same entries
            // at this point, so the check boxes show the stored flags.
            UpdateContentSortUISourceValue(_interestedDictionary);

            // Overwrites areaId with the stored area, which the loop below turns into a selected
            // item.
            ViewMode.GetAppSettingDB(out areaId);

            // Finds the stored area's position in AreaIdItem.AreaIds and selects the item at the
            // same position in _areainfocollection. This relies on the collection having been
            // built from AreaIds in the same order, and on AreaInfoCollection having been read
            // before. If no id matches, the current selection stays.
            for (int i = 0; i < AreaIdItem.AreaIds.Count; i++)
            {
                if (AreaIdItem.AreaIds.ElementAt(i).Id == areaId)
                {
                    DeviceAreaSelect = _areainfocollection.ElementAt(i);
                    break;
                }
            }

            // Discards all pending edits before the sort mode and exclusion strings are reloaded.
            SheetModifiedValue.Clear();
            // Sets a flag only, so no sort-mode entry is recorded. The previously set flag is not
            // cleared here.
            PrepareSortModeValue();

            // Runs after the Clear above, so the exclusion entry that the refresh records is the
            // only one left pending when this returns.
            PrepareExceptString();
        }
       
        #endregion custom code

        
        #region AS_Default

        /// <summary>
        /// Resets content, broadcast and free flags, sort mode and exclusion strings to their
        /// defaults, then records the changes as pending. The selected area is left unchanged.
        /// Nothing is saved until Save is called.
        /// </summary>
        private void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts from an empty map, so each default value below is the only pending change of
            // its kind.
            SheetModifiedValue.Clear();
                 // Refills the working dictionary in place with the 20 default flags and then
                 // shows them on the check boxes.
                 InitialiseDefaultDictionary(_uichangedDictionary);
                 UpdateContentSortUISourceValue(_uichangedDictionary);
            this.SortModeDate=true;
            this.SortModeScore = false;
            this.SortModeChannel = false;
            // Records DATE as the pending sort mode. If the view exists but is not loaded yet,
            // UpdateSortMode records nothing.
            UpdateSortMode();
          

            // Each assignment goes through its setter, which writes an empty string into its list
            // slot and records INTERESTRECORDSETTING_EXCEPT. The list must already be loaded, or
            // the setter has no list to write into.
            ExceptTB1String=string.Empty;
            ExceptTB2String = string.Empty;
            ExceptTB3String = string.Empty;
            ExceptTB4String = string.Empty;
            ExceptTB5String = string.Empty;
            ExceptTB6String = string.Empty;
            ExceptTB7String = string.Empty;
            ExceptTB8String = string.Empty;
            ExceptTB9String = string.Empty;

                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING);
                }
                // Stores the working dictionary itself as the pending content setting, replacing
                // any earlier entry.
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING, _uichangedDictionary);
           
            FireValueModified(this, null);
        }

        /// <summary>
        /// Always allows the command, so the control bound to it stays enabled.
        /// </summary>
        private void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Copies each flag in the dictionary onto its bound property. Null or empty input returns
        /// without changing anything, keys not listed here are skipped, and setting these
        /// properties does not record a modification.
        /// </summary>
        private void UpdateContentSortUISourceValue(Dictionary<ContentSort, bool> displaySource)
        {
            // Returns when the dictionary is null or has zero entries.
            if (!(null != displaySource && (!displaySource.Count.Equals(0))))
                return;
            foreach (KeyValuePair<ContentSort, bool> item in displaySource)
            {
                switch (item.Key)
                {
                    // The NHK key drives the News check box.
                    case ContentSort.NHK:
                        this.ContentType_News = item.Value;
                        break;
                    case ContentSort.SPORTS:
                        this.ContentType_Sports = item.Value;
                        break;
                    case ContentSort.INFORMATION:
                        this.ContentType_Information = item.Value;
                        break;
                    case ContentSort.DRAMA:
                        this.ContentType_Drama = item.Value;
                        break;
                    case ContentSort.MUSIC:
                        this.ContentType_Music = item.Value;
                        break;
                    case ContentSort.VARIETY:
                        this.ContentType_Variety = item.Value;
                        break;
                    // The CINEMA key drives the Movies box, ANIME drives Animation and THEATER
                    // drives Theatre.
                    case ContentSort.CINEMA:
                        this.ContentType_Movies = item.Value;
                        break;
                    case ContentSort.ANIME:
                        this.ContentType_Animation = item.Value;
                        break;
                    case ContentSort.DOCUMENTARY:
                        this.ContentType_Documentary = item.Value;
                        break;
                    case ContentSort.THEATER:
                        this.ContentType_Theatre = item.Value;
                        break;
                    case ContentSort.HOBBY:
                        this.ContentType_Hobby = item.Value;
                        break;
                    case ContentSort.OTHERS:
                        this.ContentType_Others = item.Value;
                        break;
                    case ContentSort.WELFARE:
                        this.ContentType_Welfare = item.Value;
                        break;

                    case ContentSort.TD:
                        this.ContentType_TD = item.Value;
                        break;
                    case ContentSort.BS:
                        this.ContentType_BS = item.Value;
                        break;
                    case ContentSort.CS:
                        this.ContentType_CS = item.Value;
                        break;
                    case ContentSort.CS12x:
                        this.ContentType_CS12x = item.Value;
                        break;
                    // The Hikari key drives the TalleLix box.
                    case ContentSort.Hikari:
                        this.ContentType_TalleLix = item.Value;
                        break;


                    case ContentSort.FREE:
                        this.FreeMode_Free = item.Value;
                        break;
                    case ContentSort.NOTFREE:
                        this.FreeMode_NotFree = item.Value;
                        break;
                    // Unlisted keys are ignored, so no property changes for them.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Overwrites the given dictionary with the default flags. Null input is ignored.
        /// </summary>
        private void InitialiseDefaultDictionary(Dictionary<ContentSort, bool> changedDict)
        {
            if (null == changedDict)
                return;
            // Clearing first is needed because Dictionary.Add throws when a key already exists.
            changedDict.Clear();
            // All 19 entries from NHK through FREE default to true; only NOTFREE, the last one,
            // defaults to false.
            changedDict.Add(ContentSort.NHK, true);
            changedDict.Add(ContentSort.SPORTS, true);
            changedDict.Add(ContentSort.INFORMATION, true);
            changedDict.Add(ContentSort.DRAMA, true);
            changedDict.Add(ContentSort.MUSIC, true);
            changedDict.Add(ContentSort.VARIETY, true);
            changedDict.Add(ContentSort.CINEMA, true);
            changedDict.Add(ContentSort.ANIME, true);
            changedDict.Add(ContentSort.DOCUMENTARY, true);
            changedDict.Add(ContentSort.THEATER, true);
            changedDict.Add(ContentSort.HOBBY, true);
            changedDict.Add(ContentSort.WELFARE, true);
            changedDict.Add(ContentSort.OTHERS, true);
            changedDict.Add(ContentSort.TD, true);
            changedDict.Add(ContentSort.BS, true);
            changedDict.Add(ContentSort.CS, true);
            changedDict.Add(ContentSort.CS12x, true);

            changedDict.Add(ContentSort.Hikari, true);
            changedDict.Add(ContentSort.FREE, true);
            changedDict.Add(ContentSort.NOTFREE, false);
        }

        
        #endregion AS_Default

        #region contenttype changed
        /// <summary>
        /// Key for the next UpdateContentSortDictValue call. Each Executed handler sets it just
        /// before that call, and nothing else reads it.
        /// </summary>
        private ContentSort _updateCheckBoxEnum;
        /// <summary>
        /// Stores one flag under the key in _updateCheckBoxEnum. For example, unchecking Drama sets
        /// _updateCheckBoxEnum to DRAMA and stores false, leaving the other entries as they were.
        /// The whole working dictionary is then stored as the pending INTERESTRECORDSETTING value.
        /// </summary>
        private void UpdateContentSortDictValue(bool changedValue)
        {
            // Remove-then-Add replaces an existing key and adds a missing one, so the call works
            // whether or not the loaded set contained the key.
            if (_uichangedDictionary.ContainsKey(_updateCheckBoxEnum))
            {
                _uichangedDictionary.Remove(_updateCheckBoxEnum);
            }
            _uichangedDictionary.Add(_updateCheckBoxEnum, changedValue);
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING);
            }
            // The same dictionary object is stored each time, so the pending value always reflects
            // every check box edited since the last Clear.
            SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING, _uichangedDictionary);
        }

        private void UpdateDict()
        {
        }
        #endregion  contenttype changed


        /// <summary>
        /// Sends all pending edits to ViewMode.ApplySettings in one call and then clears them. With
        /// nothing pending, it skips the apply step but still reports the sheet as unmodified.
        /// </summary>
        public override void Save()
        {
            // An empty map means no edit was recorded, so no apply call is made.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                // Clearing removes only the map entries; the working dictionary and the exclusion
                // list they pointed to remain in use.
                SheetModifiedValue.Clear();
            }

            // Runs whether or not anything was applied, so the host always ends up seeing the
            // sheet as unmodified.
            FireValueNoModified(this, null);
        }

      /// <summary>
      /// Area list built lazily on first read of AreaInfoCollection. UndoDefaultValueModified
      /// indexes into it directly, so it needs this list to exist.
      /// </summary>
      private ObservableCollection<DeviceAreaInfo> _areainfocollection = null;
        /// <summary>
        /// Builds one DeviceAreaInfo per entry of AreaIdItem.AreaIds, in the same order, and
        /// selects the entry matching areaId if nothing is selected yet. The existing comment at
        /// the DataContext assignment explains why areaId must be loaded first.
        /// </summary>
        public ObservableCollection<DeviceAreaInfo> AreaInfoCollection
        {
            get
            {
                if (_areainfocollection == null)
                {
                    _areainfocollection = new ObservableCollection<DeviceAreaInfo>();
                    // Falls back to index 0, the first area, when no entry matches areaId.
                    int initIndex = 0;

                    for (int i = 0; i < AreaIdItem.AreaIds.Count; i++)
                    {
                        // Each item takes the entry's Id and PrefId as ints, a fixed "0000000"
                        // string and the entry's Display text.
                        _areainfocollection.Add(new DeviceAreaInfo((int)AreaIdItem.AreaIds.ElementAt(i).Id, (int)AreaIdItem.AreaIds.ElementAt(i).PrefId, "0000000", AreaIdItem.AreaIds.ElementAt(i).Display));

                        // If several entries share the id, the last one wins, because the loop
                        // keeps overwriting initIndex.
                        if (AreaIdItem.AreaIds.ElementAt(i).Id == areaId)
                        {
                            initIndex = i;
                        }
                    }

                    // Keeps any existing selection. For example, with three areas and areaId
                    // matching the second, initIndex is 1 and the second item is selected only if
                    // DeviceAreaSelect was still null.
                    if (DeviceAreaSelect == null)
                    {
                        DeviceAreaSelect = _areainfocollection.ElementAt(initIndex);
                    }

                }
                return _areainfocollection;
            }
            // Replacing the list notifies the view but does not change DeviceAreaSelect.
            set
            {
                _areainfocollection = value;
                OnPropertyChanged("AreaInfoCollection");
            }
        }

      private DeviceAreaInfo _deviceAreaSelect = null;
        /// <summary>
        /// Selected area item. The setter only notifies the view; the pending change is recorded
        /// when the view raises UIChanged.
        /// </summary>
        public DeviceAreaInfo DeviceAreaSelect
        {
            get
            {
                return _deviceAreaSelect;
            }
            set
            {
                _deviceAreaSelect = value;
                OnPropertyChanged("DeviceAreaSelect");
            }
        }


        #region default
        
       /// <summary>
       /// Content-type flags bound to the check boxes. Their setters only store and notify. Each
       /// command handler reads the backing field, so it records whatever value the binding has
       /// written by the time the command runs.
       /// </summary>
       private bool _contentType_News;
        public bool ContentType_News
        {
            get { return _contentType_News; }
            set
            {
                _contentType_News = value;
                OnPropertyChanged("ContentType_News");
            }
        }
        
       private bool _contentType_Sports;
        public bool ContentType_Sports
        {
           get { return _contentType_Sports; }
            set
            {
                _contentType_Sports = value;
                OnPropertyChanged("ContentType_Sports");
            }
        }
        
       private bool _contentType_Information;
        public bool ContentType_Information
        {
           get { return _contentType_Information; }
            set
            {
                _contentType_Information = value;
                OnPropertyChanged("ContentType_Information");
            }
        }
       private bool _contentType_Drama;
        public bool ContentType_Drama
        {
          get { return _contentType_Drama; }
            set
            {
                _contentType_Drama = value;
                OnPropertyChanged("ContentType_Drama");
            }
        }
       private bool _contentType_Music;
        public bool ContentType_Music
        {
          get { return _contentType_Music; }
            set
            {
                _contentType_Music = value;
                OnPropertyChanged("ContentType_Music");
            }
        }
       private bool _contentType_Variety;
        public bool ContentType_Variety
        {
            get { return _contentType_Variety; }
            set
            {
                _contentType_Variety = value;
                OnPropertyChanged("ContentType_Variety");
            }
        }
       private bool _contentType_Movies;
        public bool ContentType_Movies
        {
           get { return _contentType_Movies; }
            set
            {
                _contentType_Movies = value;
                OnPropertyChanged("ContentType_Movies");
            }
        }
       private bool _contentType_Animation;
        public bool ContentType_Animation
        {
            get { return _contentType_Animation; }
            set
            {
                _contentType_Animation = value;
                OnPropertyChanged("ContentType_Animation");
            }
        }
       private bool _contentType_Documentary;
        public bool ContentType_Documentary
        {
           get { return _contentType_Documentary; }
            set
            {
                _contentType_Documentary = value;
                OnPropertyChanged("ContentType_Documentary");
            }
        }
       private bool _contentType_Theatre;
        public bool ContentType_Theatre
        {
           get { return _contentType_Theatre; }
            set
            {
                _contentType_Theatre = value;
                OnPropertyChanged("ContentType_Theatre");
            }
        }
        
       private bool _contentType_Hobby;
        public bool ContentType_Hobby
        {
            get { return _contentType_Hobby; }
            set
            {
                _contentType_Hobby = value;
                OnPropertyChanged("ContentType_Hobby");
            }
        }
       private bool _contentType_Welfare;
        public bool ContentType_Welfare
        {
           get { return _contentType_Welfare; }
            set
            {
                _contentType_Welfare = value;
                OnPropertyChanged("ContentType_Welfare");
            }
        }
       

       private bool _contentType_Others;
        public bool ContentType_Others
        {
            get { return _contentType_Others; }
            set
            {
                _contentType_Others = value;
                OnPropertyChanged("ContentType_Others");
            }
        }

       /// <summary>
       /// Broadcast-type flags use the same pattern and are stored under the TD, BS, CS, CS12x and
       /// Hikari keys.
       /// </summary>
       private bool _contentType_TD;
        public bool ContentType_TD
        {
          get { return _contentType_TD; }
            set
            {
                _contentType_TD = value;
                OnPropertyChanged("ContentType_TD");
            }
        }
       private bool _contentType_BS;
        public bool ContentType_BS
        {
          get { return _contentType_BS; }
            set
            {
                _contentType_BS = value;
                OnPropertyChanged("ContentType_BS");
            }
        }

       private bool _contentType_CS;
        public bool ContentType_CS
        {
         get { return _contentType_CS; }
            set
            {
                _contentType_CS = value;
                OnPropertyChanged("ContentType_CS");
            }
        }
       private bool _contentType_CS12x;
        public bool ContentType_CS12x
        {
           get { return _contentType_CS12x; }
            set
            {
                _contentType_CS12x = value;
                OnPropertyChanged("ContentType_CS12x");
            }
        }
       
       private bool _contentType_TalleLix;
        public bool ContentType_TalleLix
        {
            get { return _contentType_TalleLix; }
            set
            {
                _contentType_TalleLix = value;
                OnPropertyChanged("ContentType_TalleLix");
            }
        }
       /// <summary>
       /// Free and not-free flags, stored under the FREE and NOTFREE keys. By default FREE is on
       /// and NOTFREE is off.
       /// </summary>
       private bool _freeMode_Free;
        public bool FreeMode_Free
        {
           get { return _freeMode_Free; }
            set
            {
                _freeMode_Free = value;
                OnPropertyChanged("FreeMode_Free");
            }
        }
   
       private bool _freeMode_NotFree;
        public bool FreeMode_NotFree
        {
            get { return _freeMode_NotFree; }
            set
            {
                _freeMode_NotFree = value;
                OnPropertyChanged("FreeMode_NotFree");
            }
        }


        /// <summary>
        /// Copies the nine list entries into the text properties in slot order. If the list does
        /// not have exactly nine entries, the text boxes keep their current values.
        /// </summary>
        void RefreshExceptUIData()
        {
            if (this._popepgexcept.ExceptString.Count == 9)
            {
                // Each assignment also writes the same value back into its slot and records the
                // list as a pending change.
                ExceptTB1String = this._popepgexcept.ExceptString[0];
                ExceptTB2String = this._popepgexcept.ExceptString[1];
                ExceptTB3String = this._popepgexcept.ExceptString[2];
                ExceptTB4String = this._popepgexcept.ExceptString[3];
                ExceptTB5String = this._popepgexcept.ExceptString[4];
                ExceptTB6String = this._popepgexcept.ExceptString[5];
                ExceptTB7String = this._popepgexcept.ExceptString[6];
                ExceptTB8String = this._popepgexcept.ExceptString[7];
                ExceptTB9String = this._popepgexcept.ExceptString[8];
            }
        }
        /// <summary>
        /// Exclusion list shared with the nine text properties. It must be set before any
        /// ExceptTBnString setter runs, because those setters write into ExceptString by index.
        /// </summary>
        AppSettingPopEPGExcept _popepgexcept;
        /// <summary>
        /// Setting a new list refreshes the text boxes from it. No PropertyChanged is raised for
        /// PopEPGExcept itself.
        /// </summary>
        public AppSettingPopEPGExcept PopEPGExcept
        {
            get
            {
                return this._popepgexcept;
            }
            set
            {
                this._popepgexcept = value;

                RefreshExceptUIData();
            }

        }

        #region exceptstring
        /// <summary>
        /// First exclusion string, slot 0. Every set writes the list slot, stores the whole list as
        /// the pending exclusion value, reports a modification and notifies the view, even when the
        /// value is the same as before.
        /// </summary>
        public string ExceptTB1String
        {
            get
            {
                return exceptTB1String;
            }
            set
            {
                exceptTB1String = value;
                // Writes straight into the shared list, so the pending value and the loaded list
                // are the same object.
                _popepgexcept.ExceptString[0] = exceptTB1String;
                // Replaces the pending exclusion entry with the current list object.
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                // Passes null as the first argument and the sheet as the second, unlike the
                // command handlers in this class.
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB1String");
            }
        }

        /// <summary>
        /// Second exclusion string; mirrored into list slot 1 with the same recording steps as slot
        /// 0.
        /// </summary>
        public string ExceptTB2String
        {
            get
            {
                return exceptTB2String;
            }
            set
            {
                exceptTB2String = value;
                _popepgexcept.ExceptString[1] = exceptTB2String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB2String");
            }
        }

        /// <summary>
        /// Third exclusion string, mirrored into slot 2.
        /// </summary>
        public string ExceptTB3String
        {
            get
            {
                return exceptTB3String;
            }
            set
            {
                exceptTB3String = value;
                _popepgexcept.ExceptString[2] = exceptTB3String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB3String");
            }
        }

        /// <summary>
        /// Fourth exclusion string, mirrored into slot 3.
        /// </summary>
        public string ExceptTB4String
        {
            get
            {
                return exceptTB4String;
            }
            set
            {
                exceptTB4String = value;
                _popepgexcept.ExceptString[3] = exceptTB4String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB4String");
            }
        }

        /// <summary>
        /// Fifth exclusion string, mirrored into slot 4.
        /// </summary>
        public string ExceptTB5String
        {
            get
            {
                return exceptTB5String;
            }
            set
            {
                exceptTB5String = value;
                _popepgexcept.ExceptString[4] = exceptTB5String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB5String");
            }
        }

        /// <summary>
        /// Sixth exclusion string, mirrored into slot 5.
        /// </summary>
        public string ExceptTB6String
        {
            get
            {
                return exceptTB6String;
            }
            set
            {
                exceptTB6String = value;
                _popepgexcept.ExceptString[5] = exceptTB6String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB6String");
            }
        }

        /// <summary>
        /// Seventh exclusion string, mirrored into slot 6.
        /// </summary>
        public string ExceptTB7String
        {
            get
            {
                return exceptTB7String;
            }
            set
            {
                exceptTB7String = value;
                _popepgexcept.ExceptString[6] = exceptTB7String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB7String");
            }
        }

        /// <summary>
        /// Eighth exclusion string, mirrored into slot 7.
        /// </summary>
        public string ExceptTB8String
        {
            get
            {
                return exceptTB8String;
            }
            set
            {
                exceptTB8String = value;
                _popepgexcept.ExceptString[7] = exceptTB8String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB8String");
            }
        }

        /// <summary>
        /// Ninth exclusion string, mirrored into slot 8, the last index the list needs to have.
        /// </summary>
        public string ExceptTB9String
        {
            get
            {
                return exceptTB9String;
            }
            set
            {
                exceptTB9String = value;
                _popepgexcept.ExceptString[8] = exceptTB9String;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.INTERESTRECORDSETTING_EXCEPT, _popepgexcept);
                FireValueModified(null, this);
                OnPropertyChanged("ExceptTB9String");
            }
        }
        #endregion

        #endregion
        #region ContentType_News_IsChecked


        /// <summary>
        /// Command and binding for the News box. The binding is created in InitializeCommand and
        /// added to the view in InitializeCommandBindings.
        /// </summary>
        public RoutedCommand AS_Video_News_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_News_CBCommandParam { get; set; }
        public CommandBinding AS_Video_News_CBCmdBinding { get; private set; }

        /// <summary>
        /// Records the News flag under ContentSort.NHK in the working dictionary and reports the
        /// sheet as modified.
        /// </summary>
        private void AS_Video_News_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Sets the shared key first, because UpdateContentSortDictValue reads it to know which
            // entry to replace.
            _updateCheckBoxEnum = ContentSort.NHK;
            UpdateContentSortDictValue(_contentType_News);
            FireValueModified(this, null);
        }
        /// <summary>
        /// Always allows the command, so the News box stays enabled.
        /// </summary>
        private void AS_Video_News_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_News_IsChecked

        #region ContentType_Sports_IsChecked

        public RoutedCommand AS_Video_Sports_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Sports_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Sports_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Sports flag under ContentSort.SPORTS.
        /// </summary>
        private void AS_Video_Sports_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.SPORTS;
            UpdateContentSortDictValue(_contentType_Sports);
            FireValueModified(this, null);
        }
        private void AS_Video_Sports_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Sports_IsChecked

        #region ContentType_Information_IsChecked

        public RoutedCommand AS_Video_Information_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Information_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Information_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Information flag under ContentSort.INFORMATION.
        /// </summary>
        private void AS_Video_Information_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.INFORMATION;
            UpdateContentSortDictValue(_contentType_Information);
            FireValueModified(this, null);
        }
        private void AS_Video_Information_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Information_IsChecked

        #region ContentType_Drama_IsChecked

        public RoutedCommand AS_Video_Drama_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Drama_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Drama_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Drama flag under ContentSort.DRAMA.
        /// </summary>
        private void AS_Video_Drama_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.DRAMA;
            UpdateContentSortDictValue(_contentType_Drama);
            FireValueModified(this, null);
        }
        private void AS_Video_Drama_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Drama_IsChecked

        #region ContentType_Music_IsChecked

        public RoutedCommand AS_Video_Music_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Music_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Music_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Music flag under ContentSort.MUSIC.
        /// </summary>
        private void AS_Video_Music_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.MUSIC;
            UpdateContentSortDictValue(_contentType_Music);
            FireValueModified(this, null);
        }
        private void AS_Video_Music_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Music_IsChecked

        #region ContentType_Variety_IsChecked

        public RoutedCommand AS_Video_Variety_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Variety_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Variety_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Variety flag under ContentSort.VARIETY.
        /// </summary>
        private void AS_Video_Variety_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.VARIETY;
            UpdateContentSortDictValue(_contentType_Variety);
            FireValueModified(this, null);
        }
        private void AS_Video_Variety_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Variety_IsChecked

        #region ContentType_Movies_IsChecked

        public RoutedCommand AS_Video_Movies_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Movies_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Movies_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Movies flag under the CINEMA key, not a key named after the property.
        /// </summary>
        private void AS_Video_Movies_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.CINEMA;
            UpdateContentSortDictValue(_contentType_Movies);
            FireValueModified(this, null);
        }
        private void AS_Video_Movies_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Movies_IsChecked

        #region ContentType_Animation_IsChecked

        public RoutedCommand AS_Video_Animation_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Animation_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Animation_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Animation flag under the ANIME key.
        /// </summary>
        private void AS_Video_Animation_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.ANIME;
            UpdateContentSortDictValue(_contentType_Animation);
            FireValueModified(this, null);
        }
        private void AS_Video_Animation_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Animation_IsChecked

        #region ContentType_Documentary_IsChecked

        public RoutedCommand AS_Video_Documentary_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Documentary_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Documentary_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Documentary flag under ContentSort.DOCUMENTARY.
        /// </summary>
        private void AS_Video_Documentary_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.DOCUMENTARY;
            UpdateContentSortDictValue(_contentType_Documentary);
            FireValueModified(this, null);
        }
        private void AS_Video_Documentary_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Documentary_IsChecked

        #region ContentType_Theatre_IsChecked

        public RoutedCommand AS_Video_Theatre_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Theatre_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Theatre_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Theatre flag under the THEATER key.
        /// </summary>
        private void AS_Video_Theatre_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.THEATER;
            UpdateContentSortDictValue(_contentType_Theatre);
            FireValueModified(this, null);
        }
        private void AS_Video_Theatre_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Theatre_IsChecked

        #region ContentType_Hobby_IsChecked

        public RoutedCommand AS_Video_Hobby_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Hobby_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Hobby_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Hobby flag under ContentSort.HOBBY.
        /// </summary>
        private void AS_Video_Hobby_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.HOBBY;
            UpdateContentSortDictValue(_contentType_Hobby);
            FireValueModified(this, null);
        }
        private void AS_Video_Hobby_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Hobby_IsChecked

        #region ContentType_Welfare_IsChecked

        public RoutedCommand AS_Video_Welfare_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Welfare_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Welfare_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Welfare flag under ContentSort.WELFARE.
        /// </summary>
        private void AS_Video_Welfare_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.WELFARE;
            UpdateContentSortDictValue(_contentType_Welfare);
            FireValueModified(this, null);
        }
        private void AS_Video_Welfare_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Welfare_IsChecked

        #region ContentType_Others_IsChecked

        public RoutedCommand AS_Video_Others_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_Others_CBCommandParam { get; set; }
        public CommandBinding AS_Video_Others_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the Others flag under ContentSort.OTHERS.
        /// </summary>
        private void AS_Video_Others_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.OTHERS;
            UpdateContentSortDictValue(_contentType_Others);
            FireValueModified(this, null);
        }
        private void AS_Video_Others_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_Others_IsChecked

        #region ContentType_TD_IsChecked

        public RoutedCommand AS_Video_TD_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_TD_CBCommandParam { get; set; }
        public CommandBinding AS_Video_TD_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the TD broadcast flag under ContentSort.TD, in the same dictionary as the content
        /// types.
        /// </summary>
        private void AS_Video_TD_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.TD;
            UpdateContentSortDictValue(_contentType_TD);
            FireValueModified(this, null);
        }
        private void AS_Video_TD_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_TD_IsChecked

        #region ContentType_BS_IsChecked

        public RoutedCommand AS_Video_BS_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_BS_CBCommandParam { get; set; }
        public CommandBinding AS_Video_BS_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the BS broadcast flag under ContentSort.BS.
        /// </summary>
        private void AS_Video_BS_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.BS;
            UpdateContentSortDictValue(_contentType_BS);
            FireValueModified(this, null);
        }
        private void AS_Video_BS_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_BS_IsChecked

        #region ContentType_CS_IsChecked

        public RoutedCommand AS_Video_CS_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_CS_CBCommandParam { get; set; }
        public CommandBinding AS_Video_CS_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the CS broadcast flag under ContentSort.CS.
        /// </summary>
        private void AS_Video_CS_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.CS;
            UpdateContentSortDictValue(_contentType_CS);
            FireValueModified(this, null);
        }
        private void AS_Video_CS_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_CS_IsChecked

        #region ContentType_CS12x_IsChecked

        public RoutedCommand AS_Video_CS12x_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_CS12x_CBCommandParam { get; set; }
        public CommandBinding AS_Video_CS12x_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the CS12x broadcast flag under ContentSort.CS12x.
        /// </summary>
        private void AS_Video_CS12x_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.CS12x;
            UpdateContentSortDictValue(_contentType_CS12x);
            FireValueModified(this, null);
        }
        private void AS_Video_CS12x_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_CS12x_IsChecked
        #region ContentType_TalleLix_IsChecked

        public RoutedCommand AS_Video_TalleLix_CBCommand { get; set; }
        private CommandMessageArgs AS_Video_TalleLix_CBCommandParam { get; set; }
        public CommandBinding AS_Video_TalleLix_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the TalleLix flag and reports the sheet as modified.
        /// </summary>
        private void AS_Video_TalleLix_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Hikari is the dictionary key behind the TalleLix check box.
            _updateCheckBoxEnum = ContentSort.Hikari;
            UpdateContentSortDictValue(_contentType_TalleLix);
            FireValueModified(this, null);
        }
        private void AS_Video_TalleLix_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  ContentType_TalleLix_IsChecked

        #region EPG_FREE_IsChecked

        public RoutedCommand AS_EPG_FREE_CBCommand { get; set; }
        private CommandMessageArgs AS_EPG_FREE_CBCommandParam { get; set; }
        public CommandBinding AS_EPG_FREE_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the free-programme flag under ContentSort.FREE.
        /// </summary>
        private void AS_EPG_FREE_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.FREE;
            UpdateContentSortDictValue(_freeMode_Free);
            FireValueModified(this, null);
        }
        private void AS_EPG_FREE_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  EPG_FREE_IsChecked

        #region EPG_NOTFREE_IsChecked

        public RoutedCommand AS_EPG_NOTFREE_CBCommand { get; set; }
        private CommandMessageArgs AS_EPG_NOTFREE_CBCommandParam { get; set; }
        public CommandBinding AS_EPG_NOTFREE_CBCmdBinding { get; private set; }

        /// <summary>
        /// Stores the not-free flag under ContentSort.NOTFREE. The check boxes are independent, so
        /// FREE and NOTFREE can both be true or both false.
        /// </summary>
        private void AS_EPG_NOTFREE_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.NOTFREE;
            UpdateContentSortDictValue(_freeMode_NotFree);
            FireValueModified(this, null);
        }
        private void AS_EPG_NOTFREE_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion  EPG_NOTFREE_IsChecked

        #region sortmode

        /// <summary>
        /// Date-order radio command. Its binding is created and added along with the others.
        /// </summary>
        public RoutedCommand AS_SortMode_Date_RBCommand { get; set; }
        public CommandBinding AS_SortMode_Date_RBCmdBinding { get; private set; }
        /// <summary>
        /// UpdateSortMode already reports the new mode, and this call reports the sheet as modified
        /// a second time with null as the data.
        /// </summary>
        void AS_SortMode_Date_RBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateSortMode();
            FireValueModified(this, null);
        }
        void AS_SortMode_Date_RBCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

        }

        /// <summary>
        /// Score-order radio command; handled the same way as the date command.
        /// </summary>
        public RoutedCommand AS_SortMode_Score_RBCommand { get; set; }
        public CommandBinding AS_SortMode_Score_RBCmdBinding { get; private set; }
        void AS_SortMode_Score_RBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateSortMode();
            FireValueModified(this, null);
        }
        void AS_SortMode_Score_RBCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

        }

        /// <summary>
        /// Builds an AppPopEPGSortMode from the three flags and stores it as the pending sort mode.
        /// Score takes precedence over channel, and date is the fallback. For example, if both
        /// SortModeScore and SortModeDate are true, SCORE is recorded.
        /// </summary>
        void UpdateSortMode()
        {
            IsInterestedRecordSetting vo = _control as IsInterestedRecordSetting;
            if (null != vo)
            {
                // If the view exists but is not loaded, nothing is recorded. If the view has not
                // been built yet, recording goes ahead.
                if (!vo.IsLoaded)
                    return;
            }

            // The old entry is removed before the new one is added below, because Add throws on an
            // existing key.
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.APPMAIN_POPEPG_SORTMODE))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.APPMAIN_POPEPG_SORTMODE);
            }
            AppPopEPGSortMode sm = new AppPopEPGSortMode();

            if (SortModeScore)
            {
                sm.SortMode = SortMode.SCORE;
            }
            else if (SortModeChannel)
            {
                sm.SortMode = SortMode.CHANNEL;
            }
            else
            {
                // Reached when neither score nor channel is set, including when all three flags
                // are false.
                sm.SortMode = SortMode.DATE;
            }


            SheetModifiedValue.Add(AppSettingCategoryID.APPMAIN_POPEPG_SORTMODE, sm);
            // Reports the change with the new sort-mode object as the data.
            FireValueModified(this, sm);
        }



        /// <summary>
        /// Channel-order radio command; handled through UpdateSortMode like the other two.
        /// </summary>
        public RoutedCommand AS_SortMode_Channel_RBCommand { get; set; }
        public CommandBinding AS_SortMode_Channel_RBCmdBinding { get; private set; }
        /// <summary>
        /// The flags have already changed through the radio button binding by this point, so
        /// UpdateSortMode reads the new selection.
        /// </summary>
        void AS_SortMode_Channel_RBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateSortMode();
            FireValueModified(this, null);
        }
        void AS_SortMode_Channel_RBCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

        }

        #endregion  sortmode
    }
}
