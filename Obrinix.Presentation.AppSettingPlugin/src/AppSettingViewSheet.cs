/*
 * Backs one page of a settings dialog that covers video quality, the DXVA flag, jimaku and
 * subtitle language, audio format, forward and rewind times, replay value, live buffer size and an
 * OSD notice flag. Reading Control builds the ISAppViewSettingPanel once, wires its routed
 * commands and UIChanged event to this sheet, loads current values from ViewMode through
 * PrepareData, and then makes the sheet the panel's DataContext. A user change replaces the entry
 * for its AppSettingCategoryID in the SheetModifiedValue dictionary and calls FireValueModified.
 * Save passes that dictionary to ViewMode.ApplySettings and empties it. The default command
 * refills it with preset values, and UndoDefaultValueModified empties it and reloads stored
 * values.
 */
namespace Obrinix.Presentation.AppSettingPlugin {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Obrinix.Common;
    using Obrinix.Common.Utility;
	using Obrinix.Presentation.UISharedControl;
    using Microsoft.Win32;
    using Obrinix.Presentation.SettingMsgBoxDialog;
    using Obrinix.Presentation.ComDef;

    public class AppSettingViewSheet : AppSettingSheetBase {
        /// <summary>
        /// Created lazily by the Control getter. PrepareData, the default command and
        /// UndoDefaultValueModified reach the panel only through this field.
        /// </summary>
        private UserControl _control;
        /// <summary>
        /// Slider position for view quality: 0 is low, 1 is middle and 2 is high, as mapped by
        /// sliderValueToViewQualityValue.
        /// </summary>
        private int _sliderValue;
        private bool _appViewDXVASet;
        private int _appViewQuality;
        /// <summary>
        /// The three jimaku flags form one group. After PrepareLanguageData exactly one of them is
        /// true, unless ViewMode returned a value outside the three listed cases.
        /// </summary>
        private bool _jimaku_FirstLanguage;
        private bool _jimaku_SecondLanguage;
        private bool _jimaku_NoLanguage;
        /// <summary>
        /// Subtitle flags, with the same one-true-per-group rule as the jimaku flags.
        /// </summary>
        private bool _sl_FirstLanguage;
        private bool _sl_SecondLanguage;
        private bool _sl_NoLanguage;
        /// <summary>
        /// Combo positions, not seconds. GetForwardTimeByIndex and GetRewindTimeByIndex turn
        /// positions into seconds when a change is recorded.
        /// </summary>
        private int _forwardIndex;
        private int _rewindIndex;
        /// <summary>
        /// Backing field for AudioInstrunction. The getter overwrites it on every read.
        /// </summary>
        private string _audioInstrunction;
        private bool _audioAACSet;
        private bool _audioPCMSet;
        /// <summary>
        /// Maps a replay selector position to its multiplier. It is filled once by the constructor
        /// and searched both by key and by value.
        /// </summary>
        private Dictionary<int, double> _replayDictionary = new Dictionary<int, double>();

        //[DPT-918]No.4-(4)
        public override int SheetID {
            get { return (int)AppSettingID.AppSet_AudioVisUal; }
        }

        public override string SheetName {
            // The name is looked up in the resource dictionary on every read, so it follows
            // whatever text that key holds at the time.
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_02").ToString(); }
        }

        /// <summary>
        /// Adds 34 entries with keys 0 to 33. Values step by 0.1 from 0.1 to 0.9 and then from 1.1
        /// to 3.5, and 1.0 has no entry, so key 8 maps to 0.9 and key 9 maps to 1.1. Calling this
        /// twice would throw, because Dictionary.Add rejects a key that is already present.
        /// </summary>
        private void InitReplayDictionary() {
            _replayDictionary.Add(0, 0.1);
            _replayDictionary.Add(1, 0.2);
            _replayDictionary.Add(2, 0.3);
            _replayDictionary.Add(3, 0.4);
            _replayDictionary.Add(4, 0.5);
            _replayDictionary.Add(5, 0.6);
            _replayDictionary.Add(6, 0.7);
            _replayDictionary.Add(7, 0.8);
            _replayDictionary.Add(8, 0.9);
            _replayDictionary.Add(9, 1.1);
            _replayDictionary.Add(10, 1.2);
            _replayDictionary.Add(11, 1.3);
            _replayDictionary.Add(12, 1.4);
            _replayDictionary.Add(13, 1.5);
            _replayDictionary.Add(14, 1.6);
            _replayDictionary.Add(15, 1.7);
            _replayDictionary.Add(16, 1.8);
            _replayDictionary.Add(17, 1.9);
            _replayDictionary.Add(18, 2.0);
            _replayDictionary.Add(19, 2.1);
            _replayDictionary.Add(20, 2.2);
            _replayDictionary.Add(21, 2.3);
            _replayDictionary.Add(22, 2.4);
            _replayDictionary.Add(23, 2.5);
            _replayDictionary.Add(24, 2.6);
            _replayDictionary.Add(25, 2.7);
            _replayDictionary.Add(26, 2.8);
            _replayDictionary.Add(27, 2.9);
            _replayDictionary.Add(28, 3.0);
            _replayDictionary.Add(29, 3.1);
            _replayDictionary.Add(30, 3.2);
            _replayDictionary.Add(31, 3.3);
            _replayDictionary.Add(32, 3.4);
            _replayDictionary.Add(33, 3.5);
        }

        /// <summary>
        /// Fills the replay map first, because PrepareRePlayValue and AS_ViewSheetValueChanged both
        /// search it. The change dictionary is created only when the base class has not supplied
        /// one, so an existing instance is kept.
        /// </summary>
        public AppSettingViewSheet() {
            InitReplayDictionary();
            if (SheetModifiedValue == null) {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }
        #region view Quality

        /// <summary>
        /// Bound to the quality slider. The setter only raises PropertyChanged. It records no
        /// pending change and does not refresh the description strings; viewQualityChanged and
        /// getViewQualityString do that work.
        /// </summary>
        public int SliderValue {
            get {
                return this._sliderValue;
            }
            set {
                this._sliderValue = value;
                OnPropertyChanged("SliderValue");
            }
        }
        private string _appViewQualityLevel = string.Empty;

        /// <summary>
        /// Title text for the current quality level, filled by getViewQualityString from a resource
        /// key chosen by SliderValue.
        /// </summary>
        public string AppViewQualityLevel {
            get {
                return this._appViewQualityLevel;
            }
            set {
                this._appViewQualityLevel = value;
                OnPropertyChanged("AppViewQualityLevel");
            }
        }
        private string _appViewQualityStr1 = string.Empty;

        /// <summary>
        /// Paired with AppViewQualityStr2. It holds the D_SET_APP_02_05 text repeated once for each
        /// line of the matching Str2 text, joined by newlines.
        /// </summary>
        public string AppViewQualityStr1 {
            get {
                return this._appViewQualityStr1;
            }
            set {
                this._appViewQualityStr1 = value;
                OnPropertyChanged("AppViewQualityStr1");
            }
        }
        private string _appViewQualityStr2 = string.Empty;

        public string AppViewQualityStr2 {
            get {
                return this._appViewQualityStr2;
            }
            set {
                this._appViewQualityStr2 = value;
                OnPropertyChanged("AppViewQualityStr2");
            }
        }


        /// <summary>
        /// Picks the title and both description texts from SliderValue. 0 uses D_SET_APP_02_03 with
        /// the low strings, 1 uses D_SET_APP_02_02 with the middle strings, and 2 uses
        /// D_SET_APP_02_04 with the high strings. Any other value matches no case and leaves all
        /// three properties as they were. Each property is first set to empty and then to its text,
        /// so each raises PropertyChanged twice.
        /// </summary>
        private void getViewQualityString() {
            switch (SliderValue) {
                case 0:
                    {
                        AppViewQualityLevel = string.Empty;
                        AppViewQualityLevel = GetString.GetResourceFromResourceDictionary("D_SET_APP_02_03").ToString();
                        AppViewQualityStr1 = string.Empty;
                        AppViewQualityStr1 = _qulityLowStr1;
                        AppViewQualityStr2 = string.Empty;
                        AppViewQualityStr2 = _qulityLowStr2;
                        break;
                    }
        
                case 1: 
                    {
                        AppViewQualityLevel = string.Empty;
                        AppViewQualityLevel = GetString.GetResourceFromResourceDictionary("D_SET_APP_02_02").ToString();
                        AppViewQualityStr1 = string.Empty;
                        AppViewQualityStr1 = _qulityMiddleStr1;
                        AppViewQualityStr2 = string.Empty;
                        AppViewQualityStr2 = _qulityMiddleStr2;
                        break;
                    }
                case 2: 
                    {
                        AppViewQualityLevel = string.Empty;
                        AppViewQualityLevel = GetString.GetResourceFromResourceDictionary("D_SET_APP_02_04").ToString();
                        AppViewQualityStr1 = string.Empty;
                        AppViewQualityStr1 = _qulityHeightStr1;
                        AppViewQualityStr2 = string.Empty;
                        AppViewQualityStr2 = _qulityHeightStr2;
                        break;
                    }
            
                default:
                    break;
            }
        }

        /// <summary>
        /// Records the slider's current level as the pending AppViewQuality value, boxed as the
        /// Int32 of the enum. The level comes from SliderValue, not from the event data, so the
        /// bound slider must already hold the new position when this runs. For example, slider 1
        /// gives Middle. Remove followed by Add keeps a single entry for the key.
        /// </summary>
        private void viewQualityChanged() {
            getViewQualityString();
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.AppViewQuality, (Int32)sliderValueToViewQualityValue(SliderValue));
            if (valuechange.Key == AppSettingCategoryID.AppViewQuality) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppViewQuality)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.AppViewQuality);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.AppViewQuality, valuechange.Value);
            }
        }




        #endregion


        /// <summary>
        /// Builds the panel on first read and returns the same instance on every later read.
        /// </summary>
        public override UserControl Control {
            get {
                if (null == _control) {
                    LOG.Info("AppSetting View Sheet Control Creat :", this);
                    #region UserControlCreation

                    ISAppViewSettingPanel control = new ISAppViewSettingPanel();
                    // Each routed command gets a binding that pairs it with an Executed and a
                    // CanExecute handler on this sheet. Every CanExecute handler in this class
                    // sets CanExecute to true, so this sheet never disables a command.
                    this.AS_AppDXVA_Check_Command = new RoutedCommand();
                    this.AS_AppDXVA_Check_CmdBinding = new CommandBinding(this.AS_AppDXVA_Check_Command, this.AS_AppDXVA_CmdBinding_Executed, this.AS_AppDXVA_CmdBinding_CanExecute);

                    this.AS_Default_Command = new RoutedCommand();
                    this.AS_Default_CmdBinding = new CommandBinding(this.AS_Default_Command, this.AS_Default_CmdBinding_Executed, this.AS_Default_CmdBinding_CanExecute);


                    // [IP-701]
                    // 字幕言語
                    this.AS_JimakuFirstLang_Radio_Command = new RoutedCommand();
                    this.AS_JimakuFirstLang_Radio_CmdBinding = new CommandBinding(this.AS_JimakuFirstLang_Radio_Command, this.AS_JimakuFirstLang_Radio_CmdBinding_Executed, this.AS_JimakuFirstLang_Radio_CmdBinding_CanExecute);

                    this.AS_JimakuSecondLang_Radio_Command = new RoutedCommand();
                    this.AS_JimakuSecondLang_Radio_CmdBinding = new CommandBinding(this.AS_JimakuSecondLang_Radio_Command, this.AS_JimakuSecondLang_Radio_CmdBinding_Executed, this.AS_JimakuSecondLang_Radio_CmdBinding_CanExecute);

                    this.AS_JimakuNoneLang_Radio_Command = new RoutedCommand();
                    this.AS_JimakuNoneLang_Radio_CmdBinding = new CommandBinding(this.AS_JimakuNoneLang_Radio_Command, this.AS_JimakuNoneLang_Radio_CmdBinding_Executed, this.AS_JimakuNoneLang_Radio_CmdBinding_CanExecute);

                    this.AS_FirstLang_Radio_Command = new RoutedCommand();
                    this.AS_FirstLang_Radio_CmdBinding = new CommandBinding(this.AS_FirstLang_Radio_Command, this.AS_FirstLang_Radio_CmdBinding_Executed, this.AS_FirstLang_Radio_CmdBinding_CanExecute);

                    this.AS_SecondLang_Radio_Command = new RoutedCommand();
                    this.AS_SecondLang_Radio_CmdBinding = new CommandBinding(this.AS_SecondLang_Radio_Command, this.AS_SecondLang_Radio_CmdBinding_Executed, this.AS_SecondLang_Radio_CmdBinding_CanExecute);

                    this.AS_NoneLang_Radio_Command = new RoutedCommand();
                    this.AS_NoneLang_Radio_CmdBinding = new CommandBinding(this.AS_NoneLang_Radio_Command, this.AS_NoneLang_Radio_CmdBinding_Executed, this.AS_NoneLang_Radio_CmdBinding_CanExecute);

                    // 音声フォーマット
                    this.AS_AudioAAC_Radio_Command = new RoutedCommand();
                    this.AS_AudioAAC_Radio_CmdBinding = new CommandBinding(this.AS_AudioAAC_Radio_Command, this.AS_AudioAAC_Radio_CmdBinding_Executed, this.AS_AudioAAC_Radio_CmdBinding_CanExecute);

                    this.AS_AudioPCM_Radio_Command = new RoutedCommand();
                    this.AS_AudioPCM_Radio_CmdBinding = new CommandBinding(this.AS_AudioPCM_Radio_Command, this.AS_AudioPCM_Radio_CmdBinding_Executed, this.AS_AudioPCM_Radio_CmdBinding_CanExecute);

                    this.AS_TVView_OSDMessage_Check_Command = new RoutedCommand();
                    this.AS_TVView_OSDMessage_Check_CmdBinding = new CommandBinding(this.AS_TVView_OSDMessage_Check_Command,this.AS_TVView_OSDMessage_CmdBinding_Executed, this.AS_TVView_OSDMessage_CmdBinding_CanExecute);

                    // Adding the bindings to the panel's CommandBindings lets commands raised
                    // inside the panel reach the handlers of this sheet.
                    control.CommandBindings.Add(this.AS_Default_CmdBinding);
                    control.CommandBindings.Add(this.AS_AppDXVA_Check_CmdBinding);

                    control.CommandBindings.Add(this.AS_JimakuFirstLang_Radio_CmdBinding);
                    control.CommandBindings.Add(this.AS_JimakuSecondLang_Radio_CmdBinding);
                    control.CommandBindings.Add(this.AS_JimakuNoneLang_Radio_CmdBinding);

                    control.CommandBindings.Add(this.AS_FirstLang_Radio_CmdBinding);
                    control.CommandBindings.Add(this.AS_SecondLang_Radio_CmdBinding);
                    control.CommandBindings.Add(this.AS_NoneLang_Radio_CmdBinding);

                    control.CommandBindings.Add(this.AS_AudioAAC_Radio_CmdBinding);
                    control.CommandBindings.Add(this.AS_AudioPCM_Radio_CmdBinding);
                    control.CommandBindings.Add(this.AS_TVView_OSDMessage_Check_CmdBinding);
                    
                    // Changes to buffer size, forward and rewind time, replay value and quality
                    // are handled through this event in AS_ViewSheetValueChanged rather than
                    // through commands.
                    control.UIChanged += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, Object>>>(AS_ViewSheetValueChanged);
                    // _control must be assigned before PrepareData, which casts this field and
                    // does nothing while it is null.
                    _control = control;
                    PrepareData();
                    // DataContext is set only after the values are loaded, so the bindings first
                    // read prepared values. This matters for the language flags, whose setters
                    // raise no change notification.
                    control.DataContext = this;
                    #endregion

                }
                return _control;
            }
        }


        /// <summary>
        /// Turns one UIChanged notification into a pending setting. The event carries a category
        /// and a raw UI value, and most categories are converted before being stored. Forward and
        /// rewind positions become seconds, the replay position becomes a multiplier, the buffer
        /// size is stored as given, and quality is re-read from SliderValue. A category not listed
        /// here stores nothing, but FireValueModified still runs for it.
        /// </summary>
        private void AS_ViewSheetValueChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, Object>> e) {

            #region Function Log
            // The log helper is disposed in the finally block, so it is closed even if a
            // conversion throws. Result is reported only on the normal path.
            MethodInOut macro = new MethodInOut("[223391][AppSettingViewSheet] AS_ViewSheetValueChanged({0})", e.Data.Key);
            #endregion

            try {

                KeyValuePair<AppSettingCategoryID, object> valuechange = e.Data;

                //[223969]
                if (valuechange.Key == AppSettingCategoryID.AppLiveBufferSize) {
                    if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppLiveBufferSize)) {
                        this.SheetModifiedValue.Remove(AppSettingCategoryID.AppLiveBufferSize);
                    }
                    this.SheetModifiedValue.Add(AppSettingCategoryID.AppLiveBufferSize, valuechange.Value);
                }

                if (valuechange.Key == AppSettingCategoryID.AppForwardTime) {
                    if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppForwardTime)) {
                        this.SheetModifiedValue.Remove(AppSettingCategoryID.AppForwardTime);
                    }
                    // The cast unboxes the event value, so the value must be a boxed int or an
                    // InvalidCastException is thrown. For example, position 2 stores 60 seconds,
                    // and a position outside 0 to 3 stores 0.
                    this.SheetModifiedValue.Add(AppSettingCategoryID.AppForwardTime, GetForwardTimeByIndex((int)valuechange.Value));
                }

                if (valuechange.Key == AppSettingCategoryID.AppRewindTime) {
                    if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppRewindTime)) {
                        this.SheetModifiedValue.Remove(AppSettingCategoryID.AppRewindTime);
                    }
                    // For example, position 1 stores 10 seconds, and a position outside 0 to 2
                    // stores 0.
                    this.SheetModifiedValue.Add(AppSettingCategoryID.AppRewindTime, GetRewindTimeByIndex((int)valuechange.Value));
                }
                if (valuechange.Key.Equals(AppSettingCategoryID.AppRePlayValue)) {
                    if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppRePlayValue)) {
                        this.SheetModifiedValue.Remove(AppSettingCategoryID.AppRePlayValue);
                    }
                    // Looks up the replay map by key. Position 13 yields 1.5, and that double is
                    // what is stored for AppRePlayValue.
                    KeyValuePair<int, double> reDict = this._replayDictionary.FindMatched(t => t.Key.Equals((int)valuechange.Value));
                    this.SheetModifiedValue.Add(AppSettingCategoryID.AppRePlayValue, reDict.Value);
                }

                // The event value is not used here, because viewQualityChanged reads SliderValue.
                if (valuechange.Key.Equals(AppSettingCategoryID.AppViewQuality)) {
                    viewQualityChanged();
                }

                // Runs for every category, including those that stored nothing above.
                FireValueModified(this, null);
                macro.Result("");
            } finally {
                macro.Dispose();
            }

        }

        /// <summary>
        /// Maps a forward position to seconds: 0 gives 15, 1 gives 30, 2 gives 60 and 3 gives 90.
        /// Any other position returns 0.
        /// </summary>
        private int GetForwardTimeByIndex(int selectIndex) {

            int forwardTime = 0;
            switch (selectIndex) {
                case 0:
                    forwardTime = 15;
                    break;
                case 1:
                    forwardTime = 30;
                    break;
                case 2:
                    forwardTime = 60;
                    break;
                case 3:
                    forwardTime = 90;
                    break;
            }

            return forwardTime;
        }

        /// <summary>
        /// Maps a rewind position to seconds: 0 gives 5, 1 gives 10 and 2 gives 15. Any other
        /// position returns 0.
        /// </summary>
        private int GetRewindTimeByIndex(int selectIndex) {

            int rewindTime = 0;
            switch (selectIndex) {
                case 0:
                    rewindTime = 5;
                    break;
                case 1:
                    rewindTime = 10;
                    break;
                case 2:
                    rewindTime = 15;
                    break;
            }

            return rewindTime;
        }


        /// <summary>
        /// Inverse of GetForwardTimeByIndex, used when loading. An unlisted time such as 45 falls
        /// back to position 0, so the panel shows the 15-second choice until the user picks
        /// another.
        /// </summary>
        private int SetForwardIndexByForwardTime ( int loadedTime) {

            int forwardIndex = 0;
            switch (loadedTime) {
                case 15:
                    forwardIndex = 0;
                    break;
                case 30:
                    forwardIndex = 1;
                    break;
                case 60:
                    forwardIndex = 2;
                    break;
                case 90:
                    forwardIndex = 3;
                    break;
            }
            return forwardIndex;

        }


        /// <summary>
        /// Inverse of GetRewindTimeByIndex. An unlisted time falls back to position 0, which is the
        /// 5-second choice.
        /// </summary>
        private int SetRewindIndexByRewindTime(int loadedTime) {

            int rewindIndex = 0;
            switch (loadedTime) {
                case 5:
                    rewindIndex = 0;
                    break;
                case 10:
                    rewindIndex = 1;
                    break;
                case 15:
                    rewindIndex = 2;
                    break;
            }
            return rewindIndex;

        }


        #region prepare data

        /// <summary>
        /// Moves the slider to the stored quality. A value other than High, Middle or Low leaves
        /// SliderValue unchanged, and no pending change is recorded here.
        /// </summary>
        private void PrepareViewQualityData() {

            AppSettingAudioQualityEnum videoQuality = ViewMode.GetAppViewQuality();
            switch (videoQuality) {
                case AppSettingAudioQualityEnum.High:
                    SliderValue = viewQualityValueToSliderValue(AppSettingAudioQualityEnum.High);
                    break;
                case AppSettingAudioQualityEnum.Low:
                    SliderValue = viewQualityValueToSliderValue(AppSettingAudioQualityEnum.Low);
                    break;
                case AppSettingAudioQualityEnum.Middle:
                    SliderValue = viewQualityValueToSliderValue(AppSettingAudioQualityEnum.Middle);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// view quality Value To UI Value
        /// middle  -> 1
        /// high    -> 2
        /// low     -> 0
        /// </summary>
        /// <param name="quality"></param>
        /// <returns></returns>
        private Int32 viewQualityValueToSliderValue(AppSettingAudioQualityEnum quality) {

            // An enum value outside the three cases keeps this at 0, the low position.
            int sliderValue = 0;
            switch (quality) {
            case AppSettingAudioQualityEnum.High:
                sliderValue = 2;
                break;
            case AppSettingAudioQualityEnum.Middle:
                sliderValue = 1;
                break;
            case AppSettingAudioQualityEnum.Low:
                sliderValue = 0;
                break;
            default:
                break;
            }

            return sliderValue;
        }

        /// <summary>
        /// UI Value To view quality Value 
        ///  0 -> low
        ///  1 -> middle
        ///  2 -> high
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private AppSettingAudioQualityEnum sliderValueToViewQualityValue(Int32 value) {

            // Starts at Low, so a slider value outside 0 to 2 is treated as Low.
            AppSettingAudioQualityEnum viewQuality = AppSettingAudioQualityEnum.Low;
            switch (value) {
                case 0:
                    viewQuality = AppSettingAudioQualityEnum.Low;
                    break;
                case 1:
                    viewQuality = AppSettingAudioQualityEnum.Middle;
                    break;
                case 2:
                    viewQuality = AppSettingAudioQualityEnum.High;
                    break;
                default:
                    break;
            }
            return viewQuality;
        }

        /// <summary>
        /// Sets the three subtitle flags and the three jimaku flags from ViewMode so that one flag
        /// per group is true. If ViewMode returns a value outside the three cases, that group's
        /// flags keep their previous values.
        /// </summary>
        private void PrepareLanguageData() {

            //SubTitle + 
            AppSettingSuperLaguageEnum subTitlelanguage = ViewMode.GetSuperLanguage();
            switch (subTitlelanguage) {
                case AppSettingSuperLaguageEnum.FirstLanguage:
                    SL_FirstLanguage = true;
                    SL_SecondLanguage = SL_NoLanguage = false;
                    break;
                case AppSettingSuperLaguageEnum.SecondLanguage:
                    SL_SecondLanguage = true;
                    SL_FirstLanguage = SL_NoLanguage = false;
                    break;
                case AppSettingSuperLaguageEnum.NoneLanguage:
                    SL_NoLanguage = true;
                    SL_FirstLanguage = SL_SecondLanguage = false;
                    break;
                default:
                    break;
            }


            //Jimaku + 
            AppSettingSuperLaguageEnum jimakuLaguage = ViewMode.GetJimakuLanguage();
            switch (jimakuLaguage) {
                case AppSettingSuperLaguageEnum.FirstLanguage:
                    Jimaku_FirstLanguage = true;
                    Jimaku_SecondLanguage = Jimaku_NoLanguage = false;
                    break;
                case AppSettingSuperLaguageEnum.SecondLanguage:
                    Jimaku_SecondLanguage = true;
                    Jimaku_FirstLanguage = Jimaku_NoLanguage = false;
                    break;
                case AppSettingSuperLaguageEnum.NoneLanguage:
                    Jimaku_NoLanguage = true;
                    Jimaku_FirstLanguage = Jimaku_SecondLanguage = false;
                    break;
                default:
                    break;
            }

        }

        //New Code 20140417
        private void PrepareAppLiveBufferSize() {

            // The value from ViewMode is used directly as the selector position.
            // AS_ViewSheetValueChanged stores the selected position back without conversion, so
            // both sides share one numbering.
            LiveBufferSizeIndex = ViewMode.GetAppLiveBufferSize();

        }
        /// <summary>
        /// ip-899
        /// </summary>
        private void PrepareAppDXVAData() {
            AppViewDXVASet = ViewMode.GetAppDXVASettingValue();
        }

        /// <summary>
        /// IP-792
        /// </summary>
        private void PrepareFreshTimeData() {

            // Stored seconds become combo positions on load. The reverse conversion happens in
            // AS_ViewSheetValueChanged when a new position is picked.
            int forwardTime = ViewMode.GetAppForwardTime();
            ForwardIndex = SetForwardIndexByForwardTime(forwardTime);

            int rewindTime = ViewMode.GetAppRewindTime();
            RewindIndex = SetRewindIndexByRewindTime(rewindTime);

        }


        /// <summary>
        /// Starts at 5, which is multiplier 0.6, until PrepareRePlayValue or the default command
        /// overwrites it.
        /// </summary>
        private int _rePlayIndex = 5;
        public int RePlayIndex {
            get { return this._rePlayIndex; }
            set {
                this._rePlayIndex = value;
                OnPropertyChanged("RePlayIndex");
            }
        }

        /// <summary>
        /// Loads every setting into the bound properties, but only once the panel exists; while
        /// _control is null it does nothing. The loading calls sit between LockUIChangedEvent and
        /// ReleaseUIChangedEvent on the panel, so new loading steps belong inside that bracket.
        /// getViewQualityString must follow PrepareViewQualityData, because it reads the
        /// SliderValue that call sets.
        /// </summary>
        public override void PrepareData() {

        
            ISAppViewSettingPanel control = _control as ISAppViewSettingPanel;

            #region only one Modify is Event Success.
            if (null != control) {

                control.IsDataPrepared();
                control.LockUIChangedEvent();

                PrepareViewQualityData();     // view quality Value
                getViewQualityString();       // view quality Value by user

                PrepareAppLiveBufferSize();
                PrepareAppDXVAData(); //add ip899

                PrepareFreshTimeData();
                PrepareLanguageData();

                // This step goes through the audio format setters, which record an AppVoiceFormat
                // entry. After loading, SheetModifiedValue therefore holds that entry.
                PrepareVoiceFormat();

                PrepareRePlayValue();

                loadOSDNoticeValue();

                control.ReleaseUIChangedEvent();
            }
            #endregion


        }
        //[20140410
        private void PrepareRePlayValue() {
            // Reads the stored multiplier and selects its position in the replay map.
            double replayValue;
            this.ViewMode.GetAppRePlayValue(out replayValue);
            this.RePlayIndex = GetReplayValueIndex(replayValue);
        }

        /// <summary>
        /// Finds the position whose multiplier equals replayValue under exact double equality, so
        /// 1.5 gives 13. A stored 1.0 matches none of the 34 entries.
        /// </summary>
        private int GetReplayValueIndex(double replayValue) {
            var foundValue = this._replayDictionary.FindMatched(t => t.Value.Equals(replayValue));
            return foundValue.Key;
        }

        /// <summary>
        /// Selects AAC only when the stored format is AAC; any other value selects PCM. Only one of
        /// the two setters runs, so the other flag keeps its previous value.
        /// </summary>
        private void PrepareVoiceFormat() {
            AppSettingVoiceFormatEnum voiceFormate;
            ViewMode.GetAppSettingVoiceFormat(out voiceFormate);
            if (voiceFormate == AppSettingVoiceFormatEnum.AAC) {
                AudioAACSet = true;
                return;
            }
            AudioPCMSet = true;
        }

        #endregion


        //[IP-792]
        public int ForwardIndex {
            // Holds a forward combo position from 0 to 3, not seconds.
            get { return this._forwardIndex; }
            set {
                this._forwardIndex = value; OnPropertyChanged("ForwardIndex");
            }
        }
        //[IP-792]
        public int RewindIndex {
            // Holds a rewind combo position from 0 to 2, not seconds.
            get { return this._rewindIndex; }
            set {
                this._rewindIndex = value; OnPropertyChanged("RewindIndex");
            }
        }



        #region defaultSettingValue

        /// <summary>
        /// Resets the page to preset values. The pending dictionary is cleared first, so none of
        /// the Adds that follow can meet an existing key. Buffer size, forward and rewind positions
        /// 1, 0 and 1 are pushed to the panel only and get no entry here; those positions mean 15
        /// seconds forward and 10 seconds rewind. RePlayIndex 13 corresponds to 1.5 and is also set
        /// without an entry.
        /// </summary>
        void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {

            SheetModifiedValue.Clear();

            #region ip899
            // The panel must already exist, since the calls below use it directly.
            ISAppViewSettingPanel control = _control as ISAppViewSettingPanel;

            //[223575]

            control.UpdateUILiveBufferSize(1);
            control.UpdateUIForwardTime(0);
            control.UpdateUIRewindTime(1);

            //[IP-701]
            control.UpdateUIJimakuLanguage(AppSettingSuperLaguageEnum.NoneLanguage);
            // Language presets are stored as enum values, while the radio command handlers store
            // the enum cast to int.
            SheetModifiedValue.Add(AppSettingCategoryID.Jimaku_Language, AppSettingSuperLaguageEnum.NoneLanguage);
            control.UpdateUISubTieleLanguage(AppSettingSuperLaguageEnum.FirstLanguage);
            SheetModifiedValue.Add(AppSettingCategoryID.SubTitle_Language, AppSettingSuperLaguageEnum.FirstLanguage);


            // A lower-spec machine gets Low quality and any other machine gets High. The slider
            // moves to 0 or 2, and the enum itself is stored.
            if (ViewMode.GetPCIsLowerSpec()) {
                SliderValue = viewQualityValueToSliderValue(AppSettingAudioQualityEnum.Low);
                SheetModifiedValue.Add(AppSettingCategoryID.AppViewQuality, AppSettingAudioQualityEnum.Low);
			} else {
                SliderValue = viewQualityValueToSliderValue(AppSettingAudioQualityEnum.High);
                SheetModifiedValue.Add(AppSettingCategoryID.AppViewQuality, AppSettingAudioQualityEnum.High);
            }

            RePlayIndex = 13;
            // This setter records AppVoiceFormat as PCM by itself, so no explicit Add follows.
            AudioPCMSet = true;

            AppViewDXVASet = true; //ip899
            // The field is read just after the property was set, so the stored value is true.
            SheetModifiedValue.Add(AppSettingCategoryID.AppDXVAValue, _appViewDXVASet);

            NetOSDMessageNotice = true;
            SheetModifiedValue.Add(AppSettingCategoryID.NetOSDMessageNotice, _netOSDMessageNotice);
            #endregion

            // A single notification is raised after all the preset edits.
            FireValueModified(this, null);
        }

        void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        #endregion


        /// <summary>
        /// Applies and clears pending changes only when there are some. With an empty dictionary,
        /// neither ApplySettings nor FireValueNoModified runs. The dictionary is cleared after
        /// ApplySettings returns, so if that call throws, the entries stay pending.
        /// </summary>
        public override void Save() {
            
            if (this.SheetModifiedValue.Count > 0) {

                // apply the settings
                ViewMode.ApplySettings(this, this.SheetModifiedValue);  //save
                FireValueNoModified(this, null);

                this.SheetModifiedValue.Clear();

            }
        }


        #region ip899
        public bool AppViewDXVASet {
            get {
                return _appViewDXVASet;
            }
            set {
                _appViewDXVASet = value;
                OnPropertyChanged("AppViewDXVASet");
            }
        }
        #endregion

        public int AppViewQuality {
            get {
                return _appViewQuality;
            }
            set {
                _appViewQuality = value;
                OnPropertyChanged("AppViewQuality");
            }
        }

        /// <summary>
        /// The six language flags raise no PropertyChanged, so bindings see them when DataContext
        /// is assigned. Later changes are pushed with UpdateUIJimakuLanguage and
        /// UpdateUISubTieleLanguage instead.
        /// </summary>
        public bool Jimaku_FirstLanguage {
            get { return _jimaku_FirstLanguage; }
            set {
                _jimaku_FirstLanguage = value; 
            }
        }
        public bool Jimaku_SecondLanguage {
            get { return _jimaku_SecondLanguage; }
            set {
                _jimaku_SecondLanguage = value;   
            }
        }
        public bool Jimaku_NoLanguage {
            get { return _jimaku_NoLanguage; }
            set {
                _jimaku_NoLanguage = value; 
            }
        }

        public bool SL_FirstLanguage {
            get { return _sl_FirstLanguage; }
            set {
                _sl_FirstLanguage = value;  
            }
        } 

        public bool SL_SecondLanguage {
            get { return _sl_SecondLanguage; }
            set {
                _sl_SecondLanguage = value; 
            }
        }
        
        public bool SL_NoLanguage {
            get { return _sl_NoLanguage; }
            set {
                _sl_NoLanguage = value;  
            }
        }
        
        /// <summary>
        ///  view quality property call
        /// </summary>
        private static string _qulityHeightStr1 = ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString()) + " \n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString()) + " ";
        /// <summary>
        /// The six static texts are built once, when the type is initialised, from the resource
        /// dictionary, so later resource changes do not reach them. Each Str2 joins two or three
        /// resource lines with newlines.
        /// </summary>
        private static string _qulityHeightStr2 = ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_041")).ToString()) + "\n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_042")).ToString()); 


        /// <summary>
        /// The middle level has three description lines, so its Str1 repeats the D_SET_APP_02_05
        /// text three times, where the low and high levels repeat it twice.
        /// </summary>
        private static string _qulityMiddleStr1 = ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString()) + " \n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString()) + " \n" + ( (GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString());
        private static string _qulityMiddleStr2 = ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_021")).ToString()) + "\n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_022")).ToString()) + "\n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_023")).ToString()); 


        private static string _qulityLowStr1 = ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString()) + " \n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_05")).ToString()) + " ";
        private static string _qulityLowStr2 = ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_031")).ToString()) + "\n" + ((GetString.GetResourceFromResourceDictionary("D_SET_APP_02_032")).ToString());
       

        /// <summary>
        /// The getter rebuilds the text on every read by formatting the D_SET_APP_02_40 resource
        /// with a CRLF line break as argument {0}. A value assigned through the setter is therefore
        /// replaced on the next read.
        /// </summary>
        public string AudioInstrunction {
            get {
                _audioInstrunction = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_02_40").ToString(), "\r\n");
                return _audioInstrunction;
            }
            set {
                _audioInstrunction = value;
                OnPropertyChanged("AudioInstrunction");
            }
        }


        /// <summary>
        /// Starts as true and is replaced during PrepareData from AppSettingMgr, not from ViewMode.
        /// </summary>
        private bool _netOSDMessageNotice = true;
        public bool NetOSDMessageNotice {
            get {
                return this._netOSDMessageNotice;
            }
            set {
                this._netOSDMessageNotice = value;
                OnPropertyChanged("NetOSDMessageNotice");
            }
        }

        /// <summary>
        /// Writing this flag records the audio format at once, replacing any earlier AppVoiceFormat
        /// entry: true records AAC and false records PCM. It does not change AudioPCMSet, so
        /// whichever of the two setters ran last decides the stored format.
        /// </summary>
        public bool AudioAACSet {
            get { return _audioAACSet; }
            set {
                _audioAACSet = value;
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppVoiceFormat)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.AppVoiceFormat);
                }
                AppSettingVoiceFormatEnum voiceFormate = _audioAACSet ? AppSettingVoiceFormatEnum.AAC : AppSettingVoiceFormatEnum.PCM;
                this.SheetModifiedValue.Add(AppSettingCategoryID.AppVoiceFormat, voiceFormate);
                OnPropertyChanged("AudioAACSet");
            }
        }

        /// <summary>
        /// Mirror of AudioAACSet: true records PCM and false records AAC.
        /// </summary>
        public bool AudioPCMSet {
            get { return _audioPCMSet; }
            set {
                _audioPCMSet = value;
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppVoiceFormat)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.AppVoiceFormat);
                }
                AppSettingVoiceFormatEnum voiceFormate = _audioPCMSet ? AppSettingVoiceFormatEnum.PCM : AppSettingVoiceFormatEnum.AAC;
                this.SheetModifiedValue.Add(AppSettingCategoryID.AppVoiceFormat, voiceFormate);
                OnPropertyChanged("AudioPCMSet");
            }
        }

        #region UI Event Hanler Process

        public RoutedCommand AS_AudioAAC_Radio_Command { get; set; }
        private CommandMessageArgs AS_AudioAAC_Radio_CommandParam { get; set; }
        public CommandBinding AS_AudioAAC_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// Records nothing by itself, because the AppVoiceFormat entry comes from the AudioAACSet
        /// and AudioPCMSet setters. It only raises the modified notification.
        /// </summary>
        void AS_AudioAAC_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {

            #region ip899
            FireValueModified(this, null);
            #endregion
        }

        void AS_AudioAAC_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_AudioPCM_Radio_Command { get; set; }
        private CommandMessageArgs AS_AudioPCM_Radio_CommandParam { get; set; }
        public CommandBinding AS_AudioPCM_Radio_CmdBinding { get; private set; }

        void AS_AudioPCM_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {

            #region ip899
            FireValueModified(this, null);
            #endregion
        }

        void AS_AudioPCM_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// ip899
        /// </summary>
        public RoutedCommand AS_AppDXVA_Check_Command { get; set; }
        private CommandMessageArgs AS_AppDXVA_Check_CommandParam { get; set; }
        public CommandBinding AS_AppDXVA_Check_CmdBinding { get; private set; }

        /// <summary>
        /// Shows the D_SET_APP_03_04_1 warning. It then stores whatever AppViewDXVASet holds when
        /// the command runs as the pending AppDXVAValue, replacing any earlier entry.
        /// </summary>
        void AS_AppDXVA_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {

            #region ip899/add   message box call function
            SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("D_SET_APP_03_04_1").ToString(), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.WarningSign, OwnerWnd);
            #endregion

            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.AppDXVAValue, AppViewDXVASet);
            if (valuechange.Key == AppSettingCategoryID.AppDXVAValue) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.AppDXVAValue)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.AppDXVAValue);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.AppDXVAValue, valuechange.Value);
            }
            #region ip899/add
            FireValueModified(this, null);
            #endregion

        }

        void AS_AppDXVA_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
  
        //[IP-701]
        #region Jimaku Language

        public RoutedCommand AS_JimakuFirstLang_Radio_Command { get; set; }
        private CommandMessageArgs AS_JimakuFirstLang_Radio_CommandParam { get; set; }
        public CommandBinding AS_JimakuFirstLang_Radio_CmdBinding { get; set; }

        /// <summary>
        /// Records Jimaku_Language as FirstLanguage, stored as the enum's int value, and replaces
        /// any earlier entry. The Jimaku flag properties are not touched.
        /// </summary>
        void AS_JimakuFirstLang_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.Jimaku_Language, (int)AppSettingSuperLaguageEnum.FirstLanguage);
            if (valuechange.Key == AppSettingCategoryID.Jimaku_Language) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.Jimaku_Language)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.Jimaku_Language);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.Jimaku_Language, valuechange.Value);
            }

            FireValueModified(this, null);
        }

        void AS_JimakuFirstLang_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_JimakuSecondLang_Radio_Command { get; set; }
        private CommandMessageArgs AS_JimakuSecondLang_Radio_CommandParam { get; set; }
        public CommandBinding AS_JimakuSecondLang_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// Same as the first-language handler, but records SecondLanguage.
        /// </summary>
        void AS_JimakuSecondLang_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.Jimaku_Language, (int)AppSettingSuperLaguageEnum.SecondLanguage);
            if (valuechange.Key == AppSettingCategoryID.Jimaku_Language) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.Jimaku_Language)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.Jimaku_Language);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.Jimaku_Language, valuechange.Value);
            }

            FireValueModified(this, null);
        }

        void AS_JimakuSecondLang_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_JimakuNoneLang_Radio_Command { get; set; }
        private CommandMessageArgs AS_JimakuNoneLang_Radio_CommandParam { get; set; }
        public CommandBinding AS_JimakuNoneLang_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// Same as the first-language handler, but records NoneLanguage.
        /// </summary>
        void AS_JimakuNoneLang_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.Jimaku_Language, (int)AppSettingSuperLaguageEnum.NoneLanguage);
            if (valuechange.Key == AppSettingCategoryID.Jimaku_Language) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.Jimaku_Language)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.Jimaku_Language);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.Jimaku_Language, valuechange.Value);
            }

            FireValueModified(this, null);
        }

        void AS_JimakuNoneLang_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_FirstLang_Radio_Command { get; set; }
        private CommandMessageArgs AS_FirstLang_Radio_CommandParam { get; set; }
        public CommandBinding AS_FirstLang_Radio_CmdBinding { get; set; }

        /// <summary>
        /// Subtitle counterpart of the jimaku handlers. It records SubTitle_Language as
        /// FirstLanguage, as an int, and leaves the SL_ flags untouched.
        /// </summary>
        void AS_FirstLang_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.SubTitle_Language, (int)AppSettingSuperLaguageEnum.FirstLanguage);
            if (valuechange.Key == AppSettingCategoryID.SubTitle_Language) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.SubTitle_Language)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.SubTitle_Language);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.SubTitle_Language, valuechange.Value);
            }

            FireValueModified(this, null);
        }

        void AS_FirstLang_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_SecondLang_Radio_Command { get; set; }
        private CommandMessageArgs AS_SecondLang_Radio_CommandParam { get; set; }
        public CommandBinding AS_SecondLang_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// Records SubTitle_Language as SecondLanguage, as an int.
        /// </summary>
        void AS_SecondLang_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.SubTitle_Language, (int)AppSettingSuperLaguageEnum.SecondLanguage);
            if (valuechange.Key == AppSettingCategoryID.SubTitle_Language) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.SubTitle_Language)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.SubTitle_Language);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.SubTitle_Language, valuechange.Value);
            }

            FireValueModified(this, null);
        }

        void AS_SecondLang_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public RoutedCommand AS_NoneLang_Radio_Command { get; set; }
        private CommandMessageArgs AS_NoneLang_Radio_CommandParam { get; set; }
        public CommandBinding AS_NoneLang_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// Records SubTitle_Language as NoneLanguage, as an int.
        /// </summary>
        void AS_NoneLang_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            KeyValuePair<AppSettingCategoryID, object> valuechange;
            valuechange = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.SubTitle_Language, (int)AppSettingSuperLaguageEnum.NoneLanguage);
            if (valuechange.Key == AppSettingCategoryID.SubTitle_Language) {
                if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.SubTitle_Language)) {
                    this.SheetModifiedValue.Remove(AppSettingCategoryID.SubTitle_Language);
                }
                this.SheetModifiedValue.Add(AppSettingCategoryID.SubTitle_Language, valuechange.Value);
            }

            FireValueModified(this, null);
        }

        void AS_NoneLang_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
        #endregion

        #endregion

        #region TV View OSD Message settings

        public RoutedCommand AS_TVView_OSDMessage_Check_Command { get; set; }
        private CommandMessageArgs AS_TVView_OSDMessage_Check_CommandParam { get; set; }
        public CommandBinding AS_TVView_OSDMessage_Check_CmdBinding { get; private set; }

        /// <summary>
        /// Stores the current NetOSDMessageNotice value as the pending change before notifying,
        /// replacing any earlier entry.
        /// </summary>
        void AS_TVView_OSDMessage_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e) {

            if (this.SheetModifiedValue.ContainsKey(AppSettingCategoryID.NetOSDMessageNotice)) {
                this.SheetModifiedValue.Remove(AppSettingCategoryID.NetOSDMessageNotice);
            }
            this.SheetModifiedValue.Add(AppSettingCategoryID.NetOSDMessageNotice, NetOSDMessageNotice);

            FireValueModified(this, null);
        }

        void AS_TVView_OSDMessage_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        //[IP-897]
        private void loadOSDNoticeValue() {
            // Read from the AppSettingMgr instance rather than from ViewMode. A change is still
            // saved through ViewMode.ApplySettings like the other entries.
            NetOSDMessageNotice = AppSettingMgr.GetInstance().IsNetOSDNotice;
        }

        #endregion

        #region UndoDefaultValueModified
        /// <summary>
        /// Drops all pending edits and reloads each value from storage. The panel must exist,
        /// because the language selections are pushed through panel calls at the end. Setting
        /// AudioAACSet or AudioPCMSet records an AppVoiceFormat entry again, so the dictionary
        /// holds that one entry when this method returns.
        /// </summary>
        public override void UndoDefaultValueModified() {

            SheetModifiedValue.Clear();

            ISAppViewSettingPanel control = _control as ISAppViewSettingPanel;
            AppSettingAudioQualityEnum videoQuality = ViewMode.GetAppViewQuality();
            SliderValue = viewQualityValueToSliderValue(videoQuality);                    
            LiveBufferSizeIndex = ViewMode.GetAppLiveBufferSize();
            AppViewDXVASet = ViewMode.GetAppDXVASettingValue();
            int forwardTime = ViewMode.GetAppForwardTime();
            ForwardIndex = SetForwardIndexByForwardTime(forwardTime);

            int rewindTime = ViewMode.GetAppRewindTime();
            RewindIndex = SetRewindIndexByRewindTime(rewindTime);

            // The subtitle language is read here but applied only at the end, through the panel
            // rather than through the SL_ flags.
            AppSettingSuperLaguageEnum lng = ViewMode.GetSuperLanguage();

            double replayValue;
            this.ViewMode.GetAppRePlayValue(out replayValue);
            this.RePlayIndex = GetReplayValueIndex(replayValue);

            AppSettingVoiceFormatEnum voiceFormate;
            ViewMode.GetAppSettingVoiceFormat(out voiceFormate);

            if(voiceFormate == AppSettingVoiceFormatEnum.AAC)
            {
                AudioAACSet = true;
            } else {
                AudioPCMSet = true;
            }
            NetOSDMessageNotice = AppSettingMgr.GetInstance().IsNetOSDNotice;
            control.UpdateUISubTieleLanguage(lng);
            AppSettingSuperLaguageEnum coupleOfLanguage = ViewMode.GetJimakuLanguage();
            control.UpdateUIJimakuLanguage(coupleOfLanguage);
        }
        #endregion
         
        #region MaximumCacheSize LiveBufferSizeIndex
        /// <summary>
        /// Selected position of the live buffer size selector. It is set from ViewMode in
        /// PrepareAppLiveBufferSize and in UndoDefaultValueModified.
        /// </summary>
        public int LiveBufferSizeIndex {
            get { return this._liveBufferSizeIndex; }
            set {
                this._liveBufferSizeIndex = value;
                OnPropertyChanged("LiveBufferSizeIndex");
            }
        }
        private int _liveBufferSizeIndex;

        #endregion


    }
}
