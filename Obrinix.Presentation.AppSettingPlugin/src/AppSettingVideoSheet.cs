/*
 * Runs the video page of the settings window. It builds an ASVideoSetting control once, makes
 * itself that control's DataContext, and loads the stored 3D-background, genre-colour,
 * filter-area, opacity, theme and player-opacity values from ViewMode through PrepareData. User
 * edits arrive through routed commands, combo-box SelectionChanged handlers and the control's
 * UIChanged event. Each edit writes a pending value into SheetModifiedValue under an
 * AppSettingCategoryID key and calls FireValueModified. Save passes the pending entries to
 * ViewMode.ApplySettings and clears them; when the theme or player opacity really changed, it asks
 * for confirmation first and calls RestartApp. The defaults command fills in fixed values, and
 * UndoDefaultValueModified reloads the stored ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Windows.Threading;
using Obrinix.Common;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Acts as the DataContext of its own control, so the public properties here are what the page
    /// binds to. The writers of SheetModifiedValue remove an existing key before calling Add,
    /// because Dictionary.Add throws ArgumentException on a duplicate key; this leaves one pending
    /// value per category.
    /// </summary>
    public class AppSettingVideoSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Created once by the Control getter and cast back to ASVideoSetting wherever combo boxes
        /// or IsLoaded are needed. While it is null, FilterColorAccordingDB, UpdateUIComboBoxColor
        /// and the event hookup in PrepareData do nothing.
        /// </summary>
        UserControl _control;
        /// <summary>
        /// Working copy of the genre colours and filter-area flags. FillColorValue and
        /// FillColorAreaValue edit it and store it under FILTER_COLOR and FILTER_AREA. The
        /// constructor allocates its members, so the first edit finds them ready.
        /// </summary>
        AppGenreColorSetting _curColorSetting;
        /// <summary>
        /// Per-category content-sort flags gathered by UpdateContentSortDictValue and stored whole
        /// as the CONTENT_SORT entry. Save clears SheetModifiedValue but not this dictionary, so
        /// flags from earlier edits stay in it.
        /// </summary>
        Dictionary<ContentSort, bool> _changedDictionary = new Dictionary<ContentSort, bool>();
        /// <summary>
        /// Re-entry flag shared by the OpacityValue and OpacityValueStr setters. The setter that
        /// starts an update clears the flag before writing the other property. The inner setter
        /// finds it cleared, sets it back to true and does not write back, so each edit crosses
        /// between the two properties exactly once.
        /// </summary>
        bool isShouldChangeProperty = true;
        /// <summary>
        /// Opacity as a whole percentage, kept paired with the text in _opacityValueStr; both start
        /// at 90.
        /// </summary>
        private int _opacityValue = 90;
        private string _opacityValueStr = "90%";
        Dictionary<ContentSort, bool> _videoContentSort;
        /// <summary>
        /// Category that the next UpdateContentSortDictValue call records. Each content-sort
        /// command handler sets it immediately before that call.
        /// </summary>
        private ContentSort _updateCheckBoxEnum;
        private bool _contentType_News;
        private bool _contentType_Sports;
        private bool _contentType_Information;
        private bool _contentType_Drama;
        private bool _contentType_Music;
        private bool _contentType_Variety;
        private bool _contentType_Movies;
        private bool _contentType_Animation;
        private bool _contentType_Documentary;
        private bool _contentType_Theatre;
        private bool _contentType_Hobby;
        private bool _contentType_Welfare;
        private bool _contentType_Others;
        /// <summary>
        /// Together with _as_Disable3DAnimation, forms a pair of opposite flags behind the two 3D
        /// radio properties; each of those setters writes both fields.
        /// </summary>
        private bool _as_Enable_3DAnimation = false;
        /// <summary>
        /// Combo-box indexes where 0 stands for a true flag from ViewMode and 1 for false; Save
        /// converts them back with the same mapping.
        /// </summary>
        private int _themeIndex;
        private int _playerOpacityIndex;
        private bool _as_Disable3DAnimation = false;
        /// <summary>
        /// Public fields that are overwritten each time the matching General* property is read.
        /// </summary>
        public string _generalDisable3DRadioContent;
        public string _generalBackgroundEffectText;
        private int _miniSizeComboBoxIndex;
        /// <summary>
        /// Checked states of the five filter-area check boxes. Their command handlers copy the
        /// current value into _curColorSetting.filterAreaValue.
        /// </summary>
        private bool _filterType_Video = false;
        private bool _filterType_Guide = false;
        private bool _filterType_Schedule = false;
        private bool _filterType_Home = false;
        private bool _filterType_TV = false;

        /// <summary>
        /// Selects which FilterColorArea member FillColorAreaValue writes; there is one value per
        /// filter-area check box.
        /// </summary>
        private enum ColorAreaCheckEnum
        {
            Video,
            Guide,
            Schedule,
            Home,
            Tv
        }

        /// <summary>
        /// Item texts that ThemeSelectedItemToEnum compares a selected combo-box item against. A
        /// match with the first entry gives ApplicationThemeMode.NULL, a match with the second
        /// gives DARK.
        /// </summary>
        string[] _defaultThemeText = { GetString.GetResourceFromResourceDictionary("D_SET_APP_01_46"),
                                       GetString.GetResourceFromResourceDictionary("D_SET_APP_01_47") };

        /// <summary>
        /// Item texts for PlayerOpacitySelectedItemToEnum: the first maps to NONE and the second to
        /// NORMAL. The second theme text and the first player-opacity text are read from the same
        /// resource key.
        /// </summary>
        string[] _defaultPlayerOpacityText = { GetString.GetResourceFromResourceDictionary("D_SET_APP_01_47"),
                                               GetString.GetResourceFromResourceDictionary("D_SET_APP_01_53") };

        public override int SheetID
        {
            get
            {
                return (int)AppSettingCategoryID.VIDEO;
            }
        }

        public override string SheetName
        {
            get
            {
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_06");
            }
        }

        /// <summary>
        /// Builds the control on the first read and returns the same instance afterwards. The order
        /// matters: _control is assigned before PrepareData runs, because PrepareData and the
        /// methods it calls reach the combo boxes only through _control. DataContext is set last,
        /// so the bindings first read the values PrepareData has already loaded.
        /// </summary>
        public override UserControl Control
        {
            get
            {
                if (_control == null)
                {
                    LOG.Info("Create VideoSheet control:", this);
                    ASVideoSetting setting = new ASVideoSetting();

                    // Each RoutedCommand is paired with its Executed and CanExecute handlers in a
                    // CommandBinding. A binding only takes effect once it is added to
                    // _control.CommandBindings below.
                    AS_Default_Command = new RoutedCommand();
                    AS_Default_CmdBinding = new CommandBinding(AS_Default_Command, AS_Default_CmdBinding_Executed, AS_Default_CmdBinding_CanExecute);

                    AS_Enable3DAnimation_Radio_Command = new RoutedCommand();
                    AS_Enable3DAnimation_Radio_CmdBinding = new CommandBinding(AS_Enable3DAnimation_Radio_Command, AS_Enable3D_CmdBinding_Executed, AS_Enable3D_CmdBinding_CanExecute);
                    AS_Disable3DAnimation_Radio_Command = new RoutedCommand();
                    AS_Disable3DAnimation_Radio_CmdBinding = new CommandBinding(AS_Disable3DAnimation_Radio_Command, AS_Disable3D_CmdBinding_Executed, AS_Disable3D_CmdBinding_CanExecute);

                    AS_Video_CBCommand = new RoutedCommand();
                    AS_Video_CBCmdBinding = new CommandBinding(AS_Video_CBCommand, AS_Video_CBCmdBinding_Executed, AS_Video_CmdBinding_CanExecute);
                    AS_Guide_CBCommand = new RoutedCommand();
                    AS_Guide_CBCmdBinding = new CommandBinding(AS_Guide_CBCommand, AS_Guide_CBCmdBinding_Executed, AS_Guide_CmdBinding_CanExecute);
                    AS_Schedule_CBCommand = new RoutedCommand();
                    AS_Schedule_CBCmdBinding = new CommandBinding(AS_Schedule_CBCommand, AS_Schedule_CBCmdBinding_Executed, AS_Schedule_CmdBinding_CanExecute);
                    AS_Home_CBCommand = new RoutedCommand();
                    AS_Home_CBCmdBinding = new CommandBinding(AS_Home_CBCommand, AS_Home_CBCmdBinding_Executed, AS_Home_CmdBinding_CanExecute);
                    AS_TV_CBCommand = new RoutedCommand();
                    AS_TV_CBCmdBinding = new CommandBinding(AS_TV_CBCommand, AS_TV_CBCmdBinding_Executed, AS_TV_CmdBinding_CanExecute);

                    _control = setting;
                    // Registers eight bindings on the control: defaults, the two 3D radios and the
                    // five filter-area check boxes.
                    _control.CommandBindings.Add(AS_Default_CmdBinding);
                    _control.CommandBindings.Add(AS_Enable3DAnimation_Radio_CmdBinding);
                    _control.CommandBindings.Add(AS_Disable3DAnimation_Radio_CmdBinding);
                    _control.CommandBindings.Add(AS_Video_CBCmdBinding);
                    _control.CommandBindings.Add(AS_Guide_CBCmdBinding);
                    _control.CommandBindings.Add(AS_Schedule_CBCmdBinding);
                    _control.CommandBindings.Add(AS_Home_CBCmdBinding);
                    _control.CommandBindings.Add(AS_TV_CBCmdBinding);
                    // Genre colour changes reach the sheet through UIChanged rather than through a
                    // command. The handler expects the event data's Value to be a genre-to-colour
                    // pair.
                    setting.UIChanged += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>>(AS_ColorCBox_SelectChanged);
                    LOG.Info("added video sheet command over.", this);

                    PrepareData();
                    _control.DataContext = this;
                }
                return _control;
            }
        }



        /// <summary>
        /// Unboxes the event payload to a genre/colour pair; a payload of any other type throws
        /// InvalidCastException before anything is recorded. Otherwise the pair goes into the
        /// working colour setting and the page is marked modified.
        /// </summary>
        void AS_ColorCBox_SelectChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            var args = e.Data;
            KeyValuePair<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum> genreData =
                (KeyValuePair<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>)args.Value;

            FillColorValue(genreData);
            FireValueModified(this, null);
        }


        /// <summary>
        /// Replaces one genre's colour in _curColorSetting, then stores _curColorSetting again as
        /// the FILTER_COLOR entry. Removing before adding keeps one entry per key: changing Drama
        /// twice leaves a single Drama entry holding the second colour.
        /// </summary>
        void FillColorValue(KeyValuePair<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum> valuePair)
        {
            if (_curColorSetting.genreColorDict.ContainsKey(valuePair.Key))
            {
                _curColorSetting.genreColorDict.Remove(valuePair.Key);
            }

            _curColorSetting.genreColorDict.Add(valuePair.Key, valuePair.Value);

            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.FILTER_COLOR))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.FILTER_COLOR);
            }
            SheetModifiedValue.Add(AppSettingCategoryID.FILTER_COLOR, _curColorSetting);
        }

        /// <summary>
        /// Writes one area flag into _curColorSetting.filterAreaValue and stores _curColorSetting
        /// under FILTER_AREA. The entry is stored again after the guard whether or not the switch
        /// ran.
        /// </summary>
        void FillColorAreaValue(ColorAreaCheckEnum areaEnum, bool newValue)
        {
            // 默认值唤起本函数时, colorSetting 会为空, 所以做个状态防护
            if (_curColorSetting != null && _curColorSetting.filterAreaValue != null)
            {
                // An areaEnum outside the five cases changes no flag, but the FILTER_AREA entry
                // below is still written.
                switch (areaEnum)
                {
                    case ColorAreaCheckEnum.Video:
                        _curColorSetting.filterAreaValue.VideoArea = newValue;
                        break;

                    case ColorAreaCheckEnum.Guide:
                        _curColorSetting.filterAreaValue.GuideArea = newValue;
                        break;

                    case ColorAreaCheckEnum.Schedule:
                        _curColorSetting.filterAreaValue.ScheduleArea = newValue;
                        break;

                    case ColorAreaCheckEnum.Home:
                        _curColorSetting.filterAreaValue.HomeArea = newValue;
                        break;

                    case ColorAreaCheckEnum.Tv:
                        _curColorSetting.filterAreaValue.TVArea = newValue;
                        break;
                }
            }

            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.FILTER_AREA))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.FILTER_AREA);
            }
            SheetModifiedValue.Add(AppSettingCategoryID.FILTER_AREA, _curColorSetting);
        }

        /// <summary>
        /// Creates SheetModifiedValue only when the base has not already set it. It then allocates
        /// the working colour setting with an empty dictionary and a new FilterColorArea, so
        /// PrepareColorValue can Add into it and the Fill methods can write to it without further
        /// allocation.
        /// </summary>
        public AppSettingVideoSheet()
        {
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }

            _videoContentSort = new Dictionary<ContentSort, bool>();

            _curColorSetting = new AppGenreColorSetting();
            _curColorSetting.genreColorDict = new Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>();
            _curColorSetting.filterAreaValue = new FilterColorArea();
        }


        /// <summary>
        /// Turns a whole percentage into the stored fraction by dividing by 100, so 90 gives 0.9.
        /// The 64 case pairs with FormatOpacityDoubleToInt. A stored 0.648438 is shown as 64 rather
        /// than Convert.ToInt32(64.8438) = 65, and saving 64 writes 0.648438 back rather than 0.64,
        /// so the stored value stays the same. The 0.9 initializer is overwritten in both branches.
        /// </summary>
        private AppOpacityValue FormatOpacityIntToDouble(int opacityvalue)
        {
            AppOpacityValue double_opacityvalue = new AppOpacityValue();
            double opacitydouble = 0.9;
            if (opacityvalue == 64)
            {
                opacitydouble = 0.648438;
            }
            else
            {
                opacitydouble = opacityvalue / 100.0;
            }
            double_opacityvalue.OpacityValue = opacitydouble;
            return double_opacityvalue;
        }

        /// <summary>
        /// Reads the stored 3D flag into both backing fields directly. This bypasses the
        /// AS_Enable3DAnimation setter, so loading puts no Diable3DAnimation entry into
        /// SheetModifiedValue and raises no change notification; the bindings pick up the values
        /// when DataContext is set afterwards.
        /// </summary>
        private void Prepare3DBackGroundData()
        {
            _as_Enable_3DAnimation = ViewMode.GetApp3DBKDisplay();
            _as_Disable3DAnimation = !_as_Enable_3DAnimation;
        }

        /// <summary>
        /// Loads the stored colours and area flags into two places. The UI gets them through
        /// FilterColorAccordingDB for the combo boxes and through the FilterType_* properties for
        /// the check boxes. _curColorSetting gets them too, so a later single edit starts from the
        /// stored state.
        /// </summary>
        private void PrepareColorValue()
        {
            AppGenreColorSetting colorSetting = ViewMode.GetAppRecordColorValue();
            FilterColorAccordingDB(colorSetting.genreColorDict);

            // Assigning the FilterType_* properties updates what the check boxes bind to. The same
            // values are copied into _curColorSetting below, so editing one area later keeps the
            // other four stored flags.
            FilterType_Video = colorSetting.filterAreaValue.VideoArea;
            FilterType_Guide = colorSetting.filterAreaValue.GuideArea;
            FilterType_Schedule = colorSetting.filterAreaValue.ScheduleArea;
            FilterType_Home = colorSetting.filterAreaValue.HomeArea;
            FilterType_TV = colorSetting.filterAreaValue.TVArea;

            // Uses Add, so _curColorSetting.genreColorDict must not already hold these keys. A
            // second run without clearing the dictionary would throw ArgumentException.
            foreach (var item in colorSetting.genreColorDict)
            {
                _curColorSetting.genreColorDict.Add(item.Key, item.Value);
            }

            _curColorSetting.filterAreaValue.VideoArea = colorSetting.filterAreaValue.VideoArea;
            _curColorSetting.filterAreaValue.GuideArea = colorSetting.filterAreaValue.GuideArea;
            _curColorSetting.filterAreaValue.ScheduleArea = colorSetting.filterAreaValue.ScheduleArea;
            _curColorSetting.filterAreaValue.HomeArea = colorSetting.filterAreaValue.HomeArea;
            _curColorSetting.filterAreaValue.TVArea = colorSetting.filterAreaValue.TVArea;
        }

        /// <summary>
        /// Converts the stored fraction to a percentage and assigns it through the OpacityValue
        /// setter, which also updates OpacityValueStr. opacityValueChanged skips recording while
        /// the control exists but is not yet loaded, and that is the state when PrepareData runs
        /// from the Control getter.
        /// </summary>
        private void ParareOpacityValue()
        {
            double opacityValue = ViewMode.GetAppOpacityValue();
            FormatOpacityDoubleToInt(opacityValue);
        }

        /// <summary>
        /// Sets index 0 when ViewMode.GetAppTheme() is true and 1 otherwise; Save and its cancel
        /// branch use the same mapping.
        /// </summary>
        private void PrepareThemeValue()
        {
            if (ViewMode.GetAppTheme())
            {
                ThemeIndex = 0;
            }
            else
            {
                ThemeIndex = 1;
            }
        }



        /// <summary>
        /// Uses the same 0-for-true, 1-for-false mapping as PrepareThemeValue, driven by
        /// ViewMode.GetAppPlayerOpacity().
        /// </summary>
        private void PreparePlayerOpacityValue()
        {

            if (ViewMode.GetAppPlayerOpacity())
            {
                PlayerOpacityIndex = 0;
            }
            else
            {
                PlayerOpacityIndex = 1;
            }

        }


        /// <summary>
        /// Inverse of FormatOpacityIntToDouble. The match on 0.648438 is an exact Equals, so only
        /// that exact double gives 64. Other values are multiplied by 100 and rounded by
        /// Convert.ToInt32 to the nearest integer, with halves going to the even neighbour. For
        /// example, 0.9 becomes 90.00000000000001 and then 90, and 0.125 becomes 12.5 and then 12.
        /// </summary>
        private void FormatOpacityDoubleToInt(double opacityvalue)
        {
            if (opacityvalue.Equals(0.648438))
            {
                OpacityValue = 64;
            }
            else
            {
                OpacityValue = Convert.ToInt32(opacityvalue * 100);
            }
        }

        /// <summary>
        /// Pushes each genre colour into its combo box. While _control is not an ASVideoSetting it
        /// returns at once, so the combo boxes are only filled once the Control getter has assigned
        /// _control.
        /// </summary>
        private void FilterColorAccordingDB(Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum> colorDict)
        {
            ASVideoSetting setting = _control as ASVideoSetting;
            if (setting == null)
            {
                return;
            }

            foreach (var item in colorDict)
            {
                UpdateUIComboBoxColor(item.Key, ConvertUIComboBoxIndex(item.Value));
            }
        }

        /// <summary>
        /// Maps a colour value to its combo-box position, from Blue at 0 to Lucent at 5. A value
        /// outside the six cases also gets 5, the same as Lucent.
        /// </summary>
        private int ConvertUIComboBoxIndex(AppSettingGenerColorEnum colorIndex)
        {
            int comboBoxIndex = 5;
            switch (colorIndex)
            {
                case AppSettingGenerColorEnum.Blue: comboBoxIndex = 0; break;
                case AppSettingGenerColorEnum.Green: comboBoxIndex = 1; break;
                case AppSettingGenerColorEnum.Yellow: comboBoxIndex = 2; break;
                case AppSettingGenerColorEnum.Crimson: comboBoxIndex = 3; break;
                case AppSettingGenerColorEnum.Purpulish_red: comboBoxIndex = 4; break;
                case AppSettingGenerColorEnum.Lucent: comboBoxIndex = 5; break;
            }
            return comboBoxIndex;
        }

        /// <summary>
        /// Sets the SelectedIndex of the genre's combo box. A genre outside the thirteen cases
        /// leaves the UI unchanged, and so does a _control that is not an ASVideoSetting.
        /// </summary>
        private void UpdateUIComboBoxColor(AppSettingEPGHighColorEnum colorGenre, int colorIndex)
        {
            ASVideoSetting setting = _control as ASVideoSetting;
            if (setting == null)
            {
                return;
            }

            switch (colorGenre)
            {
                case AppSettingEPGHighColorEnum.News: setting.News_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Sports: setting.Sports_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Information: setting.Information_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Drama: setting.Drama_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Music: setting.Music_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Variety: setting.Variety_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Movies: setting.Movies_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Animation: setting.Animation_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Documentary: setting.Documentary_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Theatre: setting.Theatre_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Hobby: setting.Hobby_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Welfare: setting.Welfare_CBox.SelectedIndex = colorIndex; break;
                case AppSettingEPGHighColorEnum.Others: setting.Others_CBox.SelectedIndex = colorIndex; break;
            }
        }

        /// <summary>
        /// Records changedValue for the category held in _updateCheckBoxEnum, so callers must set
        /// that field first, as each content-sort handler does. The whole _changedDictionary is
        /// then stored as CONTENT_SORT: toggling NEWS and then SPORTS leaves one entry holding both
        /// categories.
        /// </summary>
        private void UpdateContentSortDictValue(bool changedValue)
        {
            if (_changedDictionary.ContainsKey(_updateCheckBoxEnum))
            {
                _changedDictionary.Remove(_updateCheckBoxEnum);
            }

            _changedDictionary.Add(_updateCheckBoxEnum, changedValue);

            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.CONTENT_SORT))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.CONTENT_SORT);
            }

            SheetModifiedValue.Add(AppSettingCategoryID.CONTENT_SORT, _changedDictionary);
        }

        /// <summary>
        /// Applies the pending edits. Theme and player opacity need confirmation only when they
        /// have a pending entry and their index, turned back into a flag, differs from what
        /// ViewMode reports. With a stored theme of true and ThemeIndex 1, themeValue is false and
        /// the prompt appears. Picking another item and then the original again leaves an entry but
        /// brings no prompt.
        /// </summary>
        public override void Save()
        {

            bool themeValue;
            // Turns the indexes back into flags with the PrepareThemeValue mapping: 0 gives true,
            // and any other index gives false.
            if (ThemeIndex == 0)
            {
                themeValue = true;
            }
            else
            {
                themeValue = false;
            }

            bool playerOpacityValue;
            if (PlayerOpacityIndex == 0)
            {
                playerOpacityValue = true;
            }
            else
            {
                playerOpacityValue = false;
            }

            if ((SheetModifiedValue.ContainsKey(AppSettingCategoryID.APPTHEME) && themeValue != ViewMode.GetAppTheme())
              || (SheetModifiedValue.ContainsKey(AppSettingCategoryID.PLAYEROPACITY) && playerOpacityValue != ViewMode.GetAppPlayerOpacity()))
            {
                // The resource text receives "\r\n" as its format argument, and the message box is
                // owned by OwnerWnd.
                SettingMsgBoxResult confirmResult = SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("W_SET_THEME_01"), "\r\n"), string.Empty, SettingMsgBoxBtn.OKCancel, SettingMsgBoxImg.WARNING, OwnerWnd);

                if (confirmResult == SettingMsgBoxResult.OK)
                {

                    // OK: every pending entry, theme and player opacity included, is applied and
                    // cleared. The page is reported unmodified before RestartApp queues the
                    // shutdown.
                    if (SheetModifiedValue.Count > 0)
                    {
                        ViewMode.ApplySettings(this, SheetModifiedValue);
                        SheetModifiedValue.Clear();
                    }
                    FireValueNoModified(this, null);

                    RestartApp();
                }
                else
                {
                    // Cancel: the confirmation only appears with APPTHEME or PLAYEROPACITY
                    // pending, so this branch always runs. Those two entries are dropped and the
                    // rest are applied.
                    if (SheetModifiedValue.Count > 0)
                    {
                        SheetModifiedValue.Remove(AppSettingCategoryID.APPTHEME);
                        SheetModifiedValue.Remove(AppSettingCategoryID.PLAYEROPACITY);
                        ViewMode.ApplySettings(this, SheetModifiedValue);
                        SheetModifiedValue.Clear();

                        // Both indexes are reset from ViewMode, so the combo boxes again show the
                        // values still stored.
                        if (ViewMode.GetAppTheme())
                        {
                            ThemeIndex = 0;
                        }
                        else
                        {
                            ThemeIndex = 1;
                        }

                        if (ViewMode.GetAppPlayerOpacity())
                        {
                            PlayerOpacityIndex = 0;
                        }
                        else
                        {
                            PlayerOpacityIndex = 1;
                        }
                    }

                    FireValueNoModified(this, null);
                }

            }

            else
            {
                // No confirmation is needed: pending entries are applied and cleared if there are
                // any, and the page is reported unmodified either way.
                if (SheetModifiedValue.Count > 0)
                {
                    ViewMode.ApplySettings(this, SheetModifiedValue);
                    SheetModifiedValue.Clear();
                }
                FireValueNoModified(this, null);
            }
        }

        /// <summary>
        /// Queues the shutdown on the current thread's dispatcher instead of running it inline, so
        /// Save and the OK handling finish first. The queued steps run in order: close the settings
        /// window, call OBRINIXTool.RestartApp, then ask this process's main window to close.
        /// </summary>
        void RestartApp()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                CloseAppSettingWnd();

                OBRINIXTool.RestartApp();

                CloseCurrentApp();
            }));
        }

        /// <summary>
        /// _ownerWnd may be null, and then nothing is closed.
        /// </summary>
        void CloseAppSettingWnd()
        {
            if (null != _ownerWnd)
                _ownerWnd.Close();
        }

        /// <summary>
        /// Returns the path of the running executable as reported by Windows Forms.
        /// </summary>
        string GetObrinixProcessPath()
        {
            return System.Windows.Forms.Application.ExecutablePath;
        }

        /// <summary>
        /// CloseMainWindow only asks the main window to close; it does not end the process by
        /// itself.
        /// </summary>
        void CloseCurrentApp()
        {
            Process.GetCurrentProcess().CloseMainWindow();
        }

        /// <summary>
        /// Replaces what the defaults command set by reloading each value from ViewMode: the 3D
        /// setting, opacity, genre colours, area flags, theme and player opacity. Only the enabling
        /// branch goes through a setter that writes a Diable3DAnimation entry; the disabling setter
        /// writes none.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            if (ViewMode.GetApp3DBKDisplay())
            {
                AS_Enable3DAnimation = true;
            }
            else
            {
                AS_Disable3DAnimation = true;
            }

            // Goes through the OpacityValue setter, so when the control is loaded an OPACITYVALUE
            // entry is recorded and FireValueModified is called.
            ParareOpacityValue();

            // Pushes the stored colours and area flags to the combo boxes and check-box properties
            // only; _curColorSetting is left as it is here.
            AppGenreColorSetting colorSetting = ViewMode.GetAppRecordColorValue();
            FilterColorAccordingDB(colorSetting.genreColorDict);
            FilterType_Video = colorSetting.filterAreaValue.VideoArea;
            FilterType_Guide = colorSetting.filterAreaValue.GuideArea;
            FilterType_Schedule = colorSetting.filterAreaValue.ScheduleArea;
            FilterType_Home = colorSetting.filterAreaValue.HomeArea;
            FilterType_TV = colorSetting.filterAreaValue.TVArea;

            PrepareThemeValue();
            PreparePlayerOpacityValue();
        }

        /// <summary>
        /// Resets every value on the page to fixed defaults and marks the page modified. Nothing
        /// reaches ViewMode until Save applies the entries collected here.
        /// </summary>
        void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // 清楚所有设置缓冲, 由于全部是undo的, 故不需要特别的缓冲区
            SheetModifiedValue.Clear();

            // 关闭3D背景
            AS_Enable3DAnimation = false;
            // Assigning the enable property first records a Diable3DAnimation entry holding false;
            // this assignment then only sets the same pair again.
            AS_Disable3DAnimation = true;

            // 半透明比为90%
            OpacityValue = 90;

            // ColorSetting
            AppGenreColorSetting defaultColorSetting = new AppGenreColorSetting();
            // Builds a complete default colour table apart from _curColorSetting, so it can go to
            // the UI first and be copied afterwards.
            defaultColorSetting.genreColorDict = new Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>();
            defaultColorSetting.filterAreaValue = new FilterColorArea();

            // Steps through every integer from News to Others, so each value in that range gets
            // exactly one entry. Music gets Crimson, Movies Green, Drama Blue, Documentary
            // Purpulish_red and Animation Yellow; every other value gets Lucent.
            for (AppSettingEPGHighColorEnum initializeEnum = AppSettingEPGHighColorEnum.News; initializeEnum <= AppSettingEPGHighColorEnum.Others; initializeEnum++)
            {
                switch (initializeEnum)
                {
                    case AppSettingEPGHighColorEnum.Music:
                        defaultColorSetting.genreColorDict.Add(initializeEnum, AppSettingGenerColorEnum.Crimson); break;
                    case AppSettingEPGHighColorEnum.Movies:
                        defaultColorSetting.genreColorDict.Add(initializeEnum, AppSettingGenerColorEnum.Green); break;
                    case AppSettingEPGHighColorEnum.Drama:
                        defaultColorSetting.genreColorDict.Add(initializeEnum, AppSettingGenerColorEnum.Blue); break;
                    case AppSettingEPGHighColorEnum.Documentary:
                        defaultColorSetting.genreColorDict.Add(initializeEnum, AppSettingGenerColorEnum.Purpulish_red); break;
                    case AppSettingEPGHighColorEnum.Animation:
                        defaultColorSetting.genreColorDict.Add(initializeEnum, AppSettingGenerColorEnum.Yellow); break;
                    default:
                        defaultColorSetting.genreColorDict.Add(initializeEnum, AppSettingGenerColorEnum.Lucent); break;
                }
            }

            // Default area flags: Guide, Home and TV are on; Video and Schedule are off.
            defaultColorSetting.filterAreaValue.VideoArea = false;
            defaultColorSetting.filterAreaValue.GuideArea = true;
            defaultColorSetting.filterAreaValue.ScheduleArea = false;
            defaultColorSetting.filterAreaValue.HomeArea = true;
            defaultColorSetting.filterAreaValue.TVArea = true;

            // Pushes the defaults to the combo boxes and check-box properties before
            // _curColorSetting is refilled below.
            FilterColorAccordingDB(defaultColorSetting.genreColorDict);
            FilterType_Video = defaultColorSetting.filterAreaValue.VideoArea;
            FilterType_Guide = defaultColorSetting.filterAreaValue.GuideArea;
            FilterType_Schedule = defaultColorSetting.filterAreaValue.ScheduleArea;
            FilterType_Home = defaultColorSetting.filterAreaValue.HomeArea;
            FilterType_TV = defaultColorSetting.filterAreaValue.TVArea;

            // Clearing first lets the copy below use Add without duplicate-key exceptions.
            _curColorSetting.genreColorDict.Clear();
            // UI赋值后, 会mark modfied. 这里重新恢复为Undo状态
            foreach (var item in defaultColorSetting.genreColorDict)
            {
                _curColorSetting.genreColorDict.Add(item.Key, item.Value);
            }

            _curColorSetting.filterAreaValue.VideoArea = defaultColorSetting.filterAreaValue.VideoArea;
            _curColorSetting.filterAreaValue.GuideArea = defaultColorSetting.filterAreaValue.GuideArea;
            _curColorSetting.filterAreaValue.ScheduleArea = defaultColorSetting.filterAreaValue.ScheduleArea;
            _curColorSetting.filterAreaValue.HomeArea = defaultColorSetting.filterAreaValue.HomeArea;
            _curColorSetting.filterAreaValue.TVArea = defaultColorSetting.filterAreaValue.TVArea;

            // Calls Add without a prior Remove and relies on the Clear at the top of this handler;
            // none of the earlier steps in this handler writes FILTER_AREA directly. The entry
            // holds _curColorSetting, which carries the default colours as well as the area flags.
            SheetModifiedValue.Add(AppSettingCategoryID.FILTER_AREA, _curColorSetting);

            // Index 1 is the mapping for a false theme flag and a false player-opacity flag.
            ThemeIndex = 1;
            PlayerOpacityIndex = 1;
            FireValueModified(this, null);
        }

        /// <summary>
        /// The defaults command is always available.
        /// </summary>
        void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Loads everything the page shows. The enable flags come from the device manager's
        /// IsEnabledGlobalFunc, followed by the 3D, colour and opacity values. The combo-box
        /// SelectionChanged handlers are attached before the theme and player-opacity indexes are
        /// set. Each call attaches another pair of handlers, because += does not check for an
        /// existing subscription.
        /// </summary>
        public override void PrepareData()
        {
            //初始化Enable
            IsEnabledGlobalFunc isEnabledGlobalFunc = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;
            FilterEnable_Home = isEnabledGlobalFunc.home;
            FilterEnable_Video = isEnabledGlobalFunc.video;
            FilterEnable_Guide = isEnabledGlobalFunc.guide;
            FilterEnable_Schedule = isEnabledGlobalFunc.schedule;
            FilterEnable_TV = isEnabledGlobalFunc.tv;

            Prepare3DBackGroundData();    // 初始化"禁用全部动画效果"

            PrepareColorValue();

            ParareOpacityValue();

            // 为初始化记录,收集datacontext的变化
            ASVideoSetting setting = _control as ASVideoSetting;
            if (setting != null)
            {
                setting.IsDataPreparingChanged = false;
                setting.ThemeComboBox.SelectionChanged += new SelectionChangedEventHandler(ThemeComboBox_SelectionChanged);
                setting.PlayerOpacityComboBox.SelectionChanged += new SelectionChangedEventHandler(PlayerOpacityComboBox_SelectionChanged);
            }

            // Any SelectionChanged raised while the control is not yet loaded returns early in
            // those handlers, so setting the initial indexes records no APPTHEME or PLAYEROPACITY
            // entry.
            PrepareThemeValue();

            PreparePlayerOpacityValue();
        }


        /// <summary>
        /// Setting 50 stores it, clears the flag and writes OpacityValueStr = "50%". That setter
        /// finds the flag cleared, sets it back to true and does not write back.
        /// opacityValueChanged then records the fraction, and the change is reported. If the flag
        /// is already false because OpacityValueStr started the update, only the flag is reset
        /// before recording.
        /// </summary>
        public int OpacityValue
        {
            get
            {
                return _opacityValue;
            }
            set
            {
                _opacityValue = value;

                if (isShouldChangeProperty)
                {
                    isShouldChangeProperty = false;
                    OpacityValueStr = converOpacityToStr(_opacityValue);
                }
                else
                {
                    isShouldChangeProperty = true;
                }
                opacityValueChanged(_opacityValue);
                OnPropertyChanged("OpacityValue");

            }
        }

        /// <summary>
        /// Appends "%" when the text has none, so "75" is stored as "75%". When this setter starts
        /// the update, it parses the text to 75 and assigns OpacityValue with the flag cleared.
        /// OpacityValue then resets the flag and does not write the text back.
        /// </summary>
        public string OpacityValueStr
        {
            get
            {
                return _opacityValueStr;
            }
            set
            {
                _opacityValueStr = value;
                if (!_opacityValueStr.Contains('%'))
                {
                    _opacityValueStr = _opacityValueStr + "%";
                }

                if (isShouldChangeProperty)
                {
                    int newOpacityValue = converOpacityToInt(_opacityValueStr);
                    isShouldChangeProperty = false;
                    OpacityValue = newOpacityValue;
                }
                else
                {
                    isShouldChangeProperty = true;
                }
                OnPropertyChanged("OpacityValueStr");
            }
        }

        private string converOpacityToStr(int opacity)
        {
            return opacity.ToString() + "%";
        }

        /// <summary>
        /// Takes the digits before the first '%': "75%" has '%' at index 2, so Remove(2) leaves
        /// "75", giving 75. Text without '%' gets one appended first, and null or empty input gives
        /// 90. Convert.ToInt32 throws FormatException when the text before '%' is not an integer,
        /// for example "7a%".
        /// </summary>
        private int converOpacityToInt(string opacity)
        {
            int result = 90;
            string tempStr = opacity;
            if (!string.IsNullOrEmpty(opacity))
            {
                if (!opacity.Contains('%'))
                {
                    tempStr = tempStr + "%";
                }
                int startIndex = tempStr.IndexOf('%');
                result = Convert.ToInt32(tempStr.Remove(startIndex));
            }
            return result;
        }

        /// <summary>
        /// Records the opacity as a fraction under OPACITYVALUE and reports it through
        /// FireValueModified. It returns early only when the control exists and is not yet loaded;
        /// while _control is still null, the value is recorded.
        /// </summary>
        private void opacityValueChanged(int opacityvalue)
        {
            ASVideoSetting setting = _control as ASVideoSetting;
            if (setting != null && !setting.IsLoaded)
            { return; }

            AppOpacityValue double_opacityvalue = new AppOpacityValue();
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.OPACITYVALUE))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.OPACITYVALUE);
            }
            double_opacityvalue = FormatOpacityIntToDouble(opacityvalue);
            SheetModifiedValue.Add(AppSettingCategoryID.OPACITYVALUE, double_opacityvalue);

            FireValueModified(this, double_opacityvalue);
        }

        /// <summary>
        /// Copies a category-to-flag dictionary into the ContentType_* properties. Null or empty
        /// input changes nothing, and categories outside the thirteen cases are skipped.
        /// </summary>
        private void UpdateContentSortUISourceValue(Dictionary<ContentSort, bool> displaySource)
        {
            if (displaySource == null || displaySource.Count.Equals(0))
            { return; }

            foreach (var item in displaySource)
            {
                switch (item.Key)
                {
                    case ContentSort.NEWS: ContentType_News = item.Value; break;
                    case ContentSort.SPORTS: ContentType_Sports = item.Value; break;
                    case ContentSort.INFORMATION: ContentType_Information = item.Value; break;
                    case ContentSort.DRAMA: ContentType_Drama = item.Value; break;
                    case ContentSort.MUSIC: ContentType_Music = item.Value; break;
                    case ContentSort.VARIETY: ContentType_Variety = item.Value; break;
                    case ContentSort.MOVIES: ContentType_Movies = item.Value; break;
                    case ContentSort.ANIMATION: ContentType_Animation = item.Value; break;
                    case ContentSort.DOCUMENTARY: ContentType_Documentary = item.Value; break;
                    case ContentSort.THEATRE: ContentType_Theatre = item.Value; break;
                    case ContentSort.HOBBY: ContentType_Hobby = item.Value; break;
                    case ContentSort.OTHER: ContentType_Others = item.Value; break;
                    case ContentSort.WELFARE: ContentType_Welfare = item.Value; break;
                }
            }
        }

        /// <summary>
        /// Check-box state for one content-sort category; the matching command handler reads the
        /// backing field when it records the change.
        /// </summary>
        public bool ContentType_News
        {
            get
            {
                return _contentType_News;
            }

            set
            {
                _contentType_News = value;
                OnPropertyChanged("ContentType_News");
            }
        }

        public bool ContentType_Sports
        {
            get
            {
                return _contentType_Sports;
            }

            set
            {
                _contentType_Sports = value;
                OnPropertyChanged("ContentType_Sports");
            }
        }

        public bool ContentType_Information
        {
            get
            {
                return _contentType_Information;
            }

            set
            {
                _contentType_Information = value;
                OnPropertyChanged("ContentType_Information");
            }
        }

        public bool ContentType_Drama
        {
            get
            {
                return _contentType_Drama;
            }

            set
            {
                _contentType_Drama = value;
                OnPropertyChanged("ContentType_Drama");
            }
        }

        public bool ContentType_Music
        {
            get
            {
                return _contentType_Music;
            }

            set
            {
                _contentType_Music = value;
                OnPropertyChanged("ContentType_Music");
            }
        }

        public bool ContentType_Variety
        {
            get
            {
                return _contentType_Variety;
            }

            set
            {
                _contentType_Variety = value;
                OnPropertyChanged("ContentType_Variety");
            }
        }

        public bool ContentType_Movies
        {
            get
            {
                return _contentType_Movies;
            }

            set
            {
                _contentType_Movies = value;
                OnPropertyChanged("ContentType_Movies");
            }
        }

        public bool ContentType_Animation
        {
            get
            {
                return _contentType_Animation;
            }

            set
            {
                _contentType_Animation = value;
                OnPropertyChanged("ContentType_Animation");
            }
        }

        public bool ContentType_Documentary
        {
            get
            {
                return _contentType_Documentary;
            }

            set
            {
                _contentType_Documentary = value;
                OnPropertyChanged("ContentType_Documentary");
            }
        }

        public bool ContentType_Theatre
        {
            get
            {
                return _contentType_Theatre;
            }

            set
            {
                _contentType_Theatre = value;
                OnPropertyChanged("ContentType_Theatre");
            }
        }

        public bool ContentType_Hobby
        {
            get
            {
                return _contentType_Hobby;
            }

            set
            {
                _contentType_Hobby = value;
                OnPropertyChanged("ContentType_Hobby");
            }
        }

        public bool ContentType_Welfare
        {
            get
            {
                return _contentType_Welfare;
            }

            set
            {
                _contentType_Welfare = value;
                OnPropertyChanged("ContentType_Welfare");
            }
        }

        public bool ContentType_Others
        {
            get
            {
                return _contentType_Others;
            }

            set
            {
                _contentType_Others = value;
                OnPropertyChanged("ContentType_Others");
            }
        }

        /// <summary>
        /// Keeps the disable flag opposite and records the enable flag under the Diable3DAnimation
        /// key, so setting true stores true. Only this property's name is passed to
        /// OnPropertyChanged, although both backing fields change.
        /// </summary>
        public bool AS_Enable3DAnimation
        {
            get { return _as_Enable_3DAnimation; }
            set
            {
                _as_Enable_3DAnimation = value;
                _as_Disable3DAnimation = !_as_Enable_3DAnimation;

                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.Diable3DAnimation))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.Diable3DAnimation);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.Diable3DAnimation, _as_Enable_3DAnimation);
                OnPropertyChanged("AS_Enable3DAnimation");
            }
        }

        /// <summary>
        /// Stores and notifies only; the APPTHEME entry is written by
        /// ThemeComboBox_SelectionChanged, not by this setter.
        /// </summary>
        public int ThemeIndex
        {
            get { return _themeIndex; }
            set
            {
                _themeIndex = value;
                OnPropertyChanged("ThemeIndex");
            }
        }

        public int PlayerOpacityIndex
        {
            get { return _playerOpacityIndex; }
            set
            {
                _playerOpacityIndex = value;
                OnPropertyChanged("PlayerOpacityIndex");
            }
        }

        /// <summary>
        /// Flips the enable field as well, but records nothing in SheetModifiedValue and passes
        /// only its own name to OnPropertyChanged.
        /// </summary>
        public bool AS_Disable3DAnimation
        {
            get { return _as_Disable3DAnimation; }
            set
            {
                _as_Disable3DAnimation = value;
                _as_Enable_3DAnimation = !_as_Disable3DAnimation;
                OnPropertyChanged("AS_Disable3DAnimation");
            }
        }

        /// <summary>
        /// Rebuilt from resources on every read: when the "%s" placeholder is present, it is
        /// replaced with the APP_NAME resource text. A value passed to the setter is therefore
        /// replaced on the next read.
        /// </summary>
        public string GeneralDisable3DRadioContent
        {
            get
            {
                _generalDisable3DRadioContent = GetString.GetResourceFromResourceDictionary("D_SET_APP_01_15");
                string appName = GetString.GetResourceFromResourceDictionary("APP_NAME");
                if (_generalDisable3DRadioContent.Contains("%s"))
                {
                    _generalDisable3DRadioContent = _generalDisable3DRadioContent.Replace("%s", appName);
                }
                return _generalDisable3DRadioContent;
            }
            set { _generalDisable3DRadioContent = value; }
        }

        /// <summary>
        /// Built the same way as GeneralDisable3DRadioContent, from a different resource key.
        /// </summary>
        public string GeneralBackgroundEffectText
        {
            get
            {
                _generalBackgroundEffectText = GetString.GetResourceFromResourceDictionary("D_SET_APP_01_13");
                string appName = GetString.GetResourceFromResourceDictionary("APP_NAME");
                if (_generalBackgroundEffectText.Contains("%s"))
                {
                    _generalBackgroundEffectText = _generalBackgroundEffectText.Replace("%s", appName);
                }
                return _generalBackgroundEffectText;
            }
            set { _generalBackgroundEffectText = value; }
        }

        public int MiniSizeComboBoxIndex
        {
            get { return _miniSizeComboBoxIndex; }
            set
            {
                _miniSizeComboBoxIndex = value;
                OnPropertyChanged("MiniSizeComboBoxIndex");
            }
        }

        #region AS_Video_News_CBCommand

        /// <summary>
        /// Command, parameter and binding for the News content-sort check box; the handler records
        /// the current _contentType_News value.
        /// </summary>
        public RoutedCommand AS_Video_News_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_News_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_News_CBCmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Sets the category before UpdateContentSortDictValue, which reads _updateCheckBoxEnum.
        /// Swapping the two lines would record the value under whichever category was handled
        /// before.
        /// </summary>
        void AS_Video_News_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.NEWS;
            UpdateContentSortDictValue(_contentType_News);
            FireValueModified(this, null);
        }

        void AS_Video_News_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Sports_CBCommand

        public RoutedCommand AS_Video_Sports_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Sports_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Sports_CBCmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Same sequence as News: set the category, record the backing field, mark the page
        /// modified.
        /// </summary>
        void AS_Video_Sports_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.SPORTS;
            UpdateContentSortDictValue(_contentType_Sports);
            FireValueModified(this, null);
        }

        void AS_Video_Sports_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Information_CBCommand

        public RoutedCommand AS_Video_Information_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Information_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Information_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Information_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.INFORMATION;
            UpdateContentSortDictValue(_contentType_Information);
            FireValueModified(this, null);
        }

        void AS_Video_Information_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Drama_CBCommand

        public RoutedCommand AS_Video_Drama_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Drama_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Drama_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Drama_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.DRAMA;
            UpdateContentSortDictValue(_contentType_Drama);
            FireValueModified(this, null);
        }

        void AS_Video_Drama_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Music_CBCommand

        public RoutedCommand AS_Video_Music_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Music_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Music_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Music_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.MUSIC;
            UpdateContentSortDictValue(_contentType_Music);
            FireValueModified(this, null);
        }

        void AS_Video_Music_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Variety_CBCommand

        public RoutedCommand AS_Video_Variety_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Variety_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Variety_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Variety_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.VARIETY;
            UpdateContentSortDictValue(_contentType_Variety);
            FireValueModified(this, null);
        }

        void AS_Video_Variety_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Movies_CBCommand

        public RoutedCommand AS_Video_Movies_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Movies_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Movies_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Movies_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.MOVIES;
            UpdateContentSortDictValue(_contentType_Movies);
            FireValueModified(this, null);
        }

        void AS_Video_Movies_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Animation_CBCommand

        public RoutedCommand AS_Video_Animation_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Animation_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Animation_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Animation_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.ANIMATION;
            UpdateContentSortDictValue(_contentType_Animation);
            FireValueModified(this, null);
        }

        void AS_Video_Animation_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Documentary_CBCommand

        public RoutedCommand AS_Video_Documentary_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Documentary_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Documentary_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Documentary_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.DOCUMENTARY;
            UpdateContentSortDictValue(_contentType_Documentary);
            FireValueModified(this, null);
        }

        void AS_Video_Documentary_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Theatre_CBCommand

        public RoutedCommand AS_Video_Theatre_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Theatre_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Theatre_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Theatre_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.THEATRE;
            UpdateContentSortDictValue(_contentType_Theatre);
            FireValueModified(this, null);
        }

        void AS_Video_Theatre_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Hobby_CBCommand

        public RoutedCommand AS_Video_Hobby_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Hobby_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Hobby_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Hobby_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.HOBBY;
            UpdateContentSortDictValue(_contentType_Hobby);
            FireValueModified(this, null);
        }

        void AS_Video_Hobby_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Welfare_CBCommand

        public RoutedCommand AS_Video_Welfare_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Welfare_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Welfare_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Welfare_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _updateCheckBoxEnum = ContentSort.WELFARE;
            UpdateContentSortDictValue(_contentType_Welfare);
            FireValueModified(this, null);
        }

        void AS_Video_Welfare_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Video_Others_CBCommand

        public RoutedCommand AS_Video_Others_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_Others_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_Others_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Video_Others_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The enum value here is OTHER, singular, matching the case in
            // UpdateContentSortUISourceValue that feeds ContentType_Others.
            _updateCheckBoxEnum = ContentSort.OTHER;
            UpdateContentSortDictValue(_contentType_Others);
            FireValueModified(this, null);
        }

        void AS_Video_Others_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Enable3DAnimation_Radio_Command

        public RoutedCommand AS_Enable3DAnimation_Radio_Command
        {
            get;
            set;
        }

        CommandMessageArgs AS_Enable3DAnimation_Radio_CommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Enable3DAnimation_Radio_CmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Only marks the page modified; the pending Diable3DAnimation value comes from the
        /// AS_Enable3DAnimation setter, not from this handler.
        /// </summary>
        void AS_Enable3D_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FireValueModified(this, null);
        }

        void AS_Enable3D_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Disable3DAnimation_Radio_Command

        public RoutedCommand AS_Disable3DAnimation_Radio_Command
        {
            get;
            set;
        }

        CommandMessageArgs AS_Disable3DAnimation_Radio_CommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Disable3DAnimation_Radio_CmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Marks the page modified without writing SheetModifiedValue; the AS_Disable3DAnimation
        /// setter records nothing either.
        /// </summary>
        void AS_Disable3D_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FireValueModified(this, null);
        }

        void AS_Disable3D_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        /// <summary>
        /// Setting this property only stores and notifies. The change is recorded when the check
        /// box's command handler calls FillColorAreaValue, so assignments made by the load and
        /// defaults code write no FILTER_AREA entry through this path.
        /// </summary>
        public bool FilterType_Video
        {
            get { return _filterType_Video; }
            set
            {
                _filterType_Video = value;
                OnPropertyChanged("FilterType_Video");
            }
        }


        #region AS_Video_CBCommand

        public RoutedCommand AS_Video_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Video_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Video_CBCmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Records the value FilterType_Video holds at the moment the command runs, then marks the
        /// page modified.
        /// </summary>
        void AS_Video_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FillColorAreaValue(ColorAreaCheckEnum.Video, FilterType_Video);
            FireValueModified(this, null);
        }

        void AS_Video_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        public bool FilterType_Guide
        {
            get { return _filterType_Guide; }
            set
            {
                _filterType_Guide = value;
                OnPropertyChanged("FilterType_Guide");
            }
        }


        #region AS_Guide_CBCommand

        public RoutedCommand AS_Guide_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Guide_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Guide_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Guide_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same flow as the Video area, writing GuideArea.
            FillColorAreaValue(ColorAreaCheckEnum.Guide, FilterType_Guide);
            FireValueModified(this, null);
        }

        void AS_Guide_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        public bool FilterType_Schedule
        {
            get { return _filterType_Schedule; }
            set
            {
                _filterType_Schedule = value;
                OnPropertyChanged("FilterType_Schedule");
            }
        }


        #region AS_Schedule_CBCommand

        public RoutedCommand AS_Schedule_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Schedule_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Schedule_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Schedule_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same flow, writing ScheduleArea.
            FillColorAreaValue(ColorAreaCheckEnum.Schedule, FilterType_Schedule);
            FireValueModified(this, null);
        }

        void AS_Schedule_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        public bool FilterType_Home
        {
            get { return _filterType_Home; }
            set
            {
                _filterType_Home = value;
                OnPropertyChanged("FilterType_Home");
            }
        }


        #region AS_Home_CBCommand

        public RoutedCommand AS_Home_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_Home_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_Home_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_Home_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same flow, writing HomeArea.
            FillColorAreaValue(ColorAreaCheckEnum.Home, FilterType_Home);
            FireValueModified(this, null);
        }

        void AS_Home_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        public bool FilterType_TV
        {
            get { return _filterType_TV; }
            set
            {
                _filterType_TV = value;
                OnPropertyChanged("FilterType_TV");
            }
        }

        #region AS_TV_CBCommand

        public RoutedCommand AS_TV_CBCommand
        {
            get;
            set;
        }

        CommandMessageArgs AS_TV_CBCommandParam
        {
            get;
            set;
        }

        public CommandBinding AS_TV_CBCmdBinding
        {
            get;
            private set;
        }
        void AS_TV_CBCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Tv in ColorAreaCheckEnum maps to the TVArea member of FilterColorArea.
            FillColorAreaValue(ColorAreaCheckEnum.Tv, FilterType_TV);
            FireValueModified(this, null);
        }

        void AS_TV_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_WhiteTheme_Radio_Command

        public RoutedCommand AS_WhiteTheme_Radio_Command
        {
            get;
            set;
        }

        public CommandBinding AS_WhiteTheme_Radio_CmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Only marks the page modified; theme choices are recorded by
        /// ThemeComboBox_SelectionChanged.
        /// </summary>
        void AS_WhiteTheme_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FireValueModified(this, null);
        }

        void AS_WhiteTheme_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_BlackTheme_Radio_Command

        public RoutedCommand AS_BlackTheme_Radio_Command
        {
            get;
            set;
        }

        public CommandBinding AS_BlackTheme_Radio_CmdBinding
        {
            get;
            private set;
        }
        /// <summary>
        /// Only marks the page modified, like the white-theme handler.
        /// </summary>
        void AS_BlackTheme_Radio_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FireValueModified(this, null);
        }

        void AS_BlackTheme_Radio_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        /// <summary>
        /// Records the newly selected theme under APPTHEME only once the control is loaded, so
        /// selections made while the page is being prepared do not count as edits.
        /// FireValueModified receives the theme object.
        /// </summary>
        void ThemeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ASVideoSetting setting = _control as ASVideoSetting;
            if (setting != null && !setting.IsLoaded)
            { return; }

            ApplicationTheme applicationTheme = new ApplicationTheme();
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.APPTHEME))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.APPTHEME);
            }
            applicationTheme = ThemeSelectedItemToEnum(e);
            SheetModifiedValue.Add(AppSettingCategoryID.APPTHEME, applicationTheme);

            FireValueModified(this, applicationTheme);
        }

        /// <summary>
        /// Reads the first added item and expects at least one; indexing an empty AddedItems
        /// throws. If the item is not a ComboBoxItem or its text matches neither default text, the
        /// result is a freshly constructed ApplicationTheme with ThemeMode left as the constructor
        /// set it.
        /// </summary>
        ApplicationTheme ThemeSelectedItemToEnum(SelectionChangedEventArgs e)
        {
            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            ApplicationTheme theme = new ApplicationTheme();
            if (item != null)
            {
                if (item.Content.ToString() == _defaultThemeText[0])
                {
                    theme.ThemeMode = ApplicationThemeMode.NULL;
                }
                else if (item.Content.ToString() == _defaultThemeText[1])
                {
                    theme.ThemeMode = ApplicationThemeMode.DARK;
                }
            }
            return theme;
        }

        /// <summary>
        /// Same pattern as the theme handler, recording the choice under PLAYEROPACITY.
        /// </summary>
        void PlayerOpacityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ASVideoSetting setting = _control as ASVideoSetting;
            if (setting != null && !setting.IsLoaded)
            { return; }

            ApplicationPlayerOpacity applicationPlayerOpacity = new ApplicationPlayerOpacity();
            if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.PLAYEROPACITY))
            {
                SheetModifiedValue.Remove(AppSettingCategoryID.PLAYEROPACITY);
            }
            applicationPlayerOpacity = PlayerOpacitySelectedItemToEnum(e);
            SheetModifiedValue.Add(AppSettingCategoryID.PLAYEROPACITY, applicationPlayerOpacity);

            FireValueModified(this, applicationPlayerOpacity);
        }

        /// <summary>
        /// Same lookup as ThemeSelectedItemToEnum against _defaultPlayerOpacityText; an unmatched
        /// item leaves PlayerOpacityMode as the constructor set it.
        /// </summary>
        ApplicationPlayerOpacity PlayerOpacitySelectedItemToEnum(SelectionChangedEventArgs e)
        {
            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            ApplicationPlayerOpacity playerOpacity = new ApplicationPlayerOpacity();
            if (item != null)
            {
                if (item.Content.ToString() == _defaultPlayerOpacityText[0])
                {
                    playerOpacity.PlayerOpacityMode = ApplicationPlayerOpacityMode.NONE;
                }
                else if (item.Content.ToString() == _defaultPlayerOpacityText[1])
                {
                    playerOpacity.PlayerOpacityMode = ApplicationPlayerOpacityMode.NORMAL;
                }
            }
            return playerOpacity;
        }

        /// <summary>
        /// Availability flags for the five filter-area check boxes, filled by each PrepareData call
        /// from IsEnabledGlobalFunc. They are separate from the checked states in the _filterType_*
        /// fields.
        /// </summary>
        private bool _filterEnable_Home = false;
        private bool _filterEnable_Video = false;
        private bool _filterEnable_Guide = false;
        private bool _filterEnable_Schedule = false;
        private bool _filterEnable_TV = false;
        /// <summary>
        /// These setters store and notify only; none of them writes SheetModifiedValue.
        /// </summary>
        public bool FilterEnable_Home
        {
            get { return _filterEnable_Home; }
            set
            {
                _filterEnable_Home = value;
                OnPropertyChanged("FilterEnable_Home");
            }
        }
        public bool FilterEnable_Video
        {
            get { return _filterEnable_Video; }
            set
            {
                _filterEnable_Video = value;
                OnPropertyChanged("FilterEnable_Video");
            }
        }
        public bool FilterEnable_Guide
        {
            get { return _filterEnable_Guide; }
            set
            {
                _filterEnable_Guide = value;
                OnPropertyChanged("FilterEnable_Guide");
            }
        }
        public bool FilterEnable_Schedule
        {
            get { return _filterEnable_Schedule; }
            set
            {
                _filterEnable_Schedule = value;
                OnPropertyChanged("FilterEnable_Schedule");
            }
        }
        public bool FilterEnable_TV
        {
            get { return _filterEnable_TV; }
            set
            {
                _filterEnable_TV = value;
                OnPropertyChanged("FilterEnable_TV");
            }
        }
    }
}
