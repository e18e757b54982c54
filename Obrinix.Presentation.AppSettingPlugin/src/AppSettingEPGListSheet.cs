/*
 * Backs the EPG list page of the application settings. It builds the panel once, loads the current
 * values from ViewMode into bindable properties, and collects edits in SheetModifiedValue keyed by
 * AppSettingCategoryID. The three boolean flags write an entry every time their setters run. Font
 * size and limit age are held only as combo box indices and reach the dictionary only through the
 * SelectionChanged handlers, which turn the selected item's text back into an enum. Save passes
 * the collected entries to ViewMode.ApplySettings and then clears them, while the default command
 * and UndoDefaultValueModified reset the properties in place.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// The sheet is its panel's DataContext, so the panel binds to these public properties, which
    /// raise change notices through OnPropertyChanged.
    /// </summary>
    public class AppSettingEPGListSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Created on the first read of Control and reused after that; the handlers cast it to
        /// ASEPGListSettingPanel before they touch the combo boxes.
        /// </summary>
        UserControl _control;
        /// <summary>
        /// Index into the font size combo box, from 0 to 3, in the same order as
        /// _defaultFontSizeText and FormatFontSizeDBToUI.
        /// </summary>
        int _selectedFontSize = 0;
        bool _filterEnable_guide = false;
        bool _getInterestedEPGMark = false;
        bool _getMySearchEPGMark = false;
        /// <summary>
        /// Starts true, unlike the other two flags, but PrepareData overwrites it with the value
        /// from ViewMode.
        /// </summary>
        private bool _getAgeLimitEPG = true;
        /// <summary>
        /// Display texts of the four font size choices, in combo order. FormatSelectedItemToEnum
        /// matches the selected item's text against these, so the combo items must show the same
        /// texts or a selection maps to no size.
        /// </summary>
        private string[] _defaultFontSizeText = {GetString.GetResourceFromResourceDictionary("D_SET_APP_FontSize_03"),
                                              GetString.GetResourceFromResourceDictionary("D_SET_APP_FontSize_04"),
                                              GetString.GetResourceFromResourceDictionary("D_SET_APP_FontSize_05"),
                                              GetString.GetResourceFromResourceDictionary("D_SET_APP_FontSize_06"),
                                              };
        /// <summary>
        /// Display texts of the seventeen limit age choices, indexed 0 to 16 in the same order that
        /// LimitAgeDBToUI and LimitAgeSelectedItemToEnum use.
        /// </summary>
        private string[] _defaultLimitAgeText = 
        { GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_1"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_2"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_3"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_4"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_5"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_6"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_7"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_8"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_9"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_10"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_11"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_12"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_13"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_14"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_15"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_16"),
                                             GetString.GetResourceFromResourceDictionary("D_SET_APP_EPGLIST_AGELIMITEPG_17"),};
        /// <summary>
        /// Index into LimitAgeComboBox, from 0 to 16; 8 is both the fallback for unlisted stored
        /// values and the default command's choice.
        /// </summary>
        int _selectedLimitAge = 0;

        public AppSettingEPGListSheet()
        {
            // Keeps a dictionary that is already set and creates one only when none exists, so
            // every later ContainsKey, Remove and Add call has a target.
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }

        #region override method and property
        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_EPGList;  }
        }

        public override string SheetName
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_13");  }
        }

        public override UserControl Control
        {
            get
            {
                // The panel and its commands are built once; every later read returns the same
                // instance.
                if (_control == null)
                {
                    LOG.Info("Create EPGListSheet control:", this);
                    ASEPGListSettingPanel control = new ASEPGListSettingPanel();
                    // Each RoutedCommand gets its own CommandBinding to an Executed and a
                    // CanExecute handler; adding the bindings to the panel lets commands raised
                    // inside it reach these handlers.
                    AS_Default_Command = new System.Windows.Input.RoutedCommand();
                    AS_Default_CmdBinding = new System.Windows.Input.CommandBinding(this.AS_Default_Command, AS_Default_CmdBinding_Executed, AS_Default_CmdBinding_CanExecute);
                    AS_GetAgeLimitEPG_Check_Command = new System.Windows.Input.RoutedCommand();
                    AS_GetAgeLimitEPG_Check_CmdBinding = new System.Windows.Input.CommandBinding(this.AS_GetAgeLimitEPG_Check_Command, AS_GetAgeLimitEPG_CmdBinding_Executed, AS_GetAgeLimitEPG_CmdBinding_CanExecute);
                    AS_GetInterestedEPGMark_Check_Command = new System.Windows.Input.RoutedCommand();
                    AS_GetInterestedEPGMark_Check_CmdBinding = new System.Windows.Input.CommandBinding(this.AS_GetInterestedEPGMark_Check_Command, AS_GetInterestedEPGMark_CmdBinding_Executed, AS_GetInterestedEPGMark_CmdBinding_CanExecute);
                    AS_GetMySearchEPGMark_Check_Command = new System.Windows.Input.RoutedCommand();
                    AS_GetMySearchEPGMark_Check_CmdBinding = new System.Windows.Input.CommandBinding(this.AS_GetMySearchEPGMark_Check_Command, AS_GetMySearchEPGMark_CmdBinding_Executed, AS_GetMySearchEPGMark_CmdBinding_CanExecute);


                    control.Loaded += new System.Windows.RoutedEventHandler(els_Loaded);
                    control.CommandBindings.Add(AS_Default_CmdBinding);
                    control.CommandBindings.Add(AS_GetAgeLimitEPG_Check_CmdBinding);
                    control.CommandBindings.Add(AS_GetInterestedEPGMark_Check_CmdBinding);
                    control.CommandBindings.Add(AS_GetMySearchEPGMark_Check_CmdBinding);
                    // _control must be assigned before PrepareData, because PrepareData subscribes
                    // to the combo boxes' SelectionChanged only when _control holds the panel;
                    // DataContext is set last, so the bindings start from the values PrepareData
                    // loaded.
                    _control = control;
                    PrepareData();
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        /// <summary>
        /// Runs whenever the panel raises Loaded and vertically centers the text presenter inside
        /// both combo boxes through VisualTreeUtilities.
        /// </summary>
        private void els_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ASEPGListSettingPanel tmp = _control as ASEPGListSettingPanel;
            if (tmp != null)
            {
                Obrinix.Presentation.ComDef.VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(tmp.FontSizeCB, System.Windows.VerticalAlignment.Center);
                Obrinix.Presentation.ComDef.VisualTreeUtilities.SetComboBoxTextBoxPresenterChildVerticalAlignment(tmp.LimitAgeComboBox, System.Windows.VerticalAlignment.Center);
               
            }
        }

        /// <summary>
        /// Restores the defaults. Pending edits are cleared first, then the three flag setters add
        /// their entries back as true. Font size index 1 and limit age index 8 stand for
        /// FontSizeLarger and LimitAge_17_18_YST in the DBToUI mappings; because they are plain
        /// indices, they reach SheetModifiedValue only if the combo boxes raise SelectionChanged.
        /// </summary>
        private void AS_Default_CmdBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SheetModifiedValue.Clear();
            SelectedFontSize = 1;
            GetAgeLimitEPG = true;
            GetInterestedEPGMark = true;
            GetMySearchEPGMark = true;
            SelectedLimitAge = 8;
            FireValueModified(this, null);
        }

        private void AS_Default_CmdBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Loads every value from its source, then subscribes to both combo boxes' selection
        /// changes when the panel exists. The flag setters write their loaded values into
        /// SheetModifiedValue while they run.
        /// </summary>
        public override void PrepareData()
        {
            // Guide availability comes from the device manager; its setter only notifies and never
            // adds to SheetModifiedValue.
            FilterEnable_Guide = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.guide;
            PrepareFontSizeValue();
            PrepareGetAgeLimitEPGData();
            PrepareGetInterestedEPGMarkData();
            PrepareGetMySearchEPGMarkData();
            PrepareLimitAgeValue();
            ASEPGListSettingPanel tmp = _control as ASEPGListSettingPanel;
            if (tmp != null)
            {
                tmp.FontSizeCB.SelectionChanged += new SelectionChangedEventHandler(FontSizeCB_SelectionChanged);
                tmp.LimitAgeComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(LimitAgeComboBox_SelectionChanged);
            }
        }

        /// <summary>
        /// Reverts the page. Font size and limit age are read again through the same methods
        /// PrepareData uses, and the flags through ViewMode's Reload methods. SheetModifiedValue is
        /// not cleared, so each flag setter replaces only its own entry, and any FONTSIZE or
        /// EPGLIST_LIMITVIEWING entry stays in place.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            PrepareFontSizeValue();
            UndoGetAgeLimitEPGValue();
            UndoGetInterestedEPGMarkValue();
            UndoGetMySearchEPGMarkValue();
            PrepareLimitAgeValue();
        }

        public override void Save()
        {
            // Runs only when edits are pending. ApplySettings receives the whole dictionary,
            // including flags recorded during loading, and clearing it afterwards makes a second
            // Save with no new edits do nothing.
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }

        #endregion override method and property


        #region Font size
        /// <summary>
        /// Reads the stored font size from ViewMode and turns it into a combo index.
        /// </summary>
        private void PrepareFontSizeValue()
        {
            FontSize fontSize = ViewMode.GetAppFontSize();
            FormatFontSizeDBToUI(fontSize);
        }
        /// <summary>
        /// Maps the stored size to a combo index; for example, FontSizeLarger1_5Lines gives 2, and
        /// _defaultFontSizeText[2] maps back to the same value. Any other value falls back to 1,
        /// which is FontSizeLarger.
        /// </summary>
        private void FormatFontSizeDBToUI(FontSize fontSize)
        {
            switch (fontSize)
            {
                case FontSize.FontSizeLarge:

                    SelectedFontSize = 0;
                    break;

                case FontSize.FontSizeLarger:

                    SelectedFontSize = 1;
                    break;

                case FontSize.FontSizeLarger1_5Lines:

                    SelectedFontSize = 2;
                    break;

                case FontSize.FontSizeLargest:

                    SelectedFontSize = 3;
                    break;
                default:
                    SelectedFontSize = 1;
                    break;
            }

        }
        /// <summary>
        /// Records the chosen font size as a pending edit that replaces any earlier FONTSIZE entry,
        /// and passes the new AppFontSize with the modified notice.
        /// </summary>
        private void FontSizeCB_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // comboBox初始化时不触发消息           
            ASEPGListSettingPanel tmp = _control as ASEPGListSettingPanel;
            if (tmp != null && tmp.IsLoaded == false)
                return;
            AppFontSize appFontSize = new AppFontSize();

            // Dictionary.Add throws on a duplicate key, so removing the old entry first lets a
            // second selection replace the first one.
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.FONTSIZE))
            {

                SheetModifiedValue.Remove(AppSettingCategoryID.FONTSIZE);
            }
            appFontSize = FormatSelectedItemToEnum(e);
            SheetModifiedValue.Add(AppSettingCategoryID.FONTSIZE, appFontSize);
            FireValueModified(this, appFontSize);
        }
        /// <summary>
        /// Builds an AppFontSize from the first added item by comparing its text with
        /// _defaultFontSizeText. If that item is not a ComboBoxItem, or its text matches none of
        /// the four, Fontsize keeps the value a new AppFontSize starts with.
        /// </summary>
        private AppFontSize FormatSelectedItemToEnum(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBoxItem item = e.AddedItems[0] as System.Windows.Controls.ComboBoxItem;
            AppFontSize appFontSize = new AppFontSize();
            if (item != null)
            {
                if (item.Content.ToString() == _defaultFontSizeText[0])
                {
                    appFontSize.Fontsize = FontSize.FontSizeLarge;
                }
                else if (item.Content.ToString() == _defaultFontSizeText[1])
                {
                    appFontSize.Fontsize = FontSize.FontSizeLarger;
                }
                else if (item.Content.ToString() == _defaultFontSizeText[2])
                {
                    appFontSize.Fontsize = FontSize.FontSizeLarger1_5Lines;
                }
                else if (item.Content.ToString() == _defaultFontSizeText[3])
                {
                    appFontSize.Fontsize = FontSize.FontSizeLargest;

                }
            }
            return appFontSize;
        }

        /// <summary>
        /// Holds a combo index only; setting it notifies the binding but records no pending edit.
        /// </summary>
        public int SelectedFontSize
        {
            get
            {
                return this._selectedFontSize;
            }
            set
            {
                this._selectedFontSize = value;
                OnPropertyChanged("SelectedFontSize");
            }
        }
        #endregion Font size

        #region Filter enable for Guide
        public bool FilterEnable_Guide
        {
            get
            {
                return this._filterEnable_guide;
            }
            set
            {
                this._filterEnable_guide = value;

                OnPropertyChanged("FilterEnable_Guide");
            }
        }
        #endregion Filter enable for Guide

        #region AS_GetAgeLimitEPG_Check_Command

        /// <summary>
        /// Command for the age limit check; Control creates it and attaches its binding to the
        /// panel.
        /// </summary>
        public System.Windows.Input.RoutedCommand AS_GetAgeLimitEPG_Check_Command { get; set; }
        private CommandMessageArgs AS_GetAgeLimitEPG_Check_CommandParam { get; set; }
        public System.Windows.Input.CommandBinding AS_GetAgeLimitEPG_Check_CmdBinding { get; private set; }
        /// <summary>
        /// Shows a warning box owned by OwnerWnd before it reports the change. It does not set
        /// GetAgeLimitEPG; only that property's setter records the value.
        /// </summary>
        private void AS_GetAgeLimitEPG_CmdBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_01_50"), string.Empty, SettingMsgBoxBtn.Ok, SettingMsgBoxImg.Warn, this.OwnerWnd);
            LOG.Info("AppSetting * EPGList Sheet * AS_GetAgeLimitEPG_CmdBinding_Executed", this);
            this.FireValueModified(this, null);
        }
        private void AS_GetAgeLimitEPG_CmdBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void PrepareGetAgeLimitEPGData()
        {
            GetAgeLimitEPG = ViewMode.GetAgeLimitEPGValue();
        }
        /// <summary>
        /// Uses ViewMode's Reload method rather than the Get method that PrepareData calls.
        /// </summary>
        private void UndoGetAgeLimitEPGValue()
        {
            GetAgeLimitEPG = ViewMode.ReloadGetAgeLimitEPGValue();
        }
        /// <summary>
        /// Every assignment, including the load in PrepareData, replaces the
        /// EPGLIST_GET_AGELIMITEPG entry in SheetModifiedValue, so the flag counts as pending even
        /// when its value has not changed.
        /// </summary>
        public bool GetAgeLimitEPG
        {
            get
            {
                return _getAgeLimitEPG;
            }
            set
            {
                _getAgeLimitEPG = value;
                // Removing before adding keeps one entry per key; Add alone would throw on the
                // second assignment.
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.EPGLIST_GET_AGELIMITEPG))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.EPGLIST_GET_AGELIMITEPG);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.EPGLIST_GET_AGELIMITEPG, _getAgeLimitEPG);
                OnPropertyChanged("GetAgeLimitEPG");
            }
        }

        #endregion AS_GetAgeLimitEPG_Check_Command

        #region AS_GetInterestedEPGMark_Check_Command

        public System.Windows.Input.RoutedCommand AS_GetInterestedEPGMark_Check_Command { get; set; }
        private CommandMessageArgs AS_GetInterestedEPGMark_Check_CommandParam { get; set; }
        public System.Windows.Input.CommandBinding AS_GetInterestedEPGMark_Check_CmdBinding { get; private set; }
        /// <summary>
        /// Unlike the age limit command, this only logs and reports a change, with no message box.
        /// </summary>
        private void AS_GetInterestedEPGMark_CmdBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            LOG.Info("AppSetting * EPGList Sheet * AS_GetInterestedEPGMark_CmdBinding_Executed", this);
            this.FireValueModified(this, null);
        }
        private void AS_GetInterestedEPGMark_CmdBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void PrepareGetInterestedEPGMarkData()
        {
            GetInterestedEPGMark = ViewMode.GetInterestedEPGMarkValue();
        }
        private void UndoGetInterestedEPGMarkValue()
        {
            GetInterestedEPGMark = ViewMode.ReloadGetInterestedEPGMarkValue();
        }
        /// <summary>
        /// Follows the same recording rule as GetAgeLimitEPG, under EPGLIST_GET_INTERESTEDEPGMARK.
        /// </summary>
        public bool GetInterestedEPGMark
        {
            get
            {
                return _getInterestedEPGMark;
            }
            set
            {
                _getInterestedEPGMark = value;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.EPGLIST_GET_INTERESTEDEPGMARK))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.EPGLIST_GET_INTERESTEDEPGMARK);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.EPGLIST_GET_INTERESTEDEPGMARK, _getInterestedEPGMark);
                OnPropertyChanged("GetInterestedEPGMark");
            }
        }

        #endregion AS_GetInterestedEPGMark_Check_Command

        #region AS_GetMySearchEPGMark_Check_Command
        public System.Windows.Input.RoutedCommand AS_GetMySearchEPGMark_Check_Command { get; set; }
        private CommandMessageArgs AS_GetMySearchEPGMark_Check_CommandParam { get; set; }
        public System.Windows.Input.CommandBinding AS_GetMySearchEPGMark_Check_CmdBinding { get; private set; }
        /// <summary>
        /// Only logs and reports a change, like the interested mark command.
        /// </summary>
        private void AS_GetMySearchEPGMark_CmdBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            LOG.Info("AppSetting * EPGList Sheet * AS_GetMySearchEPGMark_CmdBinding_Executed", this);
            this.FireValueModified(this, null);
        }
        private void AS_GetMySearchEPGMark_CmdBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void PrepareGetMySearchEPGMarkData()
        {
            GetMySearchEPGMark = ViewMode.GetMySearchEPGMarkValue();
        }
        private void UndoGetMySearchEPGMarkValue()
        {
            GetMySearchEPGMark = ViewMode.ReloadGetMySearchEPGMarkValue();
        }
        /// <summary>
        /// Follows the same recording rule as the other two flags, under
        /// EPGLIST_GET_MYSEARCHEPGMARK.
        /// </summary>
        public bool GetMySearchEPGMark
        {
            get
            {
                return _getMySearchEPGMark;
            }
            set
            {
                _getMySearchEPGMark = value;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.EPGLIST_GET_MYSEARCHEPGMARK))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.EPGLIST_GET_MYSEARCHEPGMARK);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.EPGLIST_GET_MYSEARCHEPGMARK, _getMySearchEPGMark);
                OnPropertyChanged("GetMySearchEPGMark");
            }
        }
        #endregion AS_GetMySearchEPGMark_Check_Command

        #region LimitAge

        /// <summary>
        /// Reads the stored limit age from ViewMode and turns it into a combo index.
        /// </summary>
        private void PrepareLimitAgeValue()
        {
            LimitAge limitage = ViewMode.GetLimitAge();
            LimitAgeDBToUI(limitage);
        }
        /// <summary>
        /// Maps the seventeen listed limit ages to indices 0 to 16 in case order; for example,
        /// LimitAge_13_14_EST gives 4, and _defaultLimitAgeText[4] maps back to it. Any unlisted
        /// value falls back to 8, which is LimitAge_17_18_YST.
        /// </summary>
        private void LimitAgeDBToUI(LimitAge limitage)
        {
            switch (limitage)
            {
                case LimitAge.LimitAge_10:

                    SelectedLimitAge = 0;
                    break;

                case LimitAge.LimitAge_10_11_Mountain:

                    SelectedLimitAge = 1;
                    break;

                case LimitAge.LimitAge_11_12_Atlantic_CBC:

                    SelectedLimitAge = 2;
                    break;

                case LimitAge.LimitAge_12_13_Atlantic_SRC:

                    SelectedLimitAge = 3;
                    break;
                case LimitAge.LimitAge_13_14_EST:
                    SelectedLimitAge = 4;
                    break;
                case LimitAge.LimitAge_14_15_CST:
                    SelectedLimitAge = 5;
                    break;
                case LimitAge.LimitAge_15_16_MST:
                    SelectedLimitAge = 6;
                    break;
                case LimitAge.LimitAge_16_17_PST:
                    SelectedLimitAge = 7;
                    break;
                case LimitAge.LimitAge_17_18_YST:
                    SelectedLimitAge = 8;
                    break;
                case LimitAge.LimitAge_18_19_HST:
                    SelectedLimitAge = 9;
                    break;
				case LimitAge.LimitAge_19_20_NST:
                    SelectedLimitAge = 10;
                    break;
				case LimitAge.LimitAge_20_21:
                    SelectedLimitAge = 11;
                    break;
				case LimitAge.LimitAge_21_22:
                    SelectedLimitAge = 12;
                    break;
				case LimitAge.LimitAge_22_23:
                    SelectedLimitAge = 13;
                    break;
				case LimitAge.LimitAge_23_24mid:
                    SelectedLimitAge = 14;
                    break;
				case LimitAge.LimitAge_24_01:
                    SelectedLimitAge = 15;
                    break;
                case LimitAge.LimitAge_01_02:
                    SelectedLimitAge = 16;
                    break;
                default:
                    SelectedLimitAge = 8;
                    break;
            }
        }

        /// <summary>
        /// Records the chosen limit age under EPGLIST_LIMITVIEWING, replacing any earlier entry,
        /// and passes the new AppSettingEPGLimitAge with the modified notice.
        /// </summary>
        private void LimitAgeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // comboBox初始化时不触发消息           
            ASEPGListSettingPanel tmp = _control as ASEPGListSettingPanel;
            if (tmp != null && tmp.IsLoaded == false)
                return;
            AppSettingEPGLimitAge appSettingEPGLimitAge = new AppSettingEPGLimitAge();

            // As with FONTSIZE, the old entry is removed so that Add does not meet a duplicate
            // key.
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.EPGLIST_LIMITVIEWING))
            {

                SheetModifiedValue.Remove(AppSettingCategoryID.EPGLIST_LIMITVIEWING);
            }

            appSettingEPGLimitAge = LimitAgeSelectedItemToEnum(e);
            SheetModifiedValue.Add(AppSettingCategoryID.EPGLIST_LIMITVIEWING, appSettingEPGLimitAge);
            FireValueModified(this, appSettingEPGLimitAge);
        }

        /// <summary>
        /// Matches the first added item's text against _defaultLimitAgeText from index 0 to 16. If
        /// the item is not a ComboBoxItem, or its text matches none of them, LimitAge keeps the
        /// value a new AppSettingEPGLimitAge starts with.
        /// </summary>
        private AppSettingEPGLimitAge LimitAgeSelectedItemToEnum(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBoxItem item = e.AddedItems[0] as System.Windows.Controls.ComboBoxItem;
            AppSettingEPGLimitAge appSettingEPGLimitAge = new AppSettingEPGLimitAge();
            if (item != null)
            {
                if (item.Content.ToString() == _defaultLimitAgeText[0])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_10;
                }
                else if (item.Content.ToString() == _defaultLimitAgeText[1])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_10_11_Mountain;
                }
                else if (item.Content.ToString() == _defaultLimitAgeText[2])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_11_12_Atlantic_CBC;
                }
                else if (item.Content.ToString() == _defaultLimitAgeText[3])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_12_13_Atlantic_SRC;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[4])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_13_14_EST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[5])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_14_15_CST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[6])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_15_16_MST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[7])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_16_17_PST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[8])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_17_18_YST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[9])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_18_19_HST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[10])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_19_20_NST;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[11])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_20_21;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[12])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_21_22;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[13])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_22_23;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[14])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_23_24mid;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[15])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_24_01;

                }
                else if (item.Content.ToString() == _defaultLimitAgeText[16])
                {
                    appSettingEPGLimitAge.LimitAge = LimitAge.LimitAge_01_02;
                }
            }
            return appSettingEPGLimitAge;
        }
        /// <summary>
        /// Holds a combo index only; like SelectedFontSize, it adds nothing to SheetModifiedValue.
        /// </summary>
        public int SelectedLimitAge
        {
            get
            {
                return this._selectedLimitAge;
            }
            set
            {
                this._selectedLimitAge = value;
                OnPropertyChanged("SelectedLimitAge");
            }
        }
        #endregion LimitAge
    }
}
