/*
 * Hosts a modal WPF settings dialog. The constructor creates one sheet object for each type in
 * _allPreparedSheet except AppSettingTalleLixSheet, gives each the shared AppSettingViewModel and
 * this window, and subscribes every sheet to two shared delegates that turn the Apply button on or
 * off. InitializeEvent must run before CreateSettingSheet, because the sheets subscribe to the
 * delegates it creates, and the view model must exist before either. When the window loads, it
 * binds the OK, Apply and Cancel commands, fills the tree with one item per sheet ordered by
 * SheetID, greys out items the connected devices cannot use, and shows the start sheet. The Apply
 * button's enabled state is the window's only record of unsaved changes on the current sheet, and
 * both tree selection changes and closing check it.
 */
namespace Obrinix.Presentation.AppSettingPlugin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Microsoft.Win32;

    using Obrinix.Business;
    using Obrinix.Common;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.ComDef;
    using Obrinix.Presentation.ComDef.Utility;
    using Obrinix.Presentation.SettingMsgBoxDialog;

    /// <summary>
    /// Editor for the AppSetting UI
    /// not thread safety, run in main thread
    /// </summary>
    public partial class AppSettingWnd : Window
    {
        #region Field
        /// <summary>
        /// Log output class
        /// </summary>
        private PresentationLog _log = new PresentationLog(LoggerConfig.SETTING);

        /// <summary>
        /// Stopwatch for Startup.
        /// </summary>
        private Stopwatch _stopwatchStartup = new Stopwatch();

        /// <summary>
        /// Stopwatch for StayPage.
        /// </summary>
        private Stopwatch _stopwatchStayPage = new Stopwatch();

        /// <summary>
        /// Sheet Loaded list
        /// </summary>
        private List<IAppSettingSheet> _sheetList = new List<IAppSettingSheet>();

        /// <summary>
        /// All Current Sheet have prepared.
        /// </summary>
        private Type[] _allPreparedSheet = new Type[]
        {
             typeof(AppSettingGeneralSheet), 
             typeof(AppSettingViewSheet),
             typeof(AppSettingExportSheet),
             typeof(AppSettingRecordSheet),
             typeof(AppSettingEPGListSheet),
             typeof(AppSettingTalleLixSheet),
             typeof(AppSettingNicoNicoPlayerSheet), 
             typeof(AppSettingSearchSheet), 
             typeof(AppSettingMySearchSheet), 
             typeof(AppSettingInterestedRecordSheet), 
             typeof(AppSettingChannelSheet), 
             typeof(AppSettingUpdateSheet),
             typeof(AppSettingVideoSheet),
             typeof(InitializeSettingSheet)
        };
        /// <summary>
        /// the current show setting sheet
        /// </summary>
        private IAppSettingSheet _currentSheet;

        /// <summary>
        /// Sheet type / tree item diconary
        /// </summary>
        private Dictionary<Type, TreeViewItem> _appSheetType_TreeViewItemDict = new Dictionary<Type, TreeViewItem>();

        /// <summary>
        /// defined from external. which will be transfer to the setting sheets
        /// </summary>
        private AppSettingViewModel _appSetViewModel;

        /// <summary>
        /// The event which will sent to all setting sheets
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> _valueModified;

        /// <summary>
        /// The event which will sent to all setting sheets
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> _valueNoModified;

        /// <summary>
        /// The event which will sent to all setting sheets
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<AppSettingValueChanged>> _settingValueChanged;

        /// <summary>
        /// The sheet shown first
        /// </summary>
        private AppSettingID _appSettingStartSheetID;

        /// <summary>
        /// The tab shown first in my search sheet
        /// </summary>
        private AppMySearchStartTabEnum _appMySearchTabEnum;

        /// <summary>
        /// Setting ID to sheet type
        /// </summary>
        private Dictionary<AppSettingID, Type> _appSetID_SheetTypeDic = new Dictionary<AppSettingID, Type>()
        {
            { AppSettingID.APP_SET_GENERAL, typeof(AppSettingGeneralSheet) },
            { AppSettingID.APP_SET_VIEW, typeof(AppSettingViewSheet) },
            { AppSettingID.APP_SET_RECORD, typeof(AppSettingRecordSheet) },
            { AppSettingID.APP_SET_EXPORT, typeof(AppSettingExportSheet) },
            { AppSettingID.APP_SET_MySEARCH, typeof(AppSettingMySearchSheet) },
            { AppSettingID.APP_SET_INTERESTED_TITLE, typeof(AppSettingInterestedRecordSheet) },
            { AppSettingID.APP_SET_PLAYERCHANNEL, typeof(AppSettingChannelSheet) },
            { AppSettingID.APP_SET_VIDEO, typeof(AppSettingVideoSheet)},
            { AppSettingID.APP_SET_INITIALISE, typeof(InitializeSettingSheet) },
            { AppSettingID.APP_SET_EPGLIST, typeof(AppSettingEPGListSheet) },
            { AppSettingID.APP_SET_TALLELIX, typeof(AppSettingTalleLixSheet) },
            { AppSettingID.APP_SET_NICONICO_PLAYER, typeof(AppSettingNicoNicoPlayerSheet) },
            { AppSettingID.APP_SET_UPDATE, typeof(AppSettingUpdateSheet) },
            { AppSettingID.APP_SET_SEARCH, typeof(AppSettingSearchSheet) }
        };

        #endregion

        #region Public Method
        /// <summary>
        /// Public event field raised by the relay built in InitializeEvent, which passes this
        /// window as sender and the view model's event data unchanged; with no subscriber the relay
        /// neither raises nor logs.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<AppSettingValueChanged>> SettingChanged;

        /// <summary>
        /// Initializes a new instance of the AppSettingWnd class.
        /// </summary>
        /// <param name="startSheetID">将要启动的showSheet</param>
        /// <param name="mySearchstartTabID">如果是我的搜索，则继续表示将要启动的Tab</param>
        public AppSettingWnd(AppSettingID startSheetID = AppSettingID.APP_SET_GENERAL, AppMySearchStartTabEnum mySearchstartTabID = AppMySearchStartTabEnum.RSVT_ADDKEYWORD)
        {
            // Startup time runs from construction until the end of AppSettingWnd_Loaded, where it
            // is stopped; its elapsed value is the startup duration passed to telemetry.
            this._stopwatchStartup.Start();

            // Lifecycle handlers are attached before InitializeComponent so they are in place
            // however early the window is loaded or closed.
            this.Loaded += this.AppSettingWnd_Loaded;

            this.Closing += this.AppSettingWnd_Closing;

            this.Closed += this.AppSettingWnd_Closed;

            this.Unloaded += this.AppSettingWnd_Unloaded;

            this._log.Info("* AppSetting * MainWindow * Constructor -> Begin", this);
            this.InitializeComponent();

            // 设置初始显示选项
            this._appSettingStartSheetID = startSheetID;
            // Both start values are only stored here; ShowDefaultSheet reads them during Loaded,
            // after the tree exists.
            this._appMySearchTabEnum = mySearchstartTabID;

            // 屏幕大小变化事件
            SystemEvents.DisplaySettingsChanged += this.SystemEvents_DisplaySettingsChanged;
            
            // Screens whose primary height is 715 device-independent units or less get the compact
            // height: a height of 768 gives 715, while 715 or 600 gives 540.
            // SystemEvents_DisplaySettingsChanged repeats this exact rule when the display
            // changes.
            if (SystemParameters.PrimaryScreenHeight - 715 <= 0.000001d)
            {
                this.Height = 540;
            }
            else
            {
                this.Height = 715;
            }

            // 注册事件信息
            this.InitializeEvent();

            // View Model
            this._appSetViewModel = new AppSettingViewModel(this);

            // prepare all sheets in Tree
            this._appSetViewModel.SettingValueChanged += this._settingValueChanged;
            // Runs after the view model is created because each sheet receives it, and after
            // InitializeEvent because each sheet subscribes to the _valueModified and
            // _valueNoModified delegates made there.
            this.CreateSettingSheet();

            // 触发event
            if (this._appSetViewModel.IsAppSettingFirstSetUp() || this._appSetViewModel.IsAppSettingDBValueChanged())
            {
                // Saving happens during construction, before the window is shown, whenever either
                // view model check returns true; otherwise nothing is written until OK.
                this._appSetViewModel.SaveSetting();
            }

            this._log.Info("* AppSetting * MainWindow * Constructor -> End", this);
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Returns the shared AppSettingLog instance rather than the _log field; in this class only
        /// the SettingChanged relay logs through it.
        /// </summary>
        protected PresentationLog LOG
        {
            get
            {
                return AppSettingLog.GetLogInstance();
            }
        }

        #endregion

        /// <summary>
        /// Telemetry 画面统计
        /// </summary>
        private void TelemetryTrackPageView()
        {
            // The running check makes this report at most once per start of the stay-page
            // stopwatch, even though both Unloaded and Closed call it. For example, a window that
            // took 0.8 s to load and stayed open 30 s reports a startup of 0.8 s and a
            // PageDuration of 30.
            if (this._stopwatchStayPage.IsRunning)
            { 
                this._stopwatchStayPage.Stop();
                this._appSetViewModel.Telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", this._stopwatchStayPage.Elapsed.TotalSeconds);
            }
        }

        /// <summary>
        /// AppSetting Window Unloaded Event
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">event arg</param>
        private void AppSettingWnd_Unloaded(object sender, RoutedEventArgs e)
        {
            // Reports telemetry on unload; the stopped stopwatch turns the later call from Closed
            // into a no-op.
            TelemetryTrackPageView();
        }

        /// <summary>
        /// AppSetting Window Closing Event
        /// If the current sheet has unsaved changes, asks the user whether to close.
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">event arg</param>
        private void AppSettingWnd_Closing(object sender, CancelEventArgs e)
        {
            this._log.Info("* AppSetting * MainWindow * WindowClosing -> Begin", this);
            // whether browse current sheet
            if (this.ApplyButton.IsEnabled == true)
            { 
                // An enabled Apply button means the current sheet has changes that are not saved,
                // so closing needs confirmation. This applies to every path that calls Close,
                // including Cancel and OK.
                SettingMsgBoxResult result = SettingMsgBox.Show(
                    string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_01"), Environment.NewLine), 
                    string.Empty, 
                    SettingMsgBoxBtn.YESNO, 
                    SettingMsgBoxImg.QUESTION, 
                    this);

                // Any answer other than Yes cancels the close, and the window stays open with its
                // changes intact.
                if (result != SettingMsgBoxResult.Yes)
                {
                    e.Cancel = true;
                } 
            }

            this._log.Info("* AppSetting * MainWindow * WindowClosing -> End", this);
        }

        /// <summary>
        /// AppSetting Window Closed Event
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">event arg</param>
        private void AppSettingWnd_Closed(object sender, EventArgs e)
        {
            // Telemetry runs first so the page time is recorded even if unregistering fails.
            this.TelemetryTrackPageView();
            // SystemEvents is static and holds a reference to this window's handler, so it is
            // detached here along with the sheet events.
            this._log.Info("* AppSetting * MainWindow * WindowClosed -> Begin", this);

            // 注销 系统事件
            SystemEvents.DisplaySettingsChanged -= this.SystemEvents_DisplaySettingsChanged;

            // 注销事件
            this.UnRegisterEvent();
            this._log.Info("* AppSetting * MainWindow * WindowClosed -> End", this);
        }

        /// <summary>
        /// AppSetting Window Loaded Event
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">event arg</param>
        private void AppSettingWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // Commands and the tree are built on Loaded, not in the constructor, so the XAML
            // controls and the sheets created in the constructor already exist.
            this._log.Info("* AppSetting * MainWindow * WindowLoaded -> Begin", this);
            // 作为command事件
            this.CreateCommand();

            // Tree里面添加项目
            this.LoadSettingSheet();

            this.OkButton.IsDefault = true;
            // Subscribed only after LoadSettingSheet, so selecting the start item inside
            // ShowDefaultSheet does not run the selection handler or its unsaved-changes prompt.
            this.AppSettingTree.SelectedItemChanged += this.AppSettingTree_SelectedItemChanged;

            // 根据当前Sheet刷新一次OK CANCEL Apply按钮是否可用
            this._valueNoModified(this, null);

            this._log.Info("* AppSetting * MainWindow * WindowLoaded -> End", this);

            // Telemetry 画面统计
            this._stopwatchStartup.Stop();
            // From here the stay-page stopwatch measures how long the user keeps the dialog open,
            // until TelemetryTrackPageView stops it.
            this._stopwatchStayPage.Start();
        }

        /// <summary>
        /// Applies the same height rule as the constructor whenever the display settings change
        /// while the window is open.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "these object will be disposed when application end time")]
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (SystemParameters.PrimaryScreenHeight - 715 <= 0.000001d)
            {
                this.Height = 540;
            }
            else
            {
                this.Height = 715;
            }
        }

        /// <summary>
        /// show appsetting dialog
        /// </summary>
        public void ShowAppSettingDialog()
        {
            // Owner must be set before this call, because its WindowState is read directly. A
            // maximized owner gets manual placement at the centre of the main window's screen;
            // otherwise WPF centres the dialog over the owner.
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                System.Windows.Point point = CalculateScreenCenter();
                this.Top = point.Y;
                this.Left = point.X;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            this._log.Info("* AppSetting * MainWindow * SettingDialog Show -> Begin", this);
            // ShowDialog blocks until the window closes, so the End log line marks when the dialog
            // was dismissed.
            this.ShowDialog();
            this._log.Info("* AppSetting * MainWindow * SettingDialog Show -> End", this);
        }

        /// <summary>
        /// 计算窗口位置
        /// </summary>
        /// <returns>窗口位置信息</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "System.Windows.Application.Current")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "System.Windows.Application.Current.MainWindow")]
        private System.Windows.Point CalculateScreenCenter()
        {
            System.Windows.Point center = new System.Windows.Point();

            // The main window's WPF position and size are truncated to integers so
            // System.Windows.Forms.Screen.GetBounds can pick the screen that contains that
            // rectangle and return its pixel bounds.
            Rectangle win = new Rectangle((int)Application.Current.MainWindow.Left, (int)Application.Current.MainWindow.Top, (int)Application.Current.MainWindow.Width, (int)Application.Current.MainWindow.Height);

            Rectangle proc = System.Windows.Forms.Screen.GetBounds(win);

            // Desktop graphics are created only to read the system DpiX and are disposed at the
            // end of the using block.
            using (var graph = Graphics.FromHwnd(IntPtr.Zero))
            {
                // The screen bounds are divided by the DPI scale (120→1.25, 144→1.5, 192→2) to
                // turn pixels into WPF units of 1/96 inch. At 144 DPI, a 1920×1080 screen becomes
                // 1280×720. Any other DPI leaves the bounds unchanged.
                if (graph.DpiX == 120)
                {
                    proc.Width = (int)(proc.Width / 1.25);
                    proc.Height = (int)(proc.Height / 1.25);
                    proc.X = (int)(proc.X / 1.25);
                    proc.Y = (int)(proc.Y / 1.25);
                }
                else if (graph.DpiX == 144)
                {
                    proc.Width = (int)(proc.Width / 1.5);
                    proc.Height = (int)(proc.Height / 1.5);
                    proc.X = (int)(proc.X / 1.5);
                    proc.Y = (int)(proc.Y / 1.5);
                }
                else if (graph.DpiX == 192)
                {
                    proc.Width = proc.Width / 2;
                    proc.Height = proc.Height / 2;
                    proc.X = proc.X / 2;
                    proc.Y = proc.Y / 2;
                }
            }

            // Centring subtracts half of this window's size from the screen midpoint. With the
            // 1280×720 example and Height 715, Top = 0 + 360 − 357.5 = 2.5.
            center.X = proc.Left + (proc.Width / 2) - (this.Width / 2);
            center.Y = proc.Top + (proc.Height / 2) - (this.Height / 2);

            return center;
        }

        /// <summary>
        /// 初始化事件
        /// </summary>
        private void InitializeEvent()
        {
            this._log.Info("* AppSetting * MainWindow * InitializeEvent -> Begin", this);
            // Relays the view model's SettingValueChanged to outside subscribers of
            // SettingChanged, with this window as sender and the same event args.
            this._settingValueChanged = (s, e) =>
            { 
                if (this.SettingChanged != null)
                {
                    this.SettingChanged(this, e);
                    this.LOG.Info("SettingChanged event sent ~" + e.Data.ToString(), this);
                }
            };

            // 该子Sheet值被修改的情况，置apply可用
            this._valueModified = (s, e) =>
            {
                // Any sheet reporting a change enables Apply. From then on, tree selection changes
                // and closing treat the current sheet as dirty.
                this.ApplyButton.IsEnabled = true;
            };

            // 该子Sheet值没有没有被修改，置ok,cacel可用，apply不可用
            this._valueNoModified = (s, ee) =>
              {
                  // A sheet reporting no change disables Apply. The window also calls this
                  // delegate directly after loading and after each sheet switch to reset the dirty
                  // state.
                  this.ApplyButton.IsEnabled = false;
              };

            this._log.Info("* AppSetting * MainWindow * InitializeEvent -> End", this);
        }

        /// <summary>
        /// 注销事件
        /// </summary>
        private void UnRegisterEvent()
        {
            // Each sheet is detached from both shared delegates and then asked to release its own
            // subscriptions through UnRegisterSheetEvent.
            this._log.Info("* AppSetting * MainWindow * UnRegisterEvent -> Begin", this);
            if (this._sheetList != null)
            {
                foreach (var item in this._sheetList)
                {
                    item.SheetValueModified -= this._valueModified;
                    item.SheetValueNotModified -= this._valueNoModified;
                    item.UnRegisterSheetEvent();
                }
            }

            if (this._settingValueChanged != null)
            {
                this._settingValueChanged -= this._appSetViewModel.SettingValueChanged;
            }

            this._log.Info("* AppSetting * MainWindow * UnRegisterEvent -> End", this);
        }

        /// <summary>
        /// Create and Initialize the Command for Setting Window
        /// </summary>
        private void CreateCommand()
        {
            // Each routed command is paired with its Executed and CanExecute handlers, and the
            // binding is added to the window so the commands route to this class.
            this._log.Info("* AppSetting * MainWindow * CreateCommand -> Begin", this);

            // Cancel
            AS_Cancel_Command = new RoutedCommand();
            AS_Cancel_CmdBinding = new CommandBinding(AS_Cancel_Command, this.AS_Cancel_CmdBinding_Executed, this.AS_Cancel_CmdBinding_CanExecute);

            // OK Click
            AS_OK_Command = new RoutedCommand();
            AS_OK_CmdBinding = new CommandBinding(AS_OK_Command, this.AS_OK_CmdBinding_Executed, this.AS_OK_CmdBinding_CanExecute);

            // Apply
            AS_Apply_Command = new RoutedCommand();
            AS_Apply_CmdBinding = new CommandBinding(AS_Apply_Command, this.AS_Apply_CmdBinding_Executed, this.AS_Apply_CmdBinding_CanExecute);

            // Add command to window CommandBindings
            this.CommandBindings.Add(AS_Cancel_CmdBinding);
            this.CommandBindings.Add(AS_OK_CmdBinding);
            this.CommandBindings.Add(AS_Apply_CmdBinding);

            // Makes this window the binding source for its own public properties, including the
            // three command properties.
            this.DataContext = this;
            this._log.Info("* AppSetting * MainWindow * CreateCommand -> End", this);
        }

        /// <summary>
        /// TreeItem Selected Event
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">event arg</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "these object will be disposed when application end time")]
        private void AppSettingTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // By the time this runs, the tree selection has already moved. The prompt can
            // therefore only save or discard the previous sheet's changes; it cannot keep the user
            // on that sheet.
            this._log.Info("* AppSetting * MainWindow * Setting Tree Selected changed -> Begin", this);

            SettingMsgBoxResult result;
            if (this.ApplyButton.IsEnabled)
            {
                result = SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_02_01"), Environment.NewLine), 
                    string.Empty, 
                    SettingMsgBoxBtn.YESNO, 
                    SettingMsgBoxImg.WARNING, 
                    this);

                // Yes saves the sheet that was showing before the switch. Any other answer reverts
                // it through UndoDefaultValueModified.
                if (result == SettingMsgBoxResult.Yes)
                {
                    if (this._currentSheet != null)
                    {
                        this._currentSheet.Save();
                    }
                }
                else
                {
                    this._currentSheet.UndoDefaultValueModified();
                }
            }

            TreeViewItem item = this.AppSettingTree.SelectedItem as TreeViewItem;
            if (item != null)
            {
                // Tag holds the sheet instance stored by LoadSettingSheet, so the selected item
                // maps straight to its sheet.
                this.SheetChanged(item.Tag as IAppSettingSheet);
            }

            // The newly shown sheet starts unmodified, so Apply is disabled whatever the prompt's
            // outcome.
            this._valueNoModified(this, null);
            this._log.Info("* AppSetting * MainWindow * Setting Tree Selected changed -> End", this);
        }

        /// <summary>
        /// Show SheetSub
        /// </summary>
        /// <param name="sheet">选择变化的项目sheet</param>
        private void SheetChanged(IAppSettingSheet sheet)
        {
            string logInfo = "* AppSetting * MainWindow *" + sheet.SheetName.ToString() + "Added Into UserControl Sheet.";
            this._log.Info(logInfo, this);

            // Only one sheet control is hosted at a time; the old one is removed before the new
            // one is added and recorded as current.
            this.UserControlSheet.Children.Clear();
            this.UserControlSheet.Children.Add(sheet.Control);
            this._currentSheet = sheet;

            // 解决用户手册不能关闭设置界面
            if ((sheet.SheetID == (int)AppSettingID.APP_SET_EXPORT) || (sheet.SheetID == (int)AppSettingID.APP_SET_INITIALISE))
            {
                // IsDefault makes Enter activate OK. It is turned off on the export and initialise
                // sheets so that pressing Enter there does not run OK, save and close the dialog.
                this.OkButton.IsDefault = false;
            }
            else
            {
                this.OkButton.IsDefault = true;
            }
        }

        /// <summary>
        /// Create setting sheets
        /// </summary>
        private void CreateSettingSheet()
        {
            this._log.Info("* AppSetting * MainWindow * CreateSettingSheet -> Begin", this);
            // 创建所有设置对象
            Assembly asm = Assembly.GetExecutingAssembly();

            // Sheets are created in _allPreparedSheet order. AppSettingTalleLixSheet is always
            // skipped, so it never gets an instance or a tree item.
            foreach (Type sheetType in this._allPreparedSheet)
            {
                if (sheetType == typeof(AppSettingTalleLixSheet))
                {
                    continue;
                }

                // Reflection looks the type up by full name in the executing assembly and uses its
                // parameterless constructor. A result that is not an IAppSettingSheet becomes null
                // and is skipped.
                IAppSettingSheet sheet = asm.CreateInstance(sheetType.FullName) as IAppSettingSheet;

                if (sheet != null)
                {
                    // 传递ViewModel
                    sheet.ViewMode = this._appSetViewModel;
                    // OwnerWnd is later used as the owner of the my-search message box, so every
                    // sheet created here owns its dialogs through this window.
                    sheet.OwnerWnd = this;

                    // 添加事件, 该子Sheet值被修改的情况，置apply可用,‘保存’
                    sheet.SheetValueModified += this._valueModified;

                    // 该子Sheet值没有没有被修改，置ok,cacel可用，apply不可用
                    sheet.SheetValueNotModified += this._valueNoModified;

                    // The list order is provisional; GetSettingOrderList re-sorts it by SheetID
                    // before the tree is built.
                    this._sheetList.Add(sheet);
                }
            }

            this._log.Info("* AppSetting * MainWindow * CreateSettingSheet -> End", this);
        }

        /// <summary>
        /// Show First Sheet
        /// </summary>
        private void ShowDefaultSheet()
        {
            this._log.Info("* AppSetting * MainWindow * ShowDefault Sheet -> Begin", this);
            // 根据ID查询对应的sheettype
            KeyValuePair<AppSettingID, Type> startSheetType = this._appSetID_SheetTypeDic.FindMatched(t => t.Key == this._appSettingStartSheetID);
            if (startSheetType.Value != null)
            { 
                // 查对应的sheet type和tree item  
                KeyValuePair<Type, TreeViewItem> startSheetItem = this._appSheetType_TreeViewItemDict.FindMatched(t => t.Key == startSheetType.Value);
                if (startSheetItem.Value != null)
                { 
                    TreeViewItem item = startSheetItem.Value;

                    // 默认加载设置项
                    if (item != null)
                    {
                        // Selecting here does not reach AppSettingTree_SelectedItemChanged,
                        // because that handler is attached later, so ShowItem below shows the
                        // sheet directly.
                        item.IsSelected = true;

                        // Items added during this Loaded pass are usually not loaded yet, so focus
                        // is deferred to the item's own Loaded event. The my-search start tab is
                        // passed on only in this branch.
                        if (!item.IsLoaded)
                        {
                            item.Loaded += this.focusitem_Loaded;

                            // 选中我的搜索中的Tab
                            if (item.Tag.GetType().Equals(typeof(AppSettingMySearchSheet)))
                            {
                                AppSettingMySearchSheet mySearchSheet = item.Tag as AppSettingMySearchSheet;
                                if (mySearchSheet != null)
                                {
                                    mySearchSheet.MySearchStartTabIndex = this._appMySearchTabEnum;
                                }
                            }
                        }
                        // Unlike SheetChanged, ShowItem leaves OkButton.IsDefault alone, and
                        // AppSettingWnd_Loaded sets it to true afterwards whatever the start sheet
                        // is.
                        this.ShowItem(item.Tag as IAppSettingSheet);
                    }

                    this._log.Info("* AppSetting * MainWindow * ShowDefault Sheet -> End", this);
                }
            }
        }

        /// <summary>
        /// private method ShowSheet when the sheet is selected
        /// </summary>
        /// <param name="sheet">will be shown sheet</param>
        private void ShowItem(IAppSettingSheet sheet)
        {
            // Same hosting steps as SheetChanged, without the log line or the IsDefault
            // adjustment.
            this.UserControlSheet.Children.Clear();
            this.UserControlSheet.Children.Add(sheet.Control);
            this._currentSheet = sheet;
        }

        /// <summary>
        /// Focus Item Loaded
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">event argument</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "these object will be disposed when application end time")]
        private void focusitem_Loaded(object sender, RoutedEventArgs e)
        {
            this._log.Info("* AppSetting * MainWindow * focusitem_Loaded -> Begin", this);

            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                // Moves keyboard focus to the start item once it has loaded. The item is already
                // selected, so this does not change the shown sheet.
                item.Focus();
            }

            this._log.Info("* AppSetting * MainWindow * focusitem_Loaded -> End", this);
        }

        /// <summary>
        /// 通过设置Sheet的ID排序
        /// </summary>
        private void GetSettingOrderList()
        {
            this._log.Info("* AppSetting * MainWindow * Sort Setting Sheet -> Begin", this);

            if (this._sheetList != null)
            {
                // Sorting by ascending SheetID sets the tree order. List.Sort is unstable, so
                // sheets with equal IDs may appear in either order.
                this._sheetList.Sort((s1, s2) =>
                {
                    return s1.SheetID.CompareTo(s2.SheetID);
                });
            }

            this._log.Info("* AppSetting * MainWindow * Sort Setting Sheet -> End", this);
        }

        /// <summary>
        /// 根据Sheet顺序，加载Tree节点
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "these object will be disposed when application end time")]
        private void LoadSettingSheet()
        {
            this._log.Info("* AppSetting * MainWindow * Load Setting Sheet -> Begin", this);
            if (this._sheetList != null)
            {
                // Device capabilities decide which tree items are disabled: scheduled recording
                // comes from the device collection, and the page flags from IsEnabledGlobalFunc.
                IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                // guest模式时，录画预约服务不支持。
                DeviceService recordGuestService = deviceManager.AllDeviceCollection.FindMatched((DeviceService d) => { return d.Properties.IsScheduleSupport; });

                // Recording counts as supported when at least one device reports
                // IsScheduleSupport; no matching device gives null and disables the record sheet.
                bool isAutoRecordSupported = !(recordGuestService == null);
                IsEnabledGlobalFunc settingsPages = deviceManager.IsEnabledGlobalFunc;

                this.GetSettingOrderList();

                foreach (IAppSettingSheet sheet in this._sheetList)
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Tag = sheet;
                    item.Header = sheet.SheetName;

                    // 优化touch操作
                    item.PreviewTouchDown += this.AppSettingTreeItem_PreviewTouchDown;

                    item.PreviewMouseLeftButtonDown += this.AppSettingTreeItem_PreviewMouseLeftButtonDown;

                    this.AppSettingTree.Items.Add(item);
                    Type t = sheet.GetType();
                    // Dictionary.Add would throw on a repeated type; each type in
                    // _allPreparedSheet appears once and is created at most once, so the keys stay
                    // unique.
                    this._appSheetType_TreeViewItemDict.Add(t, item);

                    bool isDisabled = false;
                    // Each sheet is disabled when its device flag is off. For example, with guide
                    // false and tv true, search and EPG list are disabled while player channel and
                    // NicoNico player stay enabled. Player channel needs guide or tv, while
                    // interested-title and my search both follow home.
                    switch ((AppSettingID)sheet.SheetID)
                    {
                        case AppSettingID.APP_SET_RECORD: // guest模式时，录画预约服务不支持。
                            if (!isAutoRecordSupported)
                            {
                                isDisabled = true;
                            }

                            break;
                        case AppSettingID.APP_SET_PLAYERCHANNEL: // guest模式时，guide5/tv/rec3不支持。
                            if (!(settingsPages.guide || settingsPages.tv))
                            {
                                isDisabled = true;
                            }

                            break;
                        case AppSettingID.APP_SET_SEARCH: // guest模式时，僅guide5 
                            if (!settingsPages.guide)
                            {
                                isDisabled = true;
                            }

                            break;
                        case AppSettingID.APP_SET_INTERESTED_TITLE: // guest模式时，恢复isEnabledPage.home来控制。
                        case AppSettingID.APP_SET_MySEARCH:         // guest模式时，因与关注节目功能相仿，故恢复isEnabledPage.home来控制。
                            if (!settingsPages.home)
                            {
                                isDisabled = true;
                            }

                            break;
                        case AppSettingID.APP_SET_EPGLIST: // guest模式时，因EPG一览功能不支持
                            if (!settingsPages.guide)
                            {
                                isDisabled = true;
                            }

                            break;
                        case AppSettingID.APP_SET_TALLELIX: //  guset由本体检出确认是否启用TalleLix的Sheet
                            if (!settingsPages.existsSTB)
                            {
                                isDisabled = true;
                            }

                            break;
                        case AppSettingID.APP_SET_NICONICO_PLAYER: // guest模式时，播放廻由."tv"页面控制。
                            if (!settingsPages.tv)
                            {
                                isDisabled = true;
                            }

                            break;
                        default:
                            break;
                    }

                    // A disabled item is greyed and cannot be selected, but its sheet still exists
                    // and stays subscribed to the shared delegates.
                    if (isDisabled)
                    {
                        item.IsEnabled = false;
                        item.Foreground = System.Windows.Media.Brushes.Gray;
                    }
                }

                // show the default sheet
                this.ShowDefaultSheet();
            }
            this._log.Info("* AppSetting * MainWindow * Load Setting Sheet -> End", this);
        }

        /// <summary>
        /// Handle touch event before sending to children setting items.
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">信息参数</param>
        private void AppSettingTreeItem_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // The warning shows only when all four checks hold: the current sheet is my search by
            // both ID and concrete type, Apply is enabled, and it has zero items. Handled stays
            // false, so the touch still goes through and the selection can change afterwards.
            if (this._currentSheet.SheetID.Equals((int)AppSettingID.APP_SET_MySEARCH)
                && this.ApplyButton.IsEnabled 
                && typeof(AppSettingMySearchSheet).Equals(this._currentSheet.GetType()) 
                && this._currentSheet.JudgeWhetherItemCountZero())
            {
                this.MySearchSheetItemCountZeroMessageErrorBox();
                e.Handled = false;
            }
        }

        /// <summary>
        /// Mouse counterpart of the touch handler with the identical four-part check. Here too the
        /// click is not consumed, so the selection change and its prompt still follow.
        /// </summary>
        private void AppSettingTreeItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._currentSheet.SheetID.Equals((int)AppSettingID.APP_SET_MySEARCH)
                && this.ApplyButton.IsEnabled
                && typeof(AppSettingMySearchSheet).Equals(this._currentSheet.GetType())
                && this._currentSheet.JudgeWhetherItemCountZero())
            {
                this.MySearchSheetItemCountZeroMessageErrorBox();
                e.Handled = false;
            }
        }

        /// <summary>
        /// Enables the class to accept custom feedback information.
        /// </summary>
        /// <param name="e">event array</param>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // The base feedback handling runs only while AppSettingMgr's IsPlayFlickControl is
            // true; otherwise this class handler does nothing for the event.
            if (AppSettingMgr.GetInstance().IsPlayFlickControl)
            {
                base.OnGiveFeedback(e);
            }
        }

        /// <summary>
        /// Provides the UIElement with a way of completing or overriding the statistical cumulative transform behavior that is caused by a manipulation.
        /// </summary>
        /// <param name="e">event array</param>
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Same gating as OnGiveFeedback: base boundary-feedback handling runs only while
            // IsPlayFlickControl is true.
            if (AppSettingMgr.GetInstance().IsPlayFlickControl)
            {
                base.OnManipulationBoundaryFeedback(e);
            }
        }

        /// <summary>
        /// Calls the OnPreviewGiveFeedback method and raises the PreviewGiveFeedback event.
        /// </summary>
        /// <param name="e">event array</param>
        protected override void OnPreviewGiveFeedback(GiveFeedbackEventArgs e)
        {
            // Same gating for the preview feedback event.
            if (AppSettingMgr.GetInstance().IsPlayFlickControl)
            {
                base.OnPreviewGiveFeedback(e);
            }
        }

        /// <summary>
        /// Gets or sets the cancel command
        /// </summary>
        public RoutedCommand AS_Cancel_Command { get; set; }

        /// <summary>
        /// Gets the cancel command binding
        /// </summary>
        public CommandBinding AS_Cancel_CmdBinding { get; private set; }

        /// <summary>
        /// Executed event of AS_Cancel Command 
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">Argument</param>
        private void AS_Cancel_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this._log.Info("* AppSetting * MainWindow * Cancel Button Clicked", this);
              
            // Close raises Closing, so cancelling with unsaved changes still asks the user to
            // confirm.
            this.Close();
        }
        
        /// <summary>
        /// CanExecute event of AS_Cancel Command 
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">Argument</param>
        private void AS_Cancel_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always executable; the Apply button's enabled state is managed directly by the sheet
            // delegates instead.
            e.CanExecute = true;
        }

        /// <summary>
        /// Gets or sets the apply command
        /// </summary>
        public RoutedCommand AS_Apply_Command { get; set; }

        /// <summary>
        /// Gets the apply command binding
        /// </summary>
        public CommandBinding AS_Apply_CmdBinding { get; private set; }

        /// <summary>
        /// Executed event of AS_Apply Command 
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">Argument</param>
        private void AS_Apply_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this._log.Info("* AppSetting * MainWindow * Apply Button Clicked", this);
            if (this._currentSheet != null)
            {
                // Saves only the current sheet and leaves the window open. The view-model-wide
                // SaveSetting runs only from OK or construction.
                this._currentSheet.Save();
            }

            // After saving, the zero-item message is shown when the current sheet reports zero
            // items. Unlike OK, this path does not check the sheet type.
            if (this._currentSheet.JudgeWhetherItemCountZero())
            {
                this.MySearchSheetItemCountZeroMessageErrorBox();
            }
        }
        
        /// <summary>
        /// CanExecute event of AS_Apply Command 
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">Argument</param>
        private void AS_Apply_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Gets or sets the OK command
        /// </summary>
        public RoutedCommand AS_OK_Command { get; set; }

        /// <summary>
        /// Gets the OK command binding
        /// </summary>
        public CommandBinding AS_OK_CmdBinding { get; private set; }

        /// <summary>
        /// Executed event of AS_OK Command 
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">Argument</param>
        private void AS_OK_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this._log.Info("* AppSetting * MainWindow * OK Button Clicked", this);
            if (this._currentSheet != null)
            {
                // The current sheet is saved before the checks below. A check that returns early
                // leaves that sheet saved but skips the view model save and the close.
                this._currentSheet.Save();
            }

            // A my-search sheet with zero registered items shows the message and keeps the dialog
            // open.
            if (typeof(AppSettingMySearchSheet).Equals(this._currentSheet.GetType()) && this._currentSheet.JudgeWhetherItemCountZero())
            {
                this.MySearchSheetItemCountZeroMessageErrorBox();
                return;
            }

            // A video sheet that still holds modified values after Save keeps the dialog open
            // without a message.
            if (typeof(AppSettingVideoSheet).Equals(this._currentSheet.GetType()) && (this._currentSheet as AppSettingVideoSheet).SheetModifiedValue.Count > 0)
            {
                return;
            }

            // Persists the whole view model and then closes; Closing still prompts if Apply
            // remains enabled.
            this._appSetViewModel.SaveSetting();
            this.Close();
        }
        
        /// <summary>
        /// CanExecute event of AS_OK Command 
        /// </summary>
        /// <param name="sender">send object</param>
        /// <param name="e">Argument</param>
        private void AS_OK_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Exit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Goes through the same Close path, so the Closing prompt applies here too.
            this.Close();
        }

        /// <summary>
        /// showing the message that the taget items of my search which is registered is zero
        /// </summary>
        private void MySearchSheetItemCountZeroMessageErrorBox()
        {
            // Informational OK-only box, owned by the current sheet's OwnerWnd, which
            // CreateSettingSheet set to this window for every sheet it created.
            SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_01_18_03"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.INFO, this._currentSheet.OwnerWnd);
        }
    }
}
