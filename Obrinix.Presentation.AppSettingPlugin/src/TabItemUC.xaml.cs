/*
 * Code-behind for a WPF user control that edits one saved program-search condition: AND/OR keyword
 * text, excluded words, genre, time zone, time length, broadcast, record type, video, audio and
 * weekday filters. Assigning CurrentTabSearchInfo pushes the stored condition into bound
 * properties and list-box selections through RefreshUIData and the Display* methods.
 * CombinationData reads the controls back through the Find* methods and writes the result into
 * that same object. Most multi-select lists follow one pattern: item 0 is an "all" header with a
 * tri-state check box (true for all, false for none, null for a partial choice), stored as a
 * single sentinel value, an empty list, or the chosen values. Edits are reported through
 * UIPropertyChanged, which IsDataPrepared silences while data is being loaded, and the enabled
 * state of the audio/video filters follows the device manager's main device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;       // EnumerableExtension.FindMatched
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    ///     TabItemUC.xaml 的交互逻辑
    /// </summary>
    public partial class TabItemUC : UserControl, INotifyPropertyChanged
    {
        #region C_TEXTMAXINPUT

        /// <summary>
        /// Largest number of non-space characters an exclusion box may keep. ExceptTB_TextChanged
        /// counts characters with getTextBoxStringRealLength and cuts the text back once this limit
        /// is passed, so spaces never count toward the 20.
        /// </summary>
        private const int C_TEXTMAXINPUT = 20;

        #endregion

        #region private field

        /// <summary>
        /// Condition currently shown. RefreshUIData reads it and CombinationData writes into it, so
        /// both need it assigned first. A null value makes RefreshUIData throw a
        /// NullReferenceException on its first member access.
        /// </summary>
        private AppSetMySearchSearchInfo _currentTabSearchInfo;
        private PlayTime _currentTabTimeLength;
        /// <summary>
        /// While true, NoticeUIValueChanged raises nothing and the text-change handlers skip their
        /// comparisons, so values pushed in by a refresh are not reported as user edits. It is
        /// public, so outside code can also hold reporting off around its own updates, but it must
        /// set it back to false afterwards.
        /// </summary>
        public bool IsDataPrepared = false;

        #endregion

        #region CurrentTabSearchInfo

        public AppSetMySearchSearchInfo CurrentTabSearchInfo
        {
            get { return _currentTabSearchInfo; }
            set
            {
                // Only the reference is stored, so CombinationData later writes the edited values
                // straight into the caller's instance rather than into a private copy.
                _currentTabSearchInfo = value;

                // Held true for the whole refresh, so every bound setter and selection handler
                // triggered by RefreshUIData skips NoticeUIValueChanged. RefreshUIData sets and
                // clears the flag itself too, so it is already false by the time the setter clears
                // it.
                IsDataPrepared = true;
                RefreshUIData();
                IsDataPrepared = false;
            }
        }

        #endregion

        #region CurrentTabTimeLength

        public PlayTime CurrentTabTimeLength
        {
            get { return _currentTabTimeLength; }
            set { _currentTabTimeLength = value; }
        }

        #endregion

        #region SearchTDChannelList

        /// <summary>
        /// The setter copies the given items into the private read-only list instead of keeping the
        /// caller's list, so the getter always returns the same list instance. A null value throws
        /// at the foreach after the list has already been cleared, leaving it empty.
        /// </summary>
        public List<ChannelItem> SearchTDChannelList
        {
            get { return searchTDChannelList; }
            set
            {
                searchTDChannelList.Clear();

                foreach (ChannelItem channelItem in value)
                    searchTDChannelList.Add(channelItem);
            }
        }

        #endregion

        #region SearchBSChannelList

        /// <summary>
        /// Same copy-in behaviour as SearchTDChannelList, applied to the BS list. Later changes to
        /// the list passed in are not seen here.
        /// </summary>
        public List<ChannelItem> SearchBSChannelList
        {
            get { return searchBSChannelList; }
            set
            {
                searchBSChannelList.Clear();

                foreach (ChannelItem channelItem in value)
                    searchBSChannelList.Add(channelItem);
            }
        }

        #endregion

        #region SearchCSChannelList

        /// <summary>
        /// Same copy-in behaviour as SearchTDChannelList, applied to the CS list; the getter hands
        /// out the live internal list, so callers that modify it change this control's state.
        /// </summary>
        public List<ChannelItem> SearchCSChannelList
        {
            get { return searchCSChannelList; }
            set
            {
                searchCSChannelList.Clear();

                foreach (ChannelItem channelItem in value)
                    searchCSChannelList.Add(channelItem);
            }
        }

        #endregion

        #region Prepare UI Date

        /// <summary>
        /// Pushes every part of _currentTabSearchInfo into the bound properties and list
        /// selections. The condition and all of its lists must be non-null. The OR and exclusion
        /// strings are only shown when their lists hold exactly 10 and 18 entries; any other length
        /// leaves those text boxes with whatever they showed before.
        /// </summary>
        private void RefreshUIData()
        {
            // Set here as well as in the property setter, so a direct call stays silent too. This
            // matters because the Display* methods change list selections, which raise the
            // SelectionChanged handlers, and those would otherwise report each change as an edit.
            IsDataPrepared = true;

            // Base
            BAndLogicRBChecked = _currentTabSearchInfo.IsAndLogic;
            // The two radio flags are set as complements. Reading them back through their getters,
            // as the bindings do after the change notification, also enables the AND box or the
            // ten OR boxes.
            BOrLogicRBChecked = !_currentTabSearchInfo.IsAndLogic;

            AndLogicString = _currentTabSearchInfo.AndLogicString;
            // Exactly 10 entries are required because the ten OR boxes are filled by fixed index.
            // CombinationData always writes back 10, so a condition saved through this control
            // passes the check the next time it is shown.
            if (_currentTabSearchInfo.OrLogicString.Count == 10)
            {
                OrFirstLogicString = _currentTabSearchInfo.OrLogicString[0];
                OrSecondLogicString = _currentTabSearchInfo.OrLogicString[1];
                OrThirdLogicSring = _currentTabSearchInfo.OrLogicString[2];
                OrFourthLogicString = _currentTabSearchInfo.OrLogicString[3];
                OrFifthLogicString = _currentTabSearchInfo.OrLogicString[4];
                OrSixthLogicString = _currentTabSearchInfo.OrLogicString[5];
                OrSeventhLogicString = _currentTabSearchInfo.OrLogicString[6];
                OrEighthLogicString = _currentTabSearchInfo.OrLogicString[7];
                OrNinthLogicString = _currentTabSearchInfo.OrLogicString[8];
                OrTenthLogicString = _currentTabSearchInfo.OrLogicString[9];
            }

            // CB Init
            DisplayContentType();

            DisplayTimeZone();

            // DisplayTimeLength reads CurrentTabTimeLengthList, not the search info. That list
            // therefore has to be assigned before CurrentTabSearchInfo if the length selection
            // should match the condition being shown.
            DisplayTimeLength();

            DisplayBroadcast();
            // The combo index is set from the stored SettingRecordType before the record-type list
            // is drawn. An enum value other than Auto, Manual or Batch shows as index 0, which
            // CombinationData then saves back as Auto.
            RecordTypeCBSelectIndex = ConvertRecordTypeEnum2ComboIndex(_currentTabSearchInfo.RecordType);
            DisplayRecordType2();

            DisplayAudioType();
            DisplayVideoType();

            // The device manager is fetched from the factory on every refresh.
            // UpdateAudioVideoIsEnabled accepts a null manager, but the event subscription below
            // dereferences it, so a null manager throws there.
            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            UpdateAudioVideoIsEnabled(deviceManager);

            // This keeps AudioVideoIsEnabled in step with later changes of main device, using the
            // same rule as above. The handler is removed before it is added, so a refresh does
            // not subscribe it twice.
            deviceManager.MainDeviceChangedEvent -= DeviceManager_MainDeviceChangedEvent;
            deviceManager.MainDeviceChangedEvent += DeviceManager_MainDeviceChangedEvent;

            // All seven day flags are cleared first so a day missing from the stored list ends
            // unchecked. Each listed day then checks its own box; a day listed twice only sets the
            // same flag twice, and an empty list leaves every day unchecked.
            CheckOFFAllCheckBoxState();
            foreach (AppMSDisplayDay dayOfWeek in _currentTabSearchInfo.DayOfWeek)
                updateDayCheckBoxState(dayOfWeek);


            // Exactly 18 entries are needed for the fixed-index fill of the exclusion boxes.
            // CombinationData writes 18, so a round trip through this control keeps the count.
            if (_currentTabSearchInfo.ExceptString.Count == 18)
            {
                ExceptTBFirstString = _currentTabSearchInfo.ExceptString[0];
                ExceptTBSecondString = _currentTabSearchInfo.ExceptString[1];
                ExceptTBThirdString = _currentTabSearchInfo.ExceptString[2];
                ExceptTBFourString = _currentTabSearchInfo.ExceptString[3];
                ExceptTBFiveString = _currentTabSearchInfo.ExceptString[4];
                ExceptTBSixString = _currentTabSearchInfo.ExceptString[5];
                ExceptTBSevenString = _currentTabSearchInfo.ExceptString[6];
                ExceptTBEightString = _currentTabSearchInfo.ExceptString[7];
                ExceptTBNineString = _currentTabSearchInfo.ExceptString[8];
                ExceptTB10String = _currentTabSearchInfo.ExceptString[9];
                ExceptTB11String = _currentTabSearchInfo.ExceptString[10];
                ExceptTB12String = _currentTabSearchInfo.ExceptString[11];
                ExceptTB13String = _currentTabSearchInfo.ExceptString[12];
                ExceptTB14String = _currentTabSearchInfo.ExceptString[13];
                ExceptTB15String = _currentTabSearchInfo.ExceptString[14];
                ExceptTB16String = _currentTabSearchInfo.ExceptString[15];
                ExceptTB17String = _currentTabSearchInfo.ExceptString[16];
                ExceptTB18String = _currentTabSearchInfo.ExceptString[17];
            }

            // Cleared last, so edits made after the refresh are reported again.
            IsDataPrepared = false;
        }

        #endregion

        #region CombinationData

        /// <summary>
        /// Copies the control's current state back into CurrentTabSearchInfo, which must already be
        /// set. Text is read from the TextBox controls themselves rather than from the bound
        /// properties, and the backing fields are updated without raising PropertyChanged. Each
        /// list filter comes from its Find* method: a sentinel for all, an empty list for none, or
        /// the chosen values. Only the time-length choice goes somewhere else.
        /// </summary>
        public void CombinationData()
        {
            // Only the AND flag decides IsAndLogic; the OR radio flag is not stored, so the two
            // are assumed to be complements.
            CurrentTabSearchInfo.IsAndLogic = bAndLogicRBChecked;

            andLogciString = AndLogicTextBox.Text;
            CurrentTabSearchInfo.AndLogicString = andLogciString;

            // The OR list is cleared and refilled in box order, so index 0 always belongs to the
            // first OR box. TextBox_TextChanged relies on these indexes. Values are stored as
            // typed, not trimmed.
            CurrentTabSearchInfo.OrLogicString.Clear();

            orFirstLogicString = OrLogicFirstTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orFirstLogicString);

            orSecondLogicString = OrLogicSecondTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orSecondLogicString);

            orThirdLogicString = OrLogicThirdTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orThirdLogicString);

            orFourthLogicString = OrLogicFourthTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orFourthLogicString);

            orFifthLogciString = OrLogicFifthTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orFifthLogciString);

            orSixthLogicString = OrLogicSixthTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orSixthLogicString);

            orSeventhLogicString = OrLogicSeventhTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orSeventhLogicString);

            orEighthLogicString = OrLogicEighthTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orEighthLogicString);

            orNinthLogicString = OrLogicNinthTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orNinthLogicString);

            orTenthLogicString = OrLogicTenthTextBox.Text;
            CurrentTabSearchInfo.OrLogicString.Add(orTenthLogicString);

            CurrentTabSearchInfo.ContentTypeList = FindShowContentType();

            CurrentTabSearchInfo.TimeInfoList = FindShowTimeZoon();

            // The length selection is stored in CurrentTabTimeLengthList on this control, not in
            // the search info. Callers that save it have to read that property after this call.
            CurrentTabTimeLengthList = FindShowTimeLenght();

            CurrentTabSearchInfo.BroadCastInfoList = FindShowBroadcast();

            // Uses the bound combo index through ConvertCBIndex2RecordEnum: 0 Auto, 1 Manual, 2
            // Batch; any other index, including -1 for no selection, gives Auto.
            CurrentTabSearchInfo.RecordType = ConvertCBIndex2RecordEnum(recordTypeCBSelectIndex);
            CurrentTabSearchInfo.RecordType2List = FindShowRecordType2();

            CurrentTabSearchInfo.VideoTypeList = FindShowVideoType();

            CurrentTabSearchInfo.AudioTypeList = FindShowAudioType();

            // Built from the CheckBox controls' IsChecked values in Monday-to-Sunday order, not
            // from the bound day flags.
            CurrentTabSearchInfo.DayOfWeek = calcDayCBState2DayOfWeekList();

            // Cleared and refilled in box order, each entry trimmed, so a box holding only spaces
            // is saved as an empty string. Exactly 18 entries result, which RefreshUIData's count
            // check expects.
            CurrentTabSearchInfo.ExceptString.Clear();

            exceptTBFirstString = ExceptFirstTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBFirstString);

            exceptTBSecondString = ExceptSecondTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBSecondString);

            exceptTBThirdString = ExceptThirdTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBThirdString);

            exceptTBFourString = ExceptFourTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBFourString);

            exceptTBFiveString = ExceptFiveTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBFiveString);

            exceptTBSixString = ExceptSixTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBSixString);

            exceptTBSevenString = ExceptSevenTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBSevenString);

            exceptTBEightString = ExceptEightTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBEightString);

            exceptTBNineString = ExceptNineTB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTBNineString);

            exceptTB10String = Except10TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB10String);

            exceptTB11String = Except11TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB11String);

            exceptTB12String = Except12TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB12String);

            exceptTB13String = Except13TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB13String);

            exceptTB14String = Except14TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB14String);

            exceptTB15String = Except15TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB15String);

            exceptTB16String = Except16TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB16String);

            exceptTB17String = Except17TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB17String);

            exceptTB18String = Except18TB.Text.Trim();
            CurrentTabSearchInfo.ExceptString.Add(exceptTB18String);
        }

        #endregion

        #region SetMySearchUIDefaultValue

        /// <summary>
        /// Resets the controls to an unrestricted search: AND logic, empty text, every list with
        /// its header checked and every item after the header selected, all seven days, and record
        /// type index 0. Items are added to the existing selections without clearing them first.
        /// IsDataPrepared is not set here, so the setters and selection handlers that call
        /// NoticeUIValueChanged can raise UIPropertyChanged while the defaults are applied.
        /// </summary>
        public void SetMySearchUIDefaultValue()
        {
            BAndLogicRBChecked = true;
            BOrLogicRBChecked = false;
            AndLogicString = string.Empty;
            OrFirstLogicString = string.Empty;
            OrSecondLogicString = string.Empty;
            OrThirdLogicSring = string.Empty;
            OrFourthLogicString = string.Empty;
            OrFifthLogicString = string.Empty;
            OrSixthLogicString = string.Empty;
            OrSeventhLogicString = string.Empty;
            OrEighthLogicString = string.Empty;
            OrNinthLogicString = string.Empty;
            OrTenthLogicString = string.Empty;

            ContentTypeHeaderIsChecked = true;

            // The loop starts at 1 because item 0 is the header. With CONTENTSORTENUMCOUNT 14 it
            // selects items 1 through 13.
            for (int i = 1; i < CONTENTSORTENUMCOUNT; ++i)
                ContentTypeListBox.SelectedItems.Add(ContentTypeListBox.Items[i]);

            TimeZoneHeaderIsChecked = true;

            for (int i = 1; i < TIMEPERIODENUMCOUNT; ++i)
                TimeZoneListBox.SelectedItems.Add(TimeZoneListBox.Items[i]);

            TimeLengthHeaderIsChecked = true;

            for (int i = 1; i < PLAYTIMEENUMCOUNT; ++i)
                TimeLengthListBox.SelectedItems.Add(TimeLengthListBox.Items[i]);

            BroadcastHeaderIsChecked = true;

            // BROADCASTTYPECOUNT is the live item count set in initializeBroadcastListBoxItem, so
            // this loop covers whichever broadcast items are present.
            for (int i = 1; i < BROADCASTTYPECOUNT; ++i)
                BroadcastListBox.SelectedItems.Add(BroadcastListBox.Items[i]);

            // Index 0 maps to SettingRecordType.Auto in ConvertCBIndex2RecordEnum.
            RecordTypeCBSelectIndex = 0;


            RecordType2HeaderIsChecked = true;

            for (int i = 1; i < RECORDTYPE2COUNT; ++i)
                RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[i]);

            VideoTypeHeaderIsChecked = true;

            for (int i = 1; i < VIDEOTYPECOUNT; ++i)
                VideoTypeListBox.SelectedItems.Add(VideoTypeListBox.Items[i]);

            AudioTypeHeaderIsChecked = true;

            for (int i = 1; i < AUDIOTYPECOUNT; ++i)
                AudioTypeListBox.SelectedItems.Add(AudioTypeListBox.Items[i]);

            // Days are set through the properties, which update the bound check boxes that
            // calcDayCBState2DayOfWeekList later reads.
            MonDay_CkBIsChecked = true;
            TuesDay_CkBIsChecked = true;
            WednesDay_CkBIsChecked = true;
            ThursDay_CkBIsChecked = true;
            Friday_CkBIsChecked = true;
            Saturday_CkBIsChecked = true;
            SunDay_CkBIsChecked = true;

            ExceptTBFirstString = string.Empty;
            ExceptTBSecondString = string.Empty;
            ExceptTBThirdString = string.Empty;
            ExceptTBFourString = string.Empty;
            ExceptTBFiveString = string.Empty;
            ExceptTBSixString = string.Empty;
            ExceptTBSevenString = string.Empty;
            ExceptTBEightString = string.Empty;
            ExceptTBNineString = string.Empty;
            ExceptTB10String = string.Empty;
            ExceptTB11String = string.Empty;
            ExceptTB12String = string.Empty;
            ExceptTB13String = string.Empty;
            ExceptTB14String = string.Empty;
            ExceptTB15String = string.Empty;
            ExceptTB16String = string.Empty;
            ExceptTB17String = string.Empty;
            ExceptTB18String = string.Empty;
        }

        #endregion

        #region CB and Enum convert

        private TimePeriod ConvertTimeIndex2Enum(int timeIndex)
        {
            var timeEnum = TimePeriod.AnySection;
            switch (timeIndex)
            {
                case 0:
                    timeEnum = TimePeriod.AnySection;
                    break;
                case 1:
                    timeEnum = TimePeriod.TimeZone_6_12;
                    break;
                case 2:
                    timeEnum = TimePeriod.TimeZone_12_18;
                    break;
                case 3:
                    timeEnum = TimePeriod.TimeZone_18_24;
                    break;
                case 4:
                    timeEnum = TimePeriod.TimeZone_24_6;
                    break;
                default:
                    timeEnum = TimePeriod.AnySection;
                    break;
            }

            return timeEnum;
        }

        private PlayTime ConvertTimeLengthIndexEnum(int timelengthIndex)
        {
            var timelengthEnum = PlayTime.NoAppoint;
            switch (timelengthIndex)
            {
                case 0:
                    timelengthEnum = PlayTime.NoAppoint;
                    break;
                case 1:
                    timelengthEnum = PlayTime.UnderTwoMin;
                    break;
                case 2:
                    timelengthEnum = PlayTime.TwoToTenMin;
                    break;
                case 3:
                    timelengthEnum = PlayTime.TenToSixtyMin;
                    break;
                case 4:
                    timelengthEnum = PlayTime.OverSixtyMin;
                    break;
                default:
                    timelengthEnum = PlayTime.NoAppoint;
                    break;
            }

            return timelengthEnum;
        }

        private int ConvertEnum2TimeIndex(TimePeriod timeEnum)
        {
            var index = 0;
            switch (timeEnum)
            {
                case TimePeriod.TimeZone_6_12:
                    index = 1;
                    break;
                case TimePeriod.TimeZone_12_18:
                    index = 2;
                    break;
                case TimePeriod.TimeZone_18_24:
                    index = 3;
                    break;
                case TimePeriod.TimeZone_24_6:
                    index = 4;
                    break;
                case TimePeriod.TimeZone_6_18:
                    index = 0;
                    break;
                default:
                    index = 0;
                    break;
            }

            return index;
        }

        private int ConvertEnumTimeLengthToIndex(PlayTime timeEnum)
        {
            var timelengthIndex = 0;
            switch (timeEnum)
            {
                case PlayTime.NoAppoint:
                    timelengthIndex = 0;
                    break;
                case PlayTime.UnderTwoMin:
                    timelengthIndex = 1;
                    break;
                case PlayTime.TwoToTenMin:
                    timelengthIndex = 2;
                    break;
                case PlayTime.TenToSixtyMin:
                    timelengthIndex = 3;
                    break;
                case PlayTime.OverSixtyMin:
                    timelengthIndex = 4;
                    break;
                default:
                    timelengthIndex = 0;
                    break;
            }

            return timelengthIndex;
        }

        private ContentSort ConvertGenreIndex2Enum(int genreIndex)
        {
            var contentSortEnum = ContentSort.All;

            var pair =
                genreUIIndexDict.FindMatched(t => t.Value.Equals(genreIndex));
            contentSortEnum = pair.Key;
            return contentSortEnum;
        }

        private int ConvertEnum2GenreIndex(ContentSort sortEnum)
        {
            var index = 0;

            var pair =
                genreUIIndexDict.FindMatched(t => t.Key.Equals(sortEnum));
            index = pair.Value;
            return index;
        }

        /// <summary>
        /// Maps the stored type to a combo position: Auto 0, Manual 1, Batch 2. Any other value
        /// shows as position 0 and so is saved back as Auto.
        /// </summary>
        private int ConvertRecordTypeEnum2ComboIndex(SettingRecordType recordEnum)
        {
            var index = 0;
            switch (recordEnum)
            {
                case SettingRecordType.Auto:
                    index = 0;
                    break;
                case SettingRecordType.Manual:
                    index = 1;
                    break;
                case SettingRecordType.Batch:
                    index = 2;
                    break;
                default:
                    index = 0;
                    break;
            }

            return index;
        }

        /// <summary>
        /// Maps the combo position back to the enum. Values outside 0 to 2, such as -1 when nothing
        /// is selected, fall back to Auto.
        /// </summary>
        private SettingRecordType ConvertCBIndex2RecordEnum(int index)
        {
            var recordEnum = SettingRecordType.Auto;
            switch (index)
            {
                case 0:
                    recordEnum = SettingRecordType.Auto;
                    break;
                case 1:
                    recordEnum = SettingRecordType.Manual;
                    break;
                case 2:
                    recordEnum = SettingRecordType.Batch;
                    break;
                default:
                    recordEnum = SettingRecordType.Auto;
                    break;
            }

            return recordEnum;
        }

        private int ConvertRecordType2Enum2ComboIndex(AppMSRecordType recordEnum)
        {
            var index = 0;
            switch (recordEnum)
            {
                case AppMSRecordType.AllProgram:
                    index = 0;
                    break;
                case AppMSRecordType.Newest:
                    index = 1;
                    break;
                case AppMSRecordType.Recording:
                    index = 2;
                    break;
                case AppMSRecordType.EndProgram:
                    index = 3;
                    break;
                case AppMSRecordType.FreeProgram:
                    index = 4;
                    break;
                case AppMSRecordType.Reserved:
                    index = 5;
                    break;
                default:
                    index = 0;
                    break;
            }

            return index;
        }

        private AppMSRecordType ConvertRecordType2ComboIndex2Enum(int selectIndex)
        {
            var recordType2Enum = AppMSRecordType.AllProgram;
            switch (selectIndex)
            {
                case 0:
                    recordType2Enum = AppMSRecordType.AllProgram;
                    break;
                case 1:
                    recordType2Enum = AppMSRecordType.Newest;
                    break;
                case 2:
                    recordType2Enum = AppMSRecordType.Recording;
                    break;
                case 3:
                    recordType2Enum = AppMSRecordType.EndProgram;
                    break;
                case 4:
                    recordType2Enum = AppMSRecordType.FreeProgram;
                    break;
                case 5:
                    recordType2Enum = AppMSRecordType.Reserved;
                    break;
                default:
                    recordType2Enum = AppMSRecordType.AllProgram;
                    break;
            }

            return recordType2Enum;
        }

        #endregion

        /// <summary>
        /// Sets AudioVideoIsEnabled to false only when a main device exists and its type is
        /// Common.DeviceType.EDDDMSC1. A null manager or a missing main device leaves the
        /// audio/video filters enabled.
        /// </summary>
        private void UpdateAudioVideoIsEnabled(IDeviceManager deviceManager)
        {
            if (deviceManager != null && deviceManager.MainDevice != null && deviceManager.MainDevice.Properties.DeviceType == Common.DeviceType.EDDDMSC1)
            {
                AudioVideoIsEnabled = false;
            }
            else
            {
                AudioVideoIsEnabled = true;
            }
        }

        /// <summary>
        /// Runs on each main-device change and applies the same rule as the refresh. It fetches the
        /// manager from the factory again instead of using the sender or the event data.
        /// </summary>
        private void DeviceManager_MainDeviceChangedEvent(object sender, AsyncEventWithDataArgs<Obrinix.Business.DeviceService> e)
        {
            UpdateAudioVideoIsEnabled(ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager);
        }

        #region Day of Week

        /// <summary>
        /// Unchecks every weekday flag; RefreshUIData calls this before checking the days found in
        /// the stored list.
        /// </summary>
        private void CheckOFFAllCheckBoxState()
        {
            MonDay_CkBIsChecked = false;
            TuesDay_CkBIsChecked = false;
            WednesDay_CkBIsChecked = false;
            ThursDay_CkBIsChecked = false;
            Friday_CkBIsChecked = false;
            Saturday_CkBIsChecked = false;
            SunDay_CkBIsChecked = false;
        }


        /// <summary>
        /// Checks the box for one day. A value outside Monday to Sunday matches no case and changes
        /// nothing.
        /// </summary>
        private void updateDayCheckBoxState(AppMSDisplayDay dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case AppMSDisplayDay.Monday:
                    MonDay_CkBIsChecked = true;
                    break;
                case AppMSDisplayDay.Tuesday:
                    TuesDay_CkBIsChecked = true;
                    break;
                case AppMSDisplayDay.Wednesday:
                    WednesDay_CkBIsChecked = true;
                    break;
                case AppMSDisplayDay.Thursday:
                    ThursDay_CkBIsChecked = true;
                    break;
                case AppMSDisplayDay.Friday:
                    Friday_CkBIsChecked = true;
                    break;
                case AppMSDisplayDay.Saturday:
                    Saturday_CkBIsChecked = true;
                    break;
                case AppMSDisplayDay.Sunday:
                    SunDay_CkBIsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Reads the CheckBox controls themselves and adds each checked day, Monday first. With
        /// nothing checked the result is an empty list.
        /// </summary>
        private List<AppMSDisplayDay> calcDayCBState2DayOfWeekList()
        {
            var res = new List<AppMSDisplayDay>();

            if (IsDayOfWeekChecked(MonCB))
                res.Add(AppMSDisplayDay.Monday);
            if (IsDayOfWeekChecked(TueCB))
                res.Add(AppMSDisplayDay.Tuesday);
            if (IsDayOfWeekChecked(WedCB))
                res.Add(AppMSDisplayDay.Wednesday);
            if (IsDayOfWeekChecked(ThuCB))
                res.Add(AppMSDisplayDay.Thursday);
            if (IsDayOfWeekChecked(FriCB))
                res.Add(AppMSDisplayDay.Friday);
            if (IsDayOfWeekChecked(SatCB))
                res.Add(AppMSDisplayDay.Saturday);
            if (IsDayOfWeekChecked(SunCB))
                res.Add(AppMSDisplayDay.Sunday);

            return res;
        }

        private bool IsDayOfWeekChecked(CheckBox cb)
        {
            // A null IsChecked, the indeterminate state, counts as unchecked.
            return (cb.IsChecked ?? false) == true;
        }

        #endregion

        #region notify UI

        /// <summary>
        /// Raises PropertyChanged for the named property. Each name string has to match its
        /// property name exactly, including the spelling of OrThirdLogicSring, or the binding is
        /// not refreshed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> TabItemTextChanged;

        /// <summary>
        /// Reports a user edit to whoever handles UIPropertyChanged, passing null event data; the
        /// argument is ignored. Nothing is raised while IsDataPrepared is true or when no handler
        /// is attached.
        /// </summary>
        private void NoticeUIValueChanged(object changeObj = null)
        {
            if (!IsDataPrepared)
            {
                if (UIPropertyChanged != null)
                    UIPropertyChanged(this, null);
            }
        }

        /// <summary>
        /// Raised by NoticeUIValueChanged with a null argument object, so handlers learn only that
        /// something changed, not which control changed or what the new value is.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIPropertyChanged;

        #endregion

        #region private field

        /// <summary>
        /// Backing lists behind the SearchTD/BS/CS properties. They are read-only, so the list
        /// instances never change and only their contents are replaced.
        /// </summary>
        private readonly List<ChannelItem> searchTDChannelList = new List<ChannelItem>();

        private readonly List<ChannelItem> searchBSChannelList = new List<ChannelItem>();

        private readonly List<ChannelItem> searchCSChannelList = new List<ChannelItem>();

        /// <summary>
        /// Genre-to-position table filled by InitializeGenreDictionary in the constructor. Keys are
        /// ContentSort values and values are list positions.
        /// </summary>
        private readonly Dictionary<ContentSort, int> genreUIIndexDict =
            new Dictionary<ContentSort, int>();

        private readonly Dictionary<TimePeriod, int> timeUIIndexDict = new Dictionary<TimePeriod, int>();

        /// <summary>
        /// Starts true so a new control defaults to AND logic; the OR flag starts false.
        /// </summary>
        private bool bAndLogicRBChecked = true;

        private bool bOrLogicRBChecked;

        /// <summary>
        /// Backing fields for the keyword boxes. CombinationData writes them directly with the
        /// boxes' text, which does not raise PropertyChanged.
        /// </summary>
        private string andLogciString = string.Empty;

        private string orFirstLogicString = string.Empty;

        private string orSecondLogicString = string.Empty;

        private string orThirdLogicString = string.Empty;

        private string orFourthLogicString = string.Empty;

        private string orFifthLogciString = string.Empty;

        private string orSixthLogicString = string.Empty;

        private string orSeventhLogicString = string.Empty;

        private string orEighthLogicString = string.Empty;

        private string orNinthLogicString = string.Empty;

        private string orTenthLogicString = string.Empty;

        /// <summary>
        /// Backing fields for the 18 exclusion boxes. CombinationData stores the trimmed text here,
        /// while TextBox_TextChanged compares the untrimmed box text with the stored entries.
        /// </summary>
        private string exceptTBFirstString = string.Empty;

        private string exceptTBSecondString = string.Empty;

        private string exceptTBThirdString = string.Empty;

        private string exceptTBFourString = string.Empty;

        private string exceptTBFiveString = string.Empty;

        private string exceptTBSixString = string.Empty;

        private string exceptTBSevenString = string.Empty;

        private string exceptTBEightString = string.Empty;

        private string exceptTBNineString = string.Empty;

        private string exceptTB10String = string.Empty;

        private string exceptTB11String = string.Empty;

        private string exceptTB12String = string.Empty;

        private string exceptTB13String = string.Empty;

        private string exceptTB14String = string.Empty;

        private string exceptTB15String = string.Empty;

        private string exceptTB16String = string.Empty;

        private string exceptTB17String = string.Empty;

        private string exceptTB18String = string.Empty;

        #endregion

        #region Const & Static Field

        /// <summary>
        /// Item counts of the list boxes including their header item, so every loop over real items
        /// runs from 1 to count minus 1; for example TIMEPERIODENUMCOUNT 5 covers items 1 to 4. The
        /// fields are static and writable, so a value changed by one instance is seen by all.
        /// </summary>
        private static int TIMEPERIODENUMCOUNT = 5; //TimePeriod enum count
        private static int CONTENTSORTENUMCOUNT = 14; //ContentSort enum count
        private static int PLAYTIMEENUMCOUNT = 6; //PlayTime enum count
        /// <summary>
        /// Overwritten with the actual item count in every constructor through
        /// initializeBroadcastListBoxItem. The last control constructed therefore decides the value
        /// all instances use.
        /// </summary>
        private static int BROADCASTTYPECOUNT = 5; //BroadcastType count
        private static int RECORDTYPE2COUNT = 6; //RecordType2 count
        private static int VIDEOTYPECOUNT = 5; //VideoType count
        private static int AUDIOTYPECOUNT = 5; //AudioType count

        #endregion

        #region AndLogicString

        /// <summary>
        /// Reading the property also enables or disables AndLogicTextBox, so the text box follows
        /// the flag whenever the binding reads it after a change notification. The setter reports
        /// an edit unless IsDataPrepared is set.
        /// </summary>
        public bool BAndLogicRBChecked
        {
            get
            {
                AndRBStateChanged(bAndLogicRBChecked);
                return bAndLogicRBChecked;
            }
            set
            {
                bAndLogicRBChecked = value;
                OnPropertyChanged("BAndLogicRBChecked");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region OrLogicString

        /// <summary>
        /// Reading the property also sets the enabled state of all ten OR text boxes. The setter
        /// notifies the binding, which reads the getter and so updates the boxes, and then reports
        /// an edit.
        /// </summary>
        public bool BOrLogicRBChecked
        {
            get
            {
                OrRBStateChanged(bOrLogicRBChecked);
                return bOrLogicRBChecked;
            }
            set
            {
                bOrLogicRBChecked = value;
                OnPropertyChanged("BOrLogicRBChecked");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region AndLogicString

        /// <summary>
        /// Unlike the radio flags, the text properties only notify the binding and never call
        /// NoticeUIValueChanged. Typing in the boxes is reported by the TextChanged handlers
        /// instead.
        /// </summary>
        public string AndLogicString
        {
            get { return andLogciString; }
            set
            {
                andLogciString = value;
                OnPropertyChanged("AndLogicString");
            }
        }

        #endregion

        #region OrLogicString

        public string OrFirstLogicString
        {
            get { return orFirstLogicString; }
            set
            {
                orFirstLogicString = value;
                OnPropertyChanged("OrFirstLogicString");
            }
        }

        public string OrSecondLogicString
        {
            get { return orSecondLogicString; }
            set
            {
                orSecondLogicString = value;
                OnPropertyChanged("OrSecondLogicString");
            }
        }

        /// <summary>
        /// The property name is spelled OrThirdLogicSring, and its notification string uses the
        /// same spelling, so XAML bindings and callers must use it too.
        /// </summary>
        public string OrThirdLogicSring
        {
            get { return orThirdLogicString; }
            set
            {
                orThirdLogicString = value;
                OnPropertyChanged("OrThirdLogicSring");
            }
        }

        public string OrFourthLogicString
        {
            get { return orFourthLogicString; }
            set
            {
                orFourthLogicString = value;
                OnPropertyChanged("OrFourthLogicString");
            }
        }

        public string OrFifthLogicString
        {
            get { return orFifthLogciString; }
            set
            {
                orFifthLogciString = value;
                OnPropertyChanged("OrFifthLogicString");
            }
        }

        public string OrSixthLogicString
        {
            get { return orSixthLogicString; }
            set
            {
                orSixthLogicString = value;
                OnPropertyChanged("OrSixthLogicString");
            }
        }

        public string OrSeventhLogicString
        {
            get { return orSeventhLogicString; }
            set
            {
                orSeventhLogicString = value;
                OnPropertyChanged("OrSeventhLogicString");
            }
        }

        public string OrEighthLogicString
        {
            get { return orEighthLogicString; }
            set
            {
                orEighthLogicString = value;
                OnPropertyChanged("OrEighthLogicString");
            }
        }

        public string OrNinthLogicString
        {
            get { return orNinthLogicString; }
            set
            {
                orNinthLogicString = value;
                OnPropertyChanged("OrNinthLogicString");
            }
        }

        public string OrTenthLogicString
        {
            get { return orTenthLogicString; }
            set
            {
                orTenthLogicString = value;
                OnPropertyChanged("OrTenthLogicString");
            }
        }

        #endregion

        #region GenreCBSelectIndex

        private int genreCBSelectIndex;

        /// <summary>
        /// Each combo-index setter stores the value, raises PropertyChanged and then reports an
        /// edit unless IsDataPrepared is set.
        /// </summary>
        public int GenreCBSelectIndex
        {
            get { return genreCBSelectIndex; }
            set
            {
                genreCBSelectIndex = value;
                OnPropertyChanged("GenreCBSelectIndex");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region TimeZoneCBSelectIndex

        private int timeZoneCBSelectIndex;

        public int TimeZoneCBSelectIndex
        {
            get { return timeZoneCBSelectIndex; }
            set
            {
                timeZoneCBSelectIndex = value;
                OnPropertyChanged("TimeZoneCBSelectIndex");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region TimeLengthCBSelectedIndex

        private int timeLengthSelectedIndex;

        public int TimeLengthSelectedIndex
        {
            get { return timeLengthSelectedIndex; }
            set
            {
                timeLengthSelectedIndex = value;
                OnPropertyChanged("TimeLengthSelectedIndex");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region RecordTypeCBSelectIndex

        private int recordTypeCBSelectIndex;

        /// <summary>
        /// Bound to the record-type combo box. RefreshUIData sets it from the stored value and
        /// CombinationData converts it back with ConvertCBIndex2RecordEnum.
        /// </summary>
        public int RecordTypeCBSelectIndex
        {
            get { return recordTypeCBSelectIndex; }
            set
            {
                recordTypeCBSelectIndex = value;
                OnPropertyChanged("RecordTypeCBSelectIndex");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region CheckBox Checked Property

        private bool monDay_CkBIsChecked;

        /// <summary>
        /// Day flags bound to the weekday check boxes. Each setter notifies and reports an edit, so
        /// the clear-then-check sequence in RefreshUIData stays silent only because IsDataPrepared
        /// is true during the refresh.
        /// </summary>
        public bool MonDay_CkBIsChecked
        {
            get { return monDay_CkBIsChecked; }
            set
            {
                monDay_CkBIsChecked = value;
                OnPropertyChanged("MonDay_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        private bool tuesDay_CkBIsChecked;

        public bool TuesDay_CkBIsChecked
        {
            get { return tuesDay_CkBIsChecked; }
            set
            {
                tuesDay_CkBIsChecked = value;
                OnPropertyChanged("TuesDay_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        private bool wednesDay_CkBIsChecked;

        public bool WednesDay_CkBIsChecked
        {
            get { return wednesDay_CkBIsChecked; }
            set
            {
                wednesDay_CkBIsChecked = value;
                OnPropertyChanged("WednesDay_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        private bool thursDay_CkBIsChecked;

        public bool ThursDay_CkBIsChecked
        {
            get { return thursDay_CkBIsChecked; }
            set
            {
                thursDay_CkBIsChecked = value;
                OnPropertyChanged("ThursDay_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        private bool friday_CkBIsChecked;

        public bool Friday_CkBIsChecked
        {
            get { return friday_CkBIsChecked; }
            set
            {
                friday_CkBIsChecked = value;
                OnPropertyChanged("Friday_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        private bool saturday_CkBIsChecked;

        public bool Saturday_CkBIsChecked
        {
            get { return saturday_CkBIsChecked; }
            set
            {
                saturday_CkBIsChecked = value;
                OnPropertyChanged("Saturday_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        private bool sunDay_CkBIsChecked;

        public bool SunDay_CkBIsChecked
        {
            get { return sunDay_CkBIsChecked; }
            set
            {
                sunDay_CkBIsChecked = value;
                OnPropertyChanged("SunDay_CkBIsChecked");
                NoticeUIValueChanged();
            }
        }

        #endregion

        #region ExceptString

        /// <summary>
        /// The exclusion text properties only notify the binding; edits in these boxes are reported
        /// by TextBox_TextChanged.
        /// </summary>
        public string ExceptTBFirstString
        {
            get { return exceptTBFirstString; }
            set
            {
                exceptTBFirstString = value;
                OnPropertyChanged("ExceptTBFirstString");
            }
        }

        public string ExceptTBSecondString
        {
            get { return exceptTBSecondString; }
            set
            {
                exceptTBSecondString = value;
                OnPropertyChanged("ExceptTBSecondString");
            }
        }

        public string ExceptTBThirdString
        {
            get { return exceptTBThirdString; }
            set
            {
                exceptTBThirdString = value;
                OnPropertyChanged("ExceptTBThirdString");
            }
        }

        public string ExceptTBFourString
        {
            get { return exceptTBFourString; }
            set
            {
                exceptTBFourString = value;
                OnPropertyChanged("ExceptTBFourString");
            }
        }

        public string ExceptTBFiveString
        {
            get { return exceptTBFiveString; }
            set
            {
                exceptTBFiveString = value;
                OnPropertyChanged("ExceptTBFiveString");
            }
        }

        public string ExceptTBSixString
        {
            get { return exceptTBSixString; }
            set
            {
                exceptTBSixString = value;
                OnPropertyChanged("ExceptTBSixString");
            }
        }

        public string ExceptTBSevenString
        {
            get { return exceptTBSevenString; }
            set
            {
                exceptTBSevenString = value;
                OnPropertyChanged("ExceptTBSevenString");
            }
        }

        public string ExceptTBEightString
        {
            get { return exceptTBEightString; }
            set
            {
                exceptTBEightString = value;
                OnPropertyChanged("ExceptTBEightString");
            }
        }

        public string ExceptTBNineString
        {
            get { return exceptTBNineString; }
            set
            {
                exceptTBNineString = value;
                OnPropertyChanged("ExceptTBNineString");
            }
        }

        public string ExceptTB10String
        {
            get { return exceptTB10String; }
            set
            {
                exceptTB10String = value;
                OnPropertyChanged("ExceptTB10String");
            }
        }

        public string ExceptTB11String
        {
            get { return exceptTB11String; }
            set
            {
                exceptTB11String = value;
                OnPropertyChanged("ExceptTB11String");
            }
        }

        public string ExceptTB12String
        {
            get { return exceptTB12String; }
            set
            {
                exceptTB12String = value;
                OnPropertyChanged("ExceptTB12String");
            }
        }

        public string ExceptTB13String
        {
            get { return exceptTB13String; }
            set
            {
                exceptTB13String = value;
                OnPropertyChanged("ExceptTB13String");
            }
        }

        public string ExceptTB14String
        {
            get { return exceptTB14String; }
            set
            {
                exceptTB14String = value;
                OnPropertyChanged("ExceptTB14String");
            }
        }

        public string ExceptTB15String
        {
            get { return exceptTB15String; }
            set
            {
                exceptTB15String = value;
                OnPropertyChanged("ExceptTB15String");
            }
        }

        public string ExceptTB16String
        {
            get { return exceptTB16String; }
            set
            {
                exceptTB16String = value;
                OnPropertyChanged("ExceptTB16String");
            }
        }

        public string ExceptTB17String
        {
            get { return exceptTB17String; }
            set
            {
                exceptTB17String = value;
                OnPropertyChanged("ExceptTB17String");
            }
        }

        public string ExceptTB18String
        {
            get { return exceptTB18String; }
            set
            {
                exceptTB18String = value;
                OnPropertyChanged("ExceptTB18String");
            }
        }

        #endregion

        public TabItemUC()
        {
            // InitializeComponent must run first because initializeBroadcastListBoxItem removes an
            // item from the named BroadcastListBox.
            InitializeComponent();
            // Using the control itself as DataContext lets the XAML bind directly to the
            // properties defined here.
            this.DataContext = this;
            InitializeGenreDictionary();

            initializeBroadcastListBoxItem();
        }

        // Key - ContentSort enum, Value - ContentSort combo index
        private void InitializeGenreDictionary()
        {
            // Positions 0 to 13, fourteen entries as in CONTENTSORTENUMCOUNT. Dictionary.Add
            // throws on a repeated key, so this may run only once per instance; the constructor is
            // its only caller.
            genreUIIndexDict.Add(ContentSort.All, 0);
            genreUIIndexDict.Add(ContentSort.News, 1);
            genreUIIndexDict.Add(ContentSort.Sports, 2);
            genreUIIndexDict.Add(ContentSort.Informational, 3);
            genreUIIndexDict.Add(ContentSort.Drama, 4);
            genreUIIndexDict.Add(ContentSort.Music, 5);
            genreUIIndexDict.Add(ContentSort.Varient, 6);
            genreUIIndexDict.Add(ContentSort.Movie, 7);
            genreUIIndexDict.Add(ContentSort.Anime, 8);
            genreUIIndexDict.Add(ContentSort.Document, 9);
            genreUIIndexDict.Add(ContentSort.Theater, 10);
            genreUIIndexDict.Add(ContentSort.Education, 11);
            genreUIIndexDict.Add(ContentSort.Other, 12);
            genreUIIndexDict.Add(ContentSort.None, 13);
        }

        #region AndLogicSearchTextBox

        /// <summary>
        /// Reports an edit when the AND box differs from the stored AndLogicString. Events raised
        /// before the control is loaded, and those raised during a refresh, are ignored. The
        /// comparison is untrimmed, so adding a trailing space counts as a change.
        /// </summary>
        private void AndLogicTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            var tb = sender as TextBox;

            if (tb != null)
                if (!IsDataPrepared)
                    if (tb.Text != _currentTabSearchInfo.AndLogicString)
                        NoticeUIValueChanged();
        }

        /// <summary>
        /// Counts characters other than the plain space U+0020; tabs and other whitespace still
        /// count. For example, "a b c" gives 3.
        /// </summary>
        private int getTextBoxStringRealLength(string textString)
        {
            return textString.Replace(" ", "").Length;
        }

        #endregion

        /// <summary>
        /// The Obsolete attribute applies to ExceptTB_TextChanged below; the region directive in
        /// between does not change which declaration it marks. The handler first enforces the
        /// non-space length limit, then compares the first three exclusion boxes with their stored
        /// entries.
        /// </summary>
        [Obsolete]

        #region Word Length Limit

        private void ExceptTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            var tb = sender as TextBox;

            // The changes are copied into an array so the first change's Offset and AddedLength
            // can be read by index.
            var changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);

            // Text with more than C_TEXTMAXINPUT non-space characters is cut back at the end of the
            // first change. With no spaces, typing 3 characters at offset 19 gives 22 characters. Then
            // removeStart = 19 + 3 - (22 - 20) = 20, the 2 characters from position 20 are removed, and the
            // caret is put at 20, keeping the first 20 characters.
            if (getTextBoxStringRealLength(tb.Text) > C_TEXTMAXINPUT)
            {
                var offset = changes[0].Offset;

                var removeStart = offset + changes[0].AddedLength -
                         (tb.Text.Replace(" ", "").Length - C_TEXTMAXINPUT);

                // Spaces inside the removed run go as well, even though the cut length is measured
                // in non-space characters. Setting Text raises TextChanged again for this box, so
                // the handler runs again on the shortened text, and Select puts the caret at the
                // cut.
                tb.Text = tb.Text.Remove(removeStart, tb.Text.Replace(" ", "").Length - C_TEXTMAXINPUT);
                tb.Select(removeStart, 0);
            }
            else
            {
                // Within the limit, only the three named boxes are compared, each untrimmed
                // against stored entries 0 to 2, so ExceptString must hold at least three entries.
                if (tb != null)
                    if (!IsDataPrepared)
                        if (tb.Name.Equals("ExceptFirstTB") && tb.Text != _currentTabSearchInfo.ExceptString[0])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptSecondTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[1])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptThirdTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[2])
                            NoticeUIValueChanged();
            }
        }

        /// <summary>
        /// Shared TextChanged handler for the AND, OR and exclusion boxes. It finds the box by its
        /// Name and reports an edit when the text differs from the stored entry at the matching
        /// index. OR boxes are compared trimmed, the AND and exclusion boxes untrimmed. Stored
        /// lists shorter than 10 and 18 entries throw ArgumentOutOfRangeException when a later box
        /// is edited.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            var tb = sender as TextBox;
            if (tb == null)
                return;
            // BeginInvoke queues the comparison even at Send priority, so it runs after this event
            // returns. A synchronous refresh has cleared IsDataPrepared by then, so it is the
            // match with the stored value that keeps refreshed text from counting as an edit.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var changes = new TextChange[e.Changes.Count];
                e.Changes.CopyTo(changes, 0);

                var str = tb.Text;

                if (tb != null)
                    if (!IsDataPrepared)
                        if (tb.Name.Equals("AndLogicTextBox") && tb.Text != _currentTabSearchInfo.AndLogicString)
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicFirstTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[0])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicSecondTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[1])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicThirdTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[2])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicFourthTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[3])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicFifthTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[4])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicSixthTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[5])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicSeventhTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[6])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicEighthTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[7])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicNinthTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[8])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("OrLogicTenthTextBox") &&
                                 tb.Text.Trim() != _currentTabSearchInfo.OrLogicString[9])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptFirstTB") && tb.Text != _currentTabSearchInfo.ExceptString[0])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptSecondTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[1])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptThirdTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[2])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptFourTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[3])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptFiveTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[4])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptSixTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[5])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptSevenTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[6])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptEightTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[7])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("ExceptNineTB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[8])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except10TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[9])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except11TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[10])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except12TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[11])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except13TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[12])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except14TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[13])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except15TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[14])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except16TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[15])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except17TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[16])
                            NoticeUIValueChanged();
                        else if (tb.Name.Equals("Except18TB") &&
                                 tb.Text != _currentTabSearchInfo.ExceptString[17])
                            NoticeUIValueChanged();
            }), System.Windows.Threading.DispatcherPriority.Send);
        }

        private int getSpecNumberIndexOfString(string textString, int strNumber)
        {
            var result = 0;

            if (strNumber > textString.Length)
                return result;

            var curspecIndex = 0;
            var i = 0;
            for (i = 0; i < textString.Length && curspecIndex < strNumber; ++i)
                if (!textString[i].Equals(' '))
                {
                    if (curspecIndex < strNumber)
                        curspecIndex++;
                    else if (curspecIndex == strNumber)
                        break;
                }

            result = i;
            return result;
        }

        #region AndRB and OrRBChanged

        /// <summary>
        /// Called from the BAndLogicRBChecked getter; enables the AND box exactly when AND logic is
        /// chosen.
        /// </summary>
        private void AndRBStateChanged(bool changedValue)
        {
            AndLogicTextBox.IsEnabled = changedValue;
        }

        /// <summary>
        /// Called from the BOrLogicRBChecked getter; all ten OR boxes share one enabled state.
        /// </summary>
        private void OrRBStateChanged(bool changedValue)
        {
            OrLogicFirstTextBox.IsEnabled = changedValue;
            OrLogicSecondTextBox.IsEnabled = changedValue;
            OrLogicThirdTextBox.IsEnabled = changedValue;
            OrLogicFourthTextBox.IsEnabled = changedValue;
            OrLogicFifthTextBox.IsEnabled = changedValue;
            OrLogicSixthTextBox.IsEnabled = changedValue;
            OrLogicSeventhTextBox.IsEnabled = changedValue;
            OrLogicEighthTextBox.IsEnabled = changedValue;
            OrLogicNinthTextBox.IsEnabled = changedValue;
            OrLogicTenthTextBox.IsEnabled = changedValue;
        }

        #endregion

        #endregion

        #region TimeZone

        /// <summary>
        /// Starts false, which is the "nothing selected" state until a condition or the defaults
        /// are applied.
        /// </summary>
        private bool? _timeZoneHeaderIsChecked = false;

        public bool? TimeZoneHeaderIsChecked
        {
            get { return _timeZoneHeaderIsChecked; }
            set
            {
                _timeZoneHeaderIsChecked = value;
                OnPropertyChanged("TimeZoneHeaderIsChecked");
            }
        }

        /// <summary>
        /// Selects the list items for the stored time zones. An empty list unchecks the header. A
        /// single AnySection checks it and selects items 1 to 4. Otherwise each value selects item
        /// log2(value)+1, so 1, 2, 4 and 8 go to items 1, 2, 3 and 4; a list containing AnySection
        /// together with other values takes that path as well.
        /// </summary>
        private void DisplayTimeZone()
        {
            TimeZoneListBox.SelectedItems.Clear();

            if (_currentTabSearchInfo.TimeInfoList.Count == 0)
            {
                TimeZoneHeaderIsChecked = false;
                return;
            }

            if (TimePeriod.AnySection == _currentTabSearchInfo.TimeInfoList[0] &&
                _currentTabSearchInfo.TimeInfoList.Count == 1)
            {
                TimeZoneHeaderIsChecked = true;

                for (var i = 1; i < TIMEPERIODENUMCOUNT; ++i)
                    TimeZoneListBox.SelectedItems.Add(TimeZoneListBox.Items[i]);

                return;
            }

            if (_currentTabSearchInfo.TimeInfoList.Count > 0)
            {
                TimeZoneHeaderIsChecked = null;

                foreach (var oneEnum in _currentTabSearchInfo.TimeInfoList)
                {
                    // Convert.ToInt32 rounds the logarithm, so exact powers of two land on whole
                    // positions. For value 4, Log gives 2 and the index is 3.
                    var index = Convert.ToInt32(
                        Math.Log((int) oneEnum, 2)) + 1;
                    TimeZoneListBox.SelectedItems.Add(TimeZoneListBox.Items[index]);
                }

                if (TimeZoneListBox.SelectedItems.Count == 0)
                {
                    TimeZoneHeaderIsChecked = true;

                    for (var i = 1; i < TIMEPERIODENUMCOUNT; ++i)
                        TimeZoneListBox.SelectedItems.Add(TimeZoneListBox.Items[i]);
                }
            }
        }

        /// <summary>
        /// Inverse of DisplayTimeZone. With a partial (null) header, each selected item i from 1 to
        /// 4 becomes the value 2^(i-1), so item 3 gives 4. A checked header gives [AnySection] and
        /// an unchecked header an empty list.
        /// </summary>
        private List<TimePeriod> FindShowTimeZoon()
        {
            var resList = new List<TimePeriod>();

            if (TimeZoneHeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < TIMEPERIODENUMCOUNT; ++i)
                    if (TimeZoneListBox.SelectedItems.Contains(TimeZoneListBox.Items[i]))
                    {
                        var periodValue = Convert.ToInt32(
                            Math.Pow(2, i - 1));
                        TimePeriod period = (TimePeriod) periodValue;
                        resList.Add(period);
                    }
            }
            else if ((bool) TimeZoneHeaderIsChecked)
            {
                resList.Add(TimePeriod.AnySection);
            }

            return resList;
        }

        /// <summary>
        /// Keeps the header and the items consistent. If the changed item is not the header, the
        /// header state is recomputed and the edit is reported. If the header row itself changed, a
        /// checked or partial header clears the whole selection. An unchecked header instead
        /// deselects row 0 and selects items 1 to 4, which ends with the header true.
        /// </summary>
        private void TimeZoneListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            // Starts as a new ListBoxItem that is never in the list, so an event with neither
            // added nor removed items is treated as a non-header change.
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            // Reference comparison with row 0, the header row of the list.
            if (changedItem != lb.Items[0])
            {
                JugeTimeZoneHeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((TimeZoneHeaderIsChecked ?? false) || (TimeZoneHeaderIsChecked == null))
            {
                TimeZoneHeaderIsChecked = false;
                TimeZoneListBox.SelectedItems.Clear();
                return;
            }

            // Row 0 is deselected first so it is not counted among the selected items. Each Add
            // below can raise this handler again as a non-header change, which re-runs
            // JugeTimeZoneHeaderState.
            TimeZoneListBox.SelectedItems.Remove(lb.Items[0]);
            TimeZoneHeaderIsChecked = true;
            for (var i = 1; i < TIMEPERIODENUMCOUNT; ++i)
                TimeZoneListBox.SelectedItems.Add(TimeZoneListBox.Items[i]);
        }

        /// <summary>
        /// Handles clicks on the header check box itself: checked selects items 1 to 4 and sets the
        /// header true, unchecked clears the selection and sets it false. IsChecked is read through
        /// .Value, so a null state throws InvalidOperationException.
        /// </summary>
        private void TimeZoneHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    TimeZoneHeaderIsChecked = true;

                    for (var i = 1; i < TIMEPERIODENUMCOUNT; ++i)
                        TimeZoneListBox.SelectedItems.Add(TimeZoneListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    TimeZoneHeaderIsChecked = false;
                    TimeZoneListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Derives the header from the selection. The target count is 5 when row 0 is selected and
        /// 4 otherwise; reaching it gives true, no selection gives false, anything in between null.
        /// Example: two of items 1 to 4 selected without row 0 gives a target of 4, and 2 is
        /// neither 4 nor 0, so the header becomes null.
        /// </summary>
        private void JugeTimeZoneHeaderState(ListBox lb)
        {
            var count = TIMEPERIODENUMCOUNT;

            if (!TimeZoneListBox.SelectedItems.Contains(lb.Items[0]))
                count = TIMEPERIODENUMCOUNT - 1;

            if (count == TimeZoneListBox.SelectedItems.Count)
                TimeZoneHeaderIsChecked = true;
            else if (TimeZoneListBox.SelectedItems.Count == 0)
                TimeZoneHeaderIsChecked = false;
            else
                TimeZoneHeaderIsChecked = null;
        }

        #endregion

        #region ContentType

        /// <summary>
        /// Tri-state header for the genre list; the true state is saved as [ContentSort.All].
        /// </summary>
        private bool? _contentTypeHeaderIsChecked = false;

        public bool? ContentTypeHeaderIsChecked
        {
            get { return _contentTypeHeaderIsChecked; }
            set
            {
                _contentTypeHeaderIsChecked = value;
                OnPropertyChanged("ContentTypeHeaderIsChecked");
            }
        }

        /// <summary>
        /// A single ContentSort.All checks the header and selects items 1 to 13, and an empty list
        /// unchecks it. Any other list selects one item per value and leaves the header partial,
        /// unless the selection handlers re-run by those Adds find every item selected.
        /// </summary>
        private void DisplayContentType()
        {
            ContentTypeListBox.SelectedItems.Clear();

            if (_currentTabSearchInfo.ContentTypeList.Count == 0)
            {
                ContentTypeHeaderIsChecked = false;
                return;
            }

            if (ContentSort.All == _currentTabSearchInfo.ContentTypeList[0] &&
                _currentTabSearchInfo.ContentTypeList.Count == 1)
            {
                ContentTypeHeaderIsChecked = true;

                for (var i = 1; i < CONTENTSORTENUMCOUNT; ++i)
                    ContentTypeListBox.SelectedItems.Add(ContentTypeListBox.Items[i]);

                return;
            }

            if (_currentTabSearchInfo.ContentTypeList.Count > 0)
            {
                ContentTypeHeaderIsChecked = null;

                foreach (var oneEnum in _currentTabSearchInfo.ContentTypeList)
                {
                    var index = 0;
                    // ContentSort.Others (その他) is always shown on the last item. Every other value
                    // sits one past its numeric value because item 0 is the header, so value 0
                    // lands on item 1.
                    if (ContentSort.Others == oneEnum)
                        index = ContentTypeListBox.Items.Count - 1;
                    else
                        index = Convert.ToInt32(oneEnum) + 1;

                    ContentTypeListBox.SelectedItems.Add(ContentTypeListBox.Items[index]);
                }

                if (ContentTypeListBox.SelectedItems.Count == 0)
                {
                    ContentTypeHeaderIsChecked = true;

                    for (var i = 1; i < CONTENTSORTENUMCOUNT; ++i)
                        ContentTypeListBox.SelectedItems.Add(ContentTypeListBox.Items[i]);
                }
            }
        }

        /// <summary>
        /// With a partial header, item i becomes (ContentSort)(i-1), so item 5 gives value 4, apart
        /// from the last item. A checked header gives [All] and an unchecked one an empty list,
        /// matching the two special cases in DisplayContentType.
        /// </summary>
        private List<ContentSort> FindShowContentType()
        {
            var resList = new List<ContentSort>();

            if (ContentTypeHeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < CONTENTSORTENUMCOUNT; ++i)
                    if (ContentTypeListBox.SelectedItems.Contains(ContentTypeListBox.Items[i]))
                    {
                        ContentSort sortEnum;
                        // Index 13 is the last item, その他 (the genre code IsContent reads as
                        // Others), and pairs with the Items.Count - 1 used for Others in
                        // DisplayContentType. It has to stay equal to CONTENTSORTENUMCOUNT - 1 if
                        // items are added or removed.
                        if (13 == i)
                            sortEnum = ContentSort.Others;
                        else
                            sortEnum = (ContentSort) (i - 1);
                        resList.Add(sortEnum);
                    }
            }
            else if ((bool) ContentTypeHeaderIsChecked)
            {
                resList.Add(ContentSort.All);
            }

            return resList;
        }

        /// <summary>
        /// Same header and item logic as TimeZoneListBox_SelectionChanged, over the 13 genre items.
        /// </summary>
        private void ContentTypeListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            if (changedItem != lb.Items[0])
            {
                JugeContentTypeHeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((ContentTypeHeaderIsChecked ?? false) || (ContentTypeHeaderIsChecked == null))
            {
                ContentTypeHeaderIsChecked = false;
                ContentTypeListBox.SelectedItems.Clear();
                return;
            }

            ContentTypeListBox.SelectedItems.Remove(lb.Items[0]);
            ContentTypeHeaderIsChecked = true;

            for (var i = 1; i < CONTENTSORTENUMCOUNT; ++i)
                ContentTypeListBox.SelectedItems.Add(ContentTypeListBox.Items[i]);
        }

        /// <summary>
        /// Header check box click for the genre list. Checked selects items 1 to 13; unchecked
        /// clears everything. IsChecked must not be null here.
        /// </summary>
        private void ContentTypeHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    ContentTypeHeaderIsChecked = true;

                    for (var i = 1; i < CONTENTSORTENUMCOUNT; ++i)
                        ContentTypeListBox.SelectedItems.Add(ContentTypeListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    ContentTypeHeaderIsChecked = false;
                    ContentTypeListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Example: all 13 genre items selected without row 0 gives a target of 13, so the header
        /// becomes true; 12 of them gives null.
        /// </summary>
        private void JugeContentTypeHeaderState(ListBox lb)
        {
            var count = CONTENTSORTENUMCOUNT;

            if (!ContentTypeListBox.SelectedItems.Contains(lb.Items[0]))
                count = CONTENTSORTENUMCOUNT - 1;

            if (count == ContentTypeListBox.SelectedItems.Count)
                ContentTypeHeaderIsChecked = true;
            else if (ContentTypeListBox.SelectedItems.Count == 0)
                ContentTypeHeaderIsChecked = false;
            else
                ContentTypeHeaderIsChecked = null;
        }

        #endregion

        #region Time Length

        /// <summary>
        /// Time-length choice kept on the control instead of in the search info. DisplayTimeLength
        /// reads it and CombinationData replaces it with FindShowTimeLenght's result.
        /// </summary>
        private List<PlayTime> _currentTabTimeLengthList = new List<PlayTime>();
        private bool? _timeLengthHeaderIsChecked = false;

        /// <summary>
        /// The setter keeps the caller's list by reference; CombinationData later swaps in a new
        /// list rather than changing this one.
        /// </summary>
        public List<PlayTime> CurrentTabTimeLengthList
        {
            get { return _currentTabTimeLengthList; }
            set { _currentTabTimeLengthList = value; }
        }

        /// <summary>
        /// Tri-state header for the length list; the true state is saved as [PlayTime.NoAppoint].
        /// </summary>
        public bool? TimeLengthHeaderIsChecked
        {
            get { return _timeLengthHeaderIsChecked; }
            set
            {
                _timeLengthHeaderIsChecked = value;
                OnPropertyChanged("TimeLengthHeaderIsChecked");
            }
        }

        /// <summary>
        /// Matches values through each item's Tag, a string holding the PlayTime number, instead of
        /// through positions: value 3 selects the item whose Tag is "3". Every item must be a
        /// ListBoxItem with a string or null Tag, or the casts throw. The inner loop stops at the
        /// first match, and a value with no matching Tag selects nothing.
        /// </summary>
        private void DisplayTimeLength()
        {
            TimeLengthListBox.SelectedItems.Clear();

            if (CurrentTabTimeLengthList.Count == 0)
            {
                TimeLengthHeaderIsChecked = false;
                return;
            }

            // A single entry whose numeric value is 0 stands for "any" and checks the header.
            if (CurrentTabTimeLengthList[0] == 0 &&
                CurrentTabTimeLengthList.Count == 1)
            {
                TimeLengthHeaderIsChecked = true;

                for (var i = 1; i < PLAYTIMEENUMCOUNT; ++i)
                    TimeLengthListBox.SelectedItems.Add(TimeLengthListBox.Items[i]);

                return;
            }

            if (CurrentTabTimeLengthList.Count > 0)
            {
                TimeLengthHeaderIsChecked = null;

                foreach (var oneEnum in CurrentTabTimeLengthList)
                    foreach (ListBoxItem item in TimeLengthListBox.Items)
                        if ((string) item.Tag == ((int) oneEnum).ToString())
                        {
                            TimeLengthListBox.SelectedItems.Add(item);
                            break;
                        }

                if (TimeLengthListBox.SelectedItems.Count == 0)
                {
                    TimeLengthHeaderIsChecked = true;

                    for (var i = 1; i < PLAYTIMEENUMCOUNT; ++i)
                        TimeLengthListBox.SelectedItems.Add(TimeLengthListBox.Items[i]);
                }
            }
        }

        /// <summary>
        /// With a partial header, each selected item from 1 to 5 contributes int.Parse of its Tag
        /// cast to PlayTime, so every Tag must be a decimal integer string. A checked header gives
        /// [NoAppoint] and an unchecked one an empty list.
        /// </summary>
        private List<PlayTime> FindShowTimeLenght()
        {
            var resList = new List<PlayTime>();

            if (TimeLengthHeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < PLAYTIMEENUMCOUNT; ++i)
                    if (TimeLengthListBox.SelectedItems.Contains(TimeLengthListBox.Items[i]))
                    {
                        var playTimeValue = int.Parse(
                            (string) (TimeLengthListBox.Items[i] as ListBoxItem).Tag);
                        resList.Add((PlayTime) playTimeValue);
                    }
            }
            else if ((bool) TimeLengthHeaderIsChecked)
            {
                resList.Add(PlayTime.NoAppoint);
            }

            return resList;
        }

        /// <summary>
        /// Same header and item logic as TimeZoneListBox_SelectionChanged, over length items 1 to
        /// 5. When clearing, row 0 is deselected before the whole selection is cleared.
        /// </summary>
        private void TimeLenghtListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            if (changedItem != lb.Items[0])
            {
                JugeTimeLengthHeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((TimeLengthHeaderIsChecked ?? false) || (TimeLengthHeaderIsChecked == null))
            {
                TimeLengthListBox.SelectedItems.Remove(lb.Items[0]);
                TimeLengthHeaderIsChecked = false;
                TimeLengthListBox.SelectedItems.Clear();
                return;
            }

            TimeLengthListBox.SelectedItems.Remove(lb.Items[0]);
            TimeLengthHeaderIsChecked = true;
            for (var i = 1; i < PLAYTIMEENUMCOUNT; ++i)
                TimeLengthListBox.SelectedItems.Add(TimeLengthListBox.Items[i]);
        }

        /// <summary>
        /// Header check box click for the length list: checked selects items 1 to 5, unchecked
        /// clears the selection.
        /// </summary>
        private void TimeLengthHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    TimeLengthHeaderIsChecked = true;

                    for (var i = 1; i < PLAYTIMEENUMCOUNT; ++i)
                        TimeLengthListBox.SelectedItems.Add(TimeLengthListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    TimeLengthHeaderIsChecked = false;
                    TimeLengthListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Example with PLAYTIMEENUMCOUNT 6: items 1 to 5 selected without row 0 gives a target of
        /// 5 and a true header; three of them gives null.
        /// </summary>
        private void JugeTimeLengthHeaderState(ListBox lb)
        {
            var count = PLAYTIMEENUMCOUNT;

            if (!TimeLengthListBox.SelectedItems.Contains(lb.Items[0]))
                count = PLAYTIMEENUMCOUNT - 1;

            if (count == TimeLengthListBox.SelectedItems.Count)
                TimeLengthHeaderIsChecked = true;
            else if (TimeLengthListBox.SelectedItems.Count == 0)
                TimeLengthHeaderIsChecked = false;
            else
                TimeLengthHeaderIsChecked = null;
        }

        #endregion

        #region Broadcast

        /// <summary>
        /// Tri-state header for the broadcast list; the true state is saved as
        /// [SettingBroadcastType.Unknown].
        /// </summary>
        private bool? _broadcastHeaderIsChecked = false;

        public bool? BroadcastHeaderIsChecked
        {
            get { return _broadcastHeaderIsChecked; }
            set
            {
                _broadcastHeaderIsChecked = value;
                OnPropertyChanged("BroadcastHeaderIsChecked");
            }
        }

        // delete TalleLix list 
        private void initializeBroadcastListBoxItem()
        {
            // When the device manager reports bctTalleLix disabled, the item at position 5 is
            // removed. BROADCASTTYPECOUNT is then taken from the remaining item count, so every
            // broadcast loop and FindShowBroadcast cover only the items present. Because the field
            // is static, the last control constructed sets it for all instances.
            if (!ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTalleLix)
            {
                BroadcastListBox.Items.RemoveAt(5);
            }

            BROADCASTTYPECOUNT = BroadcastListBox.Items.Count;
        }

        /// <summary>
        /// Same header and item logic as TimeZoneListBox_SelectionChanged, with the item count
        /// taken from BROADCASTTYPECOUNT.
        /// </summary>
        private void BroadcastListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            if (changedItem != lb.Items[0])
            {
                JugeBroadcastHeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((BroadcastHeaderIsChecked ?? false) || (BroadcastHeaderIsChecked == null))
            {
                BroadcastHeaderIsChecked = false;
                BroadcastListBox.SelectedItems.Clear();
                return;
            }

            BroadcastListBox.SelectedItems.Remove(lb.Items[0]);
            BroadcastHeaderIsChecked = true;
            for (var i = 1; i < BROADCASTTYPECOUNT; ++i)
                BroadcastListBox.SelectedItems.Add(BroadcastListBox.Items[i]);
        }

        /// <summary>
        /// Example with six items: the real items 1 to 5 all selected without row 0 gives a target
        /// of 5 and a true header. With position 5 removed, the target is 4.
        /// </summary>
        private void JugeBroadcastHeaderState(ListBox lb)
        {
            var count = BROADCASTTYPECOUNT;


            if (!BroadcastListBox.SelectedItems.Contains(lb.Items[0]))
                count = BROADCASTTYPECOUNT - 1;

            if (count == BroadcastListBox.SelectedItems.Count)
                BroadcastHeaderIsChecked = true;
            else if (BroadcastListBox.SelectedItems.Count == 0)
                BroadcastHeaderIsChecked = false;
            else
                BroadcastHeaderIsChecked = null;
        }

        /// <summary>
        /// Header check box click for the broadcast list; the range of items it selects follows
        /// BROADCASTTYPECOUNT.
        /// </summary>
        private void BroadcastHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    BroadcastHeaderIsChecked = true;

                    for (var i = 1; i < BROADCASTTYPECOUNT; ++i)
                        BroadcastListBox.SelectedItems.Add(BroadcastListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    BroadcastHeaderIsChecked = false;
                    BroadcastListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// A single Unknown means all and an empty list none. Otherwise each stored type selects
        /// the position given by BroadcastType2Index, so HKuroTV needs position 5 to exist, and an
        /// unlisted type selects row 0, the header row.
        /// </summary>
        private void DisplayBroadcast()
        {
            BroadcastListBox.SelectedItems.Clear();

            if (_currentTabSearchInfo.BroadCastInfoList.Count == 0)
            {
                BroadcastHeaderIsChecked = false;
                return;
            }

            if (_currentTabSearchInfo.BroadCastInfoList[0] == SettingBroadcastType.Unknown &&
                _currentTabSearchInfo.BroadCastInfoList.Count == 1)
            {
                BroadcastHeaderIsChecked = true;

                for (var i = 1; i < BROADCASTTYPECOUNT; ++i)
                    BroadcastListBox.SelectedItems.Add(BroadcastListBox.Items[i]);

                return;
            }

            if (_currentTabSearchInfo.BroadCastInfoList.Count > 0)
            {
                BroadcastHeaderIsChecked = null;

                foreach (var oneEnum in _currentTabSearchInfo.BroadCastInfoList)
                    BroadcastListBox.SelectedItems.Add(BroadcastListBox.Items[BroadcastType2Index(oneEnum)]);

                if (BroadcastListBox.SelectedItems.Count == 0)
                {
                    BroadcastHeaderIsChecked = true;

                    for (var i = 1; i < BROADCASTTYPECOUNT; ++i)
                        BroadcastListBox.SelectedItems.Add(BroadcastListBox.Items[i]);
                }
            }
        }

        /// <summary>
        /// Fixed position per broadcast type: Unknown 0, Winepg 1, GRhythmECO 2, FreeCSECO 3,
        /// WineTAKECard 4, HKuroTV 5. Any other value gets 0.
        /// </summary>
        private int BroadcastType2Index(SettingBroadcastType type)
        {
            var index = 0;

            switch (type)
            {
                case SettingBroadcastType.Unknown:
                    index = 0;
                    break;
                case SettingBroadcastType.Winepg:
                    index = 1;
                    break;
                case SettingBroadcastType.GRhythmECO:
                    index = 2;
                    break;
                case SettingBroadcastType.FreeCSECO:
                    index = 3;
                    break;
                case SettingBroadcastType.WineTAKECard:
                    index = 4;
                    break;
                case SettingBroadcastType.HKuroTV:
                    index = 5;
                    break;
            }

            return index;
        }

        /// <summary>
        /// Inverse of BroadcastType2Index. FindShowBroadcast calls it with positions 1 to
        /// BROADCASTTYPECOUNT-1, so position 5 is reached only while that item is present, and
        /// other numbers give Unknown.
        /// </summary>
        private SettingBroadcastType Index2BroadcastType(int index)
        {
            var type = SettingBroadcastType.Unknown;

            switch (index)
            {
                case 0:
                    type = SettingBroadcastType.Unknown;
                    break;
                case 1:
                    type = SettingBroadcastType.Winepg;
                    break;
                case 2:
                    type = SettingBroadcastType.GRhythmECO;
                    break;
                case 3:
                    type = SettingBroadcastType.FreeCSECO;
                    break;
                case 4:
                    type = SettingBroadcastType.WineTAKECard;
                    break;
                case 5:
                    type = SettingBroadcastType.HKuroTV;
                    break;
            }

            return type;
        }

        /// <summary>
        /// With a partial header, the selected positions map through Index2BroadcastType, so items
        /// 1 and 3 give [Winepg, FreeCSECO]. A checked header gives [Unknown] as "all" and an
        /// unchecked one an empty list.
        /// </summary>
        private List<SettingBroadcastType> FindShowBroadcast()
        {
            var resList = new List<SettingBroadcastType>();

            if (BroadcastHeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < BROADCASTTYPECOUNT; ++i)
                    if (BroadcastListBox.SelectedItems.Contains(BroadcastListBox.Items[i]))
                    {
                        var broadcastType = Index2BroadcastType(i);
                        resList.Add(broadcastType);
                    }
            }
            else if ((bool) BroadcastHeaderIsChecked)
            {
                resList.Add(SettingBroadcastType.Unknown);
            }

            return resList;
        }

        #endregion

        #region Recordtype2

        private bool? _recordType2HeaderIsChecked = false;

        /// <summary>
        ///     ListBoxHead的CheckBox是否被选中
        ///     true:      任意选中的状态
        ///     false:     未选中任何项的状态
        ///     null:      指定几种的状态
        /// </summary>
        public bool? RecordType2HeaderIsChecked
        {
            get { return _recordType2HeaderIsChecked; }
            set
            {
                _recordType2HeaderIsChecked = value;
                OnPropertyChanged("RecordType2HeaderIsChecked");
            }
        }

        /// <summary>
        /// Same header and item logic as TimeZoneListBox_SelectionChanged, over record-type items 1
        /// to 5.
        /// </summary>
        private void RecordType2ListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            if (changedItem != lb.Items[0]) //改变的Item不为ListBoxHead
            {
                JugeRecordType2HeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((RecordType2HeaderIsChecked ?? false) || (RecordType2HeaderIsChecked == null))
            {
                RecordType2HeaderIsChecked = false;
                RecordType2ListBox.SelectedItems.Clear();
                return;
            }

            RecordType2ListBox.SelectedItems.Remove(lb.Items[0]);
            RecordType2HeaderIsChecked = true;
            for (var i = 1; i < RECORDTYPE2COUNT; ++i)
                RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[i]);
        }

        /// <summary>
        /// Example with RECORDTYPE2COUNT 6: items 1 to 5 selected without row 0 gives a target of 5
        /// and a true header; none selected gives false.
        /// </summary>
        private void JugeRecordType2HeaderState(ListBox lb)
        {
            var count = RECORDTYPE2COUNT;

            if (!RecordType2ListBox.SelectedItems.Contains(lb.Items[0]))
                count = RECORDTYPE2COUNT - 1;

            if (count == RecordType2ListBox.SelectedItems.Count)
                RecordType2HeaderIsChecked = true;
            else if (RecordType2ListBox.SelectedItems.Count == 0)
                RecordType2HeaderIsChecked = false;
            else
                RecordType2HeaderIsChecked = null;
        }

        /// <summary>
        /// Header check box click for the record-type list: checked selects items 1 to 5, unchecked
        /// clears the selection. IsChecked must be true or false.
        /// </summary>
        private void RecordType2HeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    RecordType2HeaderIsChecked = true;

                    for (var i = 1; i < RECORDTYPE2COUNT; ++i)
                        RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    RecordType2HeaderIsChecked = false;
                    RecordType2ListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        ///     在listbox中显示已经选中的条目
        /// </summary>
        private void DisplayRecordType2()
        {
            // An empty stored list unchecks the header. A single AllProgram checks it and selects
            // items 1 to 5. Otherwise each value picks a position as described below, and a
            // position outside 0 to 5 throws ArgumentOutOfRangeException.
            RecordType2ListBox.SelectedItems.Clear();

            if (_currentTabSearchInfo.RecordType2List.Count == 0)
            {
                RecordType2HeaderIsChecked = false;
                return;
            }

            // RecordType enum is AllProgram?
            if (_currentTabSearchInfo.RecordType2List[0] == AppMSRecordType.AllProgram &&
                _currentTabSearchInfo.RecordType2List.Count == 1)
            {
                RecordType2HeaderIsChecked = true;

                for (var i = 1; i < RECORDTYPE2COUNT; ++i)
                    RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[i]);

                return;
            }

            if (_currentTabSearchInfo.RecordType2List.Count > 0)
            {
                RecordType2HeaderIsChecked = null;

                foreach (var oneEnum in _currentTabSearchInfo.RecordType2List)
                {
                    // The list-box position is the enum's numeric value except for FreeProgram
                    // (Free, 6), which goes one slot earlier, mirroring FindShowRecordType2, where
                    // item 4 is saved as MultiBroadCast (SpecialRecord, 4) and item 5 as FreeProgram.
                    var oneIndex = (int) oneEnum;
                    if (AppMSRecordType.FreeProgram == oneEnum)
                        RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[oneIndex - 1]);
                    else
                        RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[oneIndex]);
                }

                if (RecordType2ListBox.SelectedItems.Count == 0)
                {
                    RecordType2HeaderIsChecked = true;

                    for (var i = 1; i < RECORDTYPE2COUNT; ++i)
                        RecordType2ListBox.SelectedItems.Add(RecordType2ListBox.Items[i]);
                }
            }
        }

        /// <summary>
        ///     计算选中的RecordType
        /// </summary>
        /// <returns></returns>
        private List<AppMSRecordType> FindShowRecordType2()
        {
            // A checked header saves [AllProgram] and an unchecked one an empty list, mirroring
            // the single-AllProgram and empty checks in DisplayRecordType2.
            var resList = new List<AppMSRecordType>();

            if (RecordType2HeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < RECORDTYPE2COUNT; ++i)
                    if (RecordType2ListBox.SelectedItems.Contains(RecordType2ListBox.Items[i]))
                    {
                        // Items 1 to 3 map to the enum value with the same number; items 4 and 5
                        // are saved as MultiBroadCast and FreeProgram, as DisplayRecordType2 reads them.
                        var recordType2Enum = (AppMSRecordType) i;
                        if (i == 4)
                            recordType2Enum = AppMSRecordType.MultiBroadCast;
                        else if (i == 5)
                            recordType2Enum = AppMSRecordType.FreeProgram;

                        resList.Add(recordType2Enum);
                    }
            }
            else if ((bool) RecordType2HeaderIsChecked)
            {
                resList.Add(AppMSRecordType.AllProgram);
            }

            return resList;
        }

        /// <summary>
        /// Turns a hex string into one UTF-16 character. The string is parsed into bytes, and bytes
        /// 3 and 2 are taken in that order and decoded as little-endian UTF-16, so the character's
        /// code is the value of hex digits 5 to 8. With the made-up input "AABBCCDD" the bytes are
        /// AA BB CC DD, the pair is DD CC, and the result is U+CCDD. Fewer than eight hex digits
        /// throw IndexOutOfRangeException.
        /// </summary>
        private string UnicodeToString(string KeyWord)
        {
            var byteArray = StringToByteArray(KeyWord);
            var convertByte = new byte[]
            {
                byteArray[3],
                byteArray[2]
            };
            return System.Text.Encoding.Unicode.GetString(convertByte);
        }

        /// <summary>
        /// Parses two hex digits at a time through a lookup table of the 256 upper-case pairs "00"
        /// to "FF", rebuilt on every call. Lower-case digits miss the table and throw
        /// KeyNotFoundException, and an odd length makes the last Substring throw
        /// ArgumentOutOfRangeException. An enum's ToString("X") yields upper-case digits, which
        /// fits this table.
        /// </summary>
        private byte[] StringToByteArray(string str)
        {
            var dic = new Dictionary<string, byte>();
            for (var i = 0; i <= 0xFF; i++)
            {
                dic.Add(i.ToString("X2"), (byte) i);
            }
            var li = new List<byte>();
            for (var i = 0; i < str.Length; i += 2)
            {
                li.Add(dic[str.Substring(i, 2)]);
            }
            return li.ToArray();
        }

        private string _recordType2Header_News = string.Empty;

        public string RecordType2Header_News
        {
            get
            {
                // Recomputed on every read: the hex form of the KeyWordEnum value goes through
                // UnicodeToString, and the single character is inserted into the format string
                // found under the resource key. The property never raises PropertyChanged, so a
                // binding takes the text once unless something else makes it read again.
                _recordType2Header_News = UnicodeToString(KeyWordEnum.KwAbbtNews.ToString("X"));
                _recordType2Header_News =
                    string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_03_01"),
                                           _recordType2Header_News);

                return _recordType2Header_News;
            }
        }

        private string _recordType2Header_RePlay = string.Empty;

        public string RecordType2Header_RePlay
        {
            get
            {
                // Same construction as RecordType2Header_News, with a different keyword value and
                // resource key.
                _recordType2Header_RePlay = UnicodeToString(KeyWordEnum.KwAbbtRerun.ToString("X"));
                _recordType2Header_RePlay =
                    string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_04_01"),
                                  _recordType2Header_RePlay);

                return _recordType2Header_RePlay;
            }
        }

        private string _recordType2Header_End = string.Empty;

        public string RecordType2Header_End
        {
            get
            {
                // Same construction as RecordType2Header_News; only the keyword value and the
                // resource key differ.
                _recordType2Header_End = UnicodeToString(KeyWordEnum.KwAbbtLast.ToString("X"));
                _recordType2Header_End =
                    string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_05_01"),
                                  _recordType2Header_End);

                return _recordType2Header_End;
            }
        }

        private string _recordType2Header_Free = string.Empty;

        public string RecordType2Header_Free
        {
            get 
            {
                // Same construction as RecordType2Header_News, using the KwFree value and its own
                // resource key.
                _recordType2Header_Free = UnicodeToString(KeyWordEnum.KwFree.ToString("X"));
                _recordType2Header_Free =
                    string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_07_01"),
                                  _recordType2Header_Free);
                return _recordType2Header_Free;
            }
        }

        private string _recordType2Header_Multi = string.Empty;

        public string RecordType2Header_Multi
        {
            get 
            {
                // Four KeyWordEnum values are each turned into one character and passed as the
                // four format arguments of a single resource string, in the order shown.
                var fristStr = UnicodeToString(KeyWordEnum.Kw1Seg.ToString("X"));
                var secondStr = UnicodeToString(KeyWordEnum.KwMutil.ToString("X"));
                var thridStr = UnicodeToString(KeyWordEnum.KwDataBroadcast.ToString("X"));
                var fourStr = UnicodeToString(KeyWordEnum.KwCastDataBroad.ToString("X"));
                _recordType2Header_Multi =
                    string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_06_01"),
                                  fristStr, secondStr,
                                  thridStr, fourStr);
                return _recordType2Header_Multi;
            }
        }

        #endregion

        #region VideoType

        private bool? _videoTypeHeaderIsChecked = false;

        /// <summary>
        ///     ListBoxHead的CheckBox是否被选中
        ///     true:      任意选中的状态
        ///     false:     未选中任何项的状态
        ///     null:      指定几种的状态
        /// </summary>
        public bool? VideoTypeHeaderIsChecked
        {
            get { return _videoTypeHeaderIsChecked; }
            set
            {
                _videoTypeHeaderIsChecked = value;
                OnPropertyChanged("VideoTypeHeaderIsChecked");
            }
        }

        /// <summary>
        /// Same header and item logic as TimeZoneListBox_SelectionChanged, over video items 1 to 4.
        /// </summary>
        private void VideoTypeListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            if (changedItem != lb.Items[0]) //改变的Item不为ListBoxHead
            {
                JugeVideoTypeHeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((VideoTypeHeaderIsChecked ?? false) || (VideoTypeHeaderIsChecked == null))
            {
                VideoTypeHeaderIsChecked = false;
                VideoTypeListBox.SelectedItems.Clear();
                return;
            }

            VideoTypeListBox.SelectedItems.Remove(lb.Items[0]);
            VideoTypeHeaderIsChecked = true;

            for (var i = 1; i < VIDEOTYPECOUNT; ++i)
                VideoTypeListBox.SelectedItems.Add(VideoTypeListBox.Items[i]);
        }

        /// <summary>
        /// Example with VIDEOTYPECOUNT 5: items 1 to 4 selected without row 0 gives a target of 4
        /// and a true header; one of them gives null.
        /// </summary>
        private void JugeVideoTypeHeaderState(ListBox lb)
        {
            var count = VIDEOTYPECOUNT;

            if (!VideoTypeListBox.SelectedItems.Contains(lb.Items[0]))
                count = VIDEOTYPECOUNT - 1;

            if (count == VideoTypeListBox.SelectedItems.Count)
                VideoTypeHeaderIsChecked = true;
            else if (VideoTypeListBox.SelectedItems.Count == 0)
                VideoTypeHeaderIsChecked = false;
            else
                VideoTypeHeaderIsChecked = null;
        }

        /// <summary>
        /// Header check box click for the video list: checked selects items 1 to 4, unchecked
        /// clears the selection.
        /// </summary>
        private void VideoTypeHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    VideoTypeHeaderIsChecked = true;

                    for (var i = 1; i < VIDEOTYPECOUNT; ++i)
                        VideoTypeListBox.SelectedItems.Add(VideoTypeListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    VideoTypeHeaderIsChecked = false;
                    VideoTypeListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        ///     在listbox中显示已经选中的条目
        /// </summary>
        private void DisplayVideoType()
        {
            // A single Any checks the header and an empty list unchecks it. Otherwise each stored
            // value selects the item at its numeric value, so value 2 selects item 2, and a value
            // outside 0 to 4 throws ArgumentOutOfRangeException.
            VideoTypeListBox.SelectedItems.Clear();

            if (_currentTabSearchInfo.VideoTypeList.Count == 0)
            {
                VideoTypeHeaderIsChecked = false;
                return;
            }

            // VideoType enum is Any?
            if (_currentTabSearchInfo.VideoTypeList[0] == AppMSVideoType.Any &&
                _currentTabSearchInfo.VideoTypeList.Count == 1)
            {
                VideoTypeHeaderIsChecked = true;

                for (var i = 1; i < VIDEOTYPECOUNT; ++i)
                    VideoTypeListBox.SelectedItems.Add(VideoTypeListBox.Items[i]);

                return;
            }

            if (_currentTabSearchInfo.VideoTypeList.Count > 0)
            {
                VideoTypeHeaderIsChecked = null;

                foreach (var oneEnum in _currentTabSearchInfo.VideoTypeList)
                {
                    var oneIndex = (int) oneEnum;
                    VideoTypeListBox.SelectedItems.Add(VideoTypeListBox.Items[oneIndex]);
                }

                if (VideoTypeListBox.SelectedItems.Count == 0)
                {
                    VideoTypeHeaderIsChecked = true;

                    for (var i = 1; i < VIDEOTYPECOUNT; ++i)
                        VideoTypeListBox.SelectedItems.Add(VideoTypeListBox.Items[i]);
                }
            }
        }

        /// <summary>
        ///     计算选中的VideoRecordType
        /// </summary>
        /// <returns></returns>
        private List<AppMSVideoType> FindShowVideoType()
        {
            // With a partial header, item i becomes (AppMSVideoType)i, so item 3 gives value 3. A
            // checked header gives [Any] and an unchecked one an empty list.
            var resList = new List<AppMSVideoType>();

            if (VideoTypeHeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < VIDEOTYPECOUNT; ++i)
                    if (VideoTypeListBox.SelectedItems.Contains(VideoTypeListBox.Items[i]))
                    {
                        var videoTypeEnum = (AppMSVideoType) i;
                        resList.Add(videoTypeEnum);
                    }
            }
            else if ((bool) VideoTypeHeaderIsChecked)
            {
                resList.Add(AppMSVideoType.Any);
            }

            return resList;
        }

        #endregion

        #region AudioType

        private bool? _audioTypeHeaderIsChecked = false;

        /// <summary>
        ///     ListBoxHead的CheckBox是否被选中
        ///     true:      任意选中的状态
        ///     false:     未选中任何项的状态
        ///     null:      指定几种的状态
        /// </summary>
        public bool? AudioTypeHeaderIsChecked
        {
            get { return _audioTypeHeaderIsChecked; }
            set
            {
                _audioTypeHeaderIsChecked = value;
                OnPropertyChanged("AudioTypeHeaderIsChecked");
            }
        }

        /// <summary>
        /// Same header and item logic as TimeZoneListBox_SelectionChanged, over audio items 1 to 4.
        /// </summary>
        private void AudioTypeListBox_SelectionChanged(
            object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem changedItem = new ListBoxItem();
            if (e.AddedItems.Count > 0)
                changedItem = e.AddedItems[0] as ListBoxItem;
            else if (e.RemovedItems.Count > 0)
                changedItem = e.RemovedItems[0] as ListBoxItem;

            if (lb == null)
                return;

            if (changedItem != lb.Items[0]) //改变的Item不为ListBoxHead
            {
                JugeAudioTypeHeaderState(lb);
                NoticeUIValueChanged();
                return;
            }

            if ((AudioTypeHeaderIsChecked ?? false) || (AudioTypeHeaderIsChecked == null))
            {
                AudioTypeHeaderIsChecked = false;
                AudioTypeListBox.SelectedItems.Clear();
                return;
            }

            AudioTypeListBox.SelectedItems.Remove(lb.Items[0]);
            AudioTypeHeaderIsChecked = true;

            for (var i = 1; i < AUDIOTYPECOUNT; ++i)
                AudioTypeListBox.SelectedItems.Add(AudioTypeListBox.Items[i]);
        }

        /// <summary>
        /// Example with AUDIOTYPECOUNT 5: items 1 to 4 selected without row 0 gives a target of 4
        /// and a true header.
        /// </summary>
        private void JugeAudioTypeHeaderState(ListBox lb)
        {
            var count = AUDIOTYPECOUNT;

            if (!AudioTypeListBox.SelectedItems.Contains(lb.Items[0]))
                count = AUDIOTYPECOUNT - 1;

            if (count == AudioTypeListBox.SelectedItems.Count)
                AudioTypeHeaderIsChecked = true;
            else if (AudioTypeListBox.SelectedItems.Count == 0)
                AudioTypeHeaderIsChecked = false;
            else
                AudioTypeHeaderIsChecked = null;
        }

        /// <summary>
        /// Header check box click for the audio list: checked selects items 1 to 4, unchecked
        /// clears the selection.
        /// </summary>
        private void AudioTypeHeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;

            if (null != cb)
            {
                if (cb.IsChecked.Value.Equals(true))
                {
                    AudioTypeHeaderIsChecked = true;

                    for (var i = 1; i < AUDIOTYPECOUNT; ++i)
                        AudioTypeListBox.SelectedItems.Add(AudioTypeListBox.Items[i]);
                }
                else if (cb.IsChecked.Value.Equals(false))
                {
                    AudioTypeHeaderIsChecked = false;
                    AudioTypeListBox.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        ///     在listbox中显示已经选中的条目
        /// </summary>
        private void DisplayAudioType()
        {
            // Mirrors DisplayVideoType: a single Any means all, an empty list none, and otherwise
            // each value selects the item at its numeric position, which must lie within 0 to 4.
            AudioTypeListBox.SelectedItems.Clear();

            if (_currentTabSearchInfo.AudioTypeList.Count == 0)
            {
                AudioTypeHeaderIsChecked = false;
                return;
            }

            // AudioType enum is Any?
            if (_currentTabSearchInfo.AudioTypeList[0] == AppMSAudioType.Any &&
                _currentTabSearchInfo.AudioTypeList.Count == 1)
            {
                AudioTypeHeaderIsChecked = true;

                for (var i = 1; i < AUDIOTYPECOUNT; ++i)
                    AudioTypeListBox.SelectedItems.Add(AudioTypeListBox.Items[i]);

                return;
            }

            if (_currentTabSearchInfo.AudioTypeList.Count > 0)
            {
                AudioTypeHeaderIsChecked = null;

                foreach (var oneEnum in _currentTabSearchInfo.AudioTypeList)
                {
                    var oneIndex = (int) oneEnum;
                    AudioTypeListBox.SelectedItems.Add(AudioTypeListBox.Items[oneIndex]);
                }

                if (AudioTypeListBox.SelectedItems.Count == 0)
                {
                    AudioTypeHeaderIsChecked = true;

                    for (var i = 1; i < AUDIOTYPECOUNT; ++i)
                        AudioTypeListBox.SelectedItems.Add(AudioTypeListBox.Items[i]);
                }
            }
        }

        /// <summary>
        ///     计算选中的AudioRecordType
        /// </summary>
        /// <returns></returns>
        private List<AppMSAudioType> FindShowAudioType()
        {
            // With a partial header, item i becomes (AppMSAudioType)i. A checked header gives
            // [Any] and an unchecked one an empty list.
            var resList = new List<AppMSAudioType>();

            if (AudioTypeHeaderIsChecked == null)
            {
                var i = 0;
                for (i = 1; i < AUDIOTYPECOUNT; ++i)
                    if (AudioTypeListBox.SelectedItems.Contains(AudioTypeListBox.Items[i]))
                    {
                        var audioTypeEnum = (AppMSAudioType) i;
                        resList.Add(audioTypeEnum);
                    }
            }
            else if ((bool) AudioTypeHeaderIsChecked)
            {
                resList.Add(AppMSAudioType.Any);
            }

            return resList;
        }

        #endregion

        #region Pay除外

        /// <summary>
        /// Backing field for AudioVideoIsEnabled. It is written only by UpdateAudioVideoIsEnabled,
        /// on each refresh and on each main-device change, and starts false until the first
        /// refresh.
        /// </summary>
        private bool _audioVideoIsEnabled;

        /// <summary>
        /// 播放除外是否可编辑
        /// </summary>
        public bool AudioVideoIsEnabled
        {
            get { return _audioVideoIsEnabled; }
            set
            {
                _audioVideoIsEnabled = value;
                OnPropertyChanged("AudioVideoIsEnabled");
            }
        }

        #endregion
    }
}
