/*
 * Narrows a list of EPG search results by the filter UI's selections: genre, broadcast wave, start
 * hour, duration, free or pay, programme type, video type and audio type. ReSelectEPGWithFilter is
 * the entry point. It first calls UpdateFilterList to rebuild the _selected* lists from the UI
 * filter items, then uses those lists to decide which categories are active. Each item is then run
 * through one Filter…Condition predicate per active category. Several predicates read the UI lists
 * by position rather than the _selected* lists, so the item order of each UI list is part of the
 * contract, and UpdateFilterList must run before any predicate.
 */
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// ExplorationControl.xaml の相互作用ロジック
    /// </summary>
    public partial class EPGExplorationControl : UserControl, INotifyPropertyChanged
    {
#region Filter操作
         /// <summary>
        /// Filter有効状態にある場合、EPG検索結果を再構築する
        /// </summary>
        /// <param name="epgSearchItemList">EPG検索結果</param>
        /// <returns>再構築したEPG検索結果</returns>
        private List<EPGSearchItem> ReSelectEPGWithFilter(List<EPGSearchItem> epgSearchItemList)
        {
            // Returns the input list itself when no category narrows the results, otherwise a new
            // list holding only the items that pass every active category. _isFilterStatus stays
            // true only in the filtered case.
            EPGUICommon.Log.Info("<EPGExplorationControl.xaml.cs> [ReSelectEPGWithFilter] Start", this);

            // Filter有効状態をONにする
            _isFilterStatus = true;

            // Filterの情報を更新する
            UpdateFilterList();

            //戻り値
            List<EPGSearchItem> epgTempSearchItemList = new List<EPGSearchItem>();
            // A missing UI list gives an empty result rather than an unfiltered one.
            if (FilterList == null ||
                FilterListBroadcastingType == null ||
                FilterListTime == null ||
                FilterListFree == null ||
                FilterListLong == null ||
                FilterListRecordType == null ||
                FilterListVideoType == null ||
                FilterListAudioType == null)
            {
                EPGUICommon.Log.Info("<EPGExplorationControl.xaml.cs> [ReSelectEPGWithFilter] Filter is null", this);
                return epgTempSearchItemList;
            }

            // Filter有効状態をOFFにする判定
            if (_selectedContentList.Count == FilterList.Count &&   // ジャンルの選択有無
                _selectedBroadcastingList.Count == FilterListBroadcastingType.Count &&      // 放送波の選択有無
                _selectedTimePeriodList.Count == FilterListTime.Count && // 時間の選択有無
                _selectedTimeLongList.Count == FilterListLong.Count && // 長さの選択有無
                _selectedIsFreeList != null && _selectedIsFreeList.Count > 0 && _selectedIsFreeList[0] == 0 &&
                    // 無料番組の選択有無 
                _selectedRecordTypeList != null && _selectedRecordTypeList.Count > 0 && _selectedRecordTypeList[0] == 0 &&
                    // 番組種別の選択有無 
                _selectedVideoTypeList != null && _selectedVideoTypeList.Count > 0 && _selectedVideoTypeList[0] == 0 &&
                    // ビデオタイプの選択有無 
                _selectedAudioTypeList != null && _selectedAudioTypeList.Count > 0 && _selectedAudioTypeList[0] == 0)
                // オーディオタイプの選択有無 
            {
                // Reaching here means every genre, wave, start-hour and duration item is selected,
                // and each single-choice list starts with its enum's zero value. No category
                // narrows anything, so filtering is switched off.
                EPGUICommon.Log.Info("<EPGExplorationControl.xaml.cs> [ReSelectEPGWithFilter] Filter is not Changed", this);

                // Undoes the flag set at the start, so the flag is true only when a real filter
                // was applied.
                _isFilterStatus = false;
                if (epgSearchItemList != null)
                {
                    // The caller's own list instance is handed back, not a copy.
                    return epgSearchItemList;
                }
                else
                {
                    return epgTempSearchItemList;
                }
            }

            // フィルター全部空にする判定
            if (_selectedContentList.Count == 0 || // ジャンル
                _selectedBroadcastingList.Count == 0 || // 放送波
                _selectedTimePeriodList.Count == 0 || // 時間帯
                _selectedIsFreeList == null || _selectedTimeLongList == null || // 番組の長さ
                _selectedIsFreeList.Count == 0 || // 無料番組の設定
                _selectedRecordTypeList == null || _selectedRecordTypeList.Count == 0 || // 番組種別の設定
                _selectedVideoTypeList == null || _selectedVideoTypeList.Count == 0 || // ビデオタイプ（SD/HD）の設定
                _selectedAudioTypeList == null || _selectedAudioTypeList.Count == 0)
            // オーディオタイプ（ステレオ/ダブルモノ/5.1サラウンドなど）の設定
            {
                // A category with no selection cannot match any item, so the result is empty
                // without scanning the input.
                EPGUICommon.Log.Info("<EPGExplorationControl.xaml.cs> [ReSelectEPGWithFilter] Filter is null", this);
                return epgTempSearchItemList;
            }

            // Filters are active here, so a null input yields an empty list instead of null.
            if (epgSearchItemList == null)
            {
                EPGUICommon.Log.Info("<EPGExplorationControl.xaml.cs> [ReSelectEPGWithFilter] Filter is null", this);
                return epgTempSearchItemList;
            }

            //受信機構で持っているチャンネルリスト取得
            IDeviceManager viewmanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Fetched once per call and passed to FilterBroadcastingTypeCondition, which looks up
            // the item's channel among the receiver's channels.
            Dictionary<BroadcastingType, List<ChannelItem>> myChannelList = viewmanager.GetAllChannelItem(GuideChannelMode.FirstNetTv_TV_RADIO);

            //epgSearchItemListを１件ずつ見ていく
            foreach (EPGSearchItem item in epgSearchItemList)
            {
                // ジャンルでの絞込みを判定
                if (_selectedContentList.Count != FilterList.Count &&
                    !FilterGenerCondition(item))
                    continue;

                // 放送波での絞込みを判定
                if (_selectedBroadcastingList.Count != FilterListBroadcastingType.Count &&
                    !FilterBroadcastingTypeCondition(item, myChannelList))
                    continue;

                // 開始時間での絞込みを判定
                if (_selectedTimePeriodList.Count != FilterListTime.Count &&
                    !FilterTimeCondition(item))
                    continue;

                // 放送時間での絞込みを判定
                if (_selectedTimeLongList.Count != FilterListLong.Count &&
                    !FilterTimeLongCondition(item))
                    continue;

                // Free状態での絞込みを判定
                if (_selectedIsFreeList[0] != SettingRecordType.Normal &&
                    !FilterFreeCondition(item))
                    continue;

                // 番組種別での条件を判定
                if (_selectedRecordTypeList[0] != AppMSRecordType.All &&
                    !FilterRecordTypeCondition(item))
                    continue;

                // オーディオタイプでの条件を判定
                if (_selectedAudioTypeList[0] != AppMSAudioType.All &&
                    !(FilterAudioTypeCondition(item)))
                    continue;

                // ビデオタイプ（SD/HD）での条件を判定
                if (_selectedVideoTypeList[0] != AppMSVideoType.All &&
                    !FilterVideoTypeCondition(item))
                    continue;

                // 色を変更する 
                ChangeGenerColor(item);

                // Reached only when every active category accepted the item. A category is skipped
                // when all its UI items are selected or its first entry is its All or Normal
                // value; for example, with all four start-hour items selected, FilterTimeCondition
                // is never called. ChangeGenerColor runs only on kept items, just before they are
                // added.
                epgTempSearchItemList.Add(item);
            }

            EPGUICommon.Log.Info("<EPGExplorationControl.xaml.cs> [ReSelectEPGWithFilter] end", this);
            // The new list keeps the input order.
            return epgTempSearchItemList;
        }

        /// <summary>
        /// Copies the saved open or closed state onto the search filter button and mirrors the
        /// button's value into EPGUICommon. It then reloads the search word list from the history
        /// manager. It does not touch the _selected* lists.
        /// </summary>
        public void InitFilterStatus(GuideTansakuStatus currentFilterStatus)
        {
            SearchFilterButton.IsSearchFilter = currentFilterStatus.IsOpen;
            EPGUICommon.GuideTansakuFilterStatusIsOpen = SearchFilterButton.IsSearchFilter;

            SearchWordList = _historyManager.HistoryList;
        }
        /// <summary>
        /// Filter情報を更新
        /// </summary>
        private void UpdateFilterList()
        {
            // 番組選択ジャンル情報更新
            _selectedContentList.Clear();
            // Keeps UI order. Each selected keyword is converted with FilterNameToContentName, so
            // FilterGenerCondition compares content sorts rather than display text.
            foreach (var item in FilterList)
            {
                if (item.IsSelected)
                {
                    _selectedContentList.Add(FilterNameToContentName(item.Keyword));
                }
            }

            // 番組選択放送波情報更新
            _selectedBroadcastingList.Clear();
            for (int i = 0; i < FilterListBroadcastingType.Count; i++)
            {
                // The table lookup is substring based: the first entry, in table enumeration
                // order, whose value string contains the item's keyword supplies the key.
                if (FilterListBroadcastingType[i].IsSelected)
                {
                    // 放送波のMatching情報は仕様変更で4⇒7まで増えたので
                    // アイテム名を利用して＋のインデックスを追加する
                    KeyValuePair<SettingBroadcastType, string> matchingKind =
                        filterBroadcastingTypeMatchingTbl.FirstOrDefault
                        (p => p.Value.IndexOf(FilterListBroadcastingType[i].Keyword) > -1);
                    // When no entry matches, FirstOrDefault gives a default pair whose Value is
                    // null, so an unknown keyword adds nothing instead of adding a default key.
                    if (matchingKind.Value != null)
                    {
                        _selectedBroadcastingList.Add(
                            matchingKind.Key
                            );
                    }

                }
            }

            // 番組の放送時間（将来予約リストコンテキストメニューから）
            _selectedTimeLongList.Clear();
            for (int i = 0; i < FilterListLong.Count; i++)
            {
                if (FilterListLong[i].IsSelected)
                {
                    // Duration and start-hour selections are stored by list position. The
                    // predicates later re-read the UI lists at the same positions, so the two must
                    // stay in step.
                    _selectedTimeLongList.Add(FilterTimeLong(i));
                }
            }

            // 番組選択時間情報更新
            _selectedTimePeriodList.Clear();
            for (int i = 0; i < FilterListTime.Count; i++)
            {
                if (FilterListTime[i].IsSelected)
                {
                    _selectedTimePeriodList.Add(
                        FilterNameToTimePeriod(i)
                        );
                }
            }
            //番組種別サブコンテキストメニュー
            _selectedRecordTypeList.Clear();
            // The four single-choice lists are replaced by new lists from their converter methods,
            // so Clear only empties the previous instance. ReSelectEPGWithFilter compares each new
            // list's first element against its All or Normal value.
            _selectedRecordTypeList = FilterListRecordTypeToAppMSRecordTypeList();

            //ビデオ種別サブコンテキストメニュー
            _selectedVideoTypeList.Clear();
            _selectedVideoTypeList = FilterListVideoTypeToAppMSVideoTypeList();

            //オーディオ種別サブコンテキストメニュー
            _selectedAudioTypeList.Clear();
            _selectedAudioTypeList = FilterListAudioTypeToAppMSAudioTypeList();

            //番組有料選択サブコンテキストメニュー
            _selectedIsFreeList.Clear();
            // FilterListFreeToSettingRecordTypeList always returns exactly one entry, so the later
            // reads of _selectedIsFreeList[0] find an element.
            _selectedIsFreeList = FilterListFreeToSettingRecordTypeList();
        }

        /// <summary>
        /// ジャンル選択情報で絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterGenerCondition(EPGSearchItem item)
        {
            // Only the level-1 nibble of each content descriptor is compared. A selected sort
            // whose byte value is 0xFF accepts any item that has at least one descriptor.
            bool IsReturn = false;

            // ジャンル判定を始める
            if (item.EpgItem.ContentList == null || item.EpgItem.ContentList.Count == 0)
            {
                // Items without descriptors cannot match by nibble, so they are kept only when
                // ContentSort.NewOther is among the selections.
                if (_selectedContentList.Contains(ContentSort.NewOther))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            //１－３１ genre list でforeachループして
            foreach (EPGItem.ContentDescriptor itemContentDescriptor in item.EpgItem.ContentList)
            {
                // 選択されたジャンルの情報でループしてみる
                foreach (ContentSort itemContentFilterList in _selectedContentList)
                {
                    // For example, descriptors with level-1 nibbles 2 and 7 and a selected sort
                    // with byte value 7 make the second descriptor match. Both loops then break
                    // and the method returns true.
                    if (itemContentDescriptor.ContentNibbleLevel1 == (byte)(itemContentFilterList) ||
                        (byte)(itemContentFilterList) == 0xFF) // VNTG_GENRE_IGNORE対応
                    {
                        IsReturn = true;
                        break;
                    }
                }
                if (IsReturn) { break; }
            }

            return IsReturn;
        }

        /// <summary>
        /// 放送波選択情報で絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterBroadcastingTypeCondition(EPGSearchItem item, Dictionary<BroadcastingType, List<ChannelItem>> myChannelList)
        {
            // Reads the UI list directly. Positions 0 to 3 map to BS, CS, Ground and
            // Media_Program, and the item matches when any selected position maps to its
            // BroadcastingType.
            bool IsReturn = false;


            for (int i = 0; i < FilterListBroadcastingType.Count; i++)
            {
                if (FilterListBroadcastingType[i].IsSelected)
                {
                    // Positions past 3 keep NONE, so they match only items whose type is NONE.
                    BroadcastingType type = BroadcastingType.NONE;
                    switch (i)
                    {
                        case 0:
                            type = BroadcastingType.BS;
                            break;
                        case 1:
                            type = BroadcastingType.CS;
                            break;
                        case 2:
                            type = BroadcastingType.Ground;
                            break;
                        case 3:
                            type = BroadcastingType.Media_Program;
                            break;
                        default:
                            break;
                    }

                    if (item.EpgItem.BroadcastingType == type)
                    {
                        IsReturn = true;
                        break;
                    }
                }
            }

            // OTHERS（未受信局のEPG情報）対応
            if (FilterListBroadcastingType[FilterListBroadcastingType.Count - 1].IsSelected &&
                myChannelList != null)
            {
                // When the last UI item is selected and a channel list exists, the item also
                // matches if any receiver channel has the same broadcasting type and service id.
                // The break leaves only the inner loop; later passes cannot reset a true result.
                foreach (BroadcastingType type in myChannelList.Keys)
                {
                    foreach (ChannelItem channelItem in myChannelList[type])
                    {
                        if (channelItem.broadcastingType == item.EpgItem.BroadcastingType &&
                            channelItem.channel.serviceId == item.EpgItem.ServiceId)
                        {
                            IsReturn = true;
                            break;
                        }
                    }
                }
            }

            return IsReturn;
        }

        /// <summary>
        /// 番組の放送時間での絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterTimeLongCondition(EPGSearchItem item)
        {
            // Bounds are in minutes, with an inclusive lower bound and an exclusive upper bound.
            // Position 4 leaves targetTime at 0, so its range test always fails and the open-ended
            // branch below decides it instead.
            bool IsReturn = false;

            // 番組時間での絞込みを判定
            // 0 :    0 ～  14
            // 1 :   15 ～  44
            // 2 :   45 ～  89
            // 3 :   90 ～ 179
            // 4 :  180 ～     
            for (int i = 0; i < FilterListLong.Count; i++)
            {
                if (FilterListLong[i].IsSelected)
                {
                    double targetTime = 0;
                    double sourceTime = 0;
                    switch (i)
                    {
                        case 0:
                            sourceTime = 0;
                            targetTime = 15;
                            break;
                        case 1:
                            sourceTime = 15;
                            targetTime = 45;
                            break;
                        case 2:
                            sourceTime = 45;
                            targetTime = 90;
                            break;
                        case 3:
                            sourceTime = 90;
                            targetTime = 180;
                            break;
                        case 4:
                            sourceTime = 180;
                            break;
                        default:
                            break;
                    }

                    // For example, a 100-minute programme with position 3 selected gives 90 <= 100
                    // < 180, so it passes. With only position 2 selected, 100 is not below 90, so
                    // it is rejected.
                    if (item.EpgItem.Duration.TotalMinutes >= sourceTime &&
                        item.EpgItem.Duration.TotalMinutes < targetTime)
                    {
                        IsReturn = true;
                        break;
                    }
                    else if ((i == FilterListLong.Count - 1) &&
                        item.EpgItem.Duration.TotalMinutes >= sourceTime)//上限なしの場合

                    {
                        // The open-ended branch applies only at the last position of the UI list.
                        // With five items, a 200-minute programme passes when position 4 is
                        // selected, since 200 >= 180.
                        IsReturn = true;
                        break;
                    }
                }
            }
            return IsReturn;
        }

        /// <summary>
        /// 放送時間選択情報で絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterTimeCondition(EPGSearchItem item)
        {
            // Positions map to windows on StartDate's hour: 0 covers 5 to 11, 1 covers 11 to 17, 2
            // covers 17 to 23, and 3 covers 23 through 4 across midnight. The first three windows
            // each reach one hour into the next, so an 11 o'clock start passes with either
            // position 0 or position 1 selected.
            bool IsReturn = false;

            for (int i = 0; i < FilterListTime.Count; i++)
            {
                if (FilterListTime[i].IsSelected)
                {
                    int sourceTime = -1;
                    int targetTime = -1;
                    switch (i)
                    {
                        case 0:
                            sourceTime = 5;
                            targetTime = 12;
                            break;
                        case 1:
                            sourceTime = 11;
                            targetTime = 18;
                            break;
                        case 2:
                            sourceTime = 17;
                            targetTime = 24;
                            break;
                        case 3:
                            sourceTime = 23;
                            targetTime = 5;
                            break;
                        default:
                            break;
                    }

                    if (item.EpgItem.StartDate.Hour >= sourceTime && item.EpgItem.StartDate.Hour < targetTime)
                    {
                        IsReturn = true;
                        break;
                    }
                    else if (i == 3) //23,0,1,2,3,4
                    {
                        // For position 3 the plain range test (23 <= h < 5) can never hold, so
                        // this branch decides. Hours 5 through 22 fall outside and the loop moves
                        // on; hour 23 and hours 0 to 4 are accepted. For example, a 2 o'clock
                        // start fails h >= 5, so it passes.
                        if (item.EpgItem.StartDate.Hour < sourceTime && item.EpgItem.StartDate.Hour >= targetTime)
                        {
                            continue;
                        }
                        IsReturn = true;
                        break;
                    }
                }
            }
            return IsReturn;
        }

        /// <summary>
        /// 無料番組を除く選択情報で絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterFreeCondition(EPGSearchItem item)
        {
            // Position 0 keeps items whose Free_CA_mode is 0 and position 1 keeps the rest. When
            // both are selected, the converter yields Normal and ReSelectEPGWithFilter skips this
            // method. When neither is selected, the converter yields NotSelect, and this method
            // returns false for every item.
            bool resultFlag = false;

            for (int i = 0; i < FilterListFree.Count; i++)
            {
                if (FilterListFree[i].IsSelected)
                {
                    if (i == 0 && item.EpgItem.Free_CA_mode == 0)
                    {
                        resultFlag = true;
                        break;
                    }
                    else if (i == 1 && item.EpgItem.Free_CA_mode != 0)
                    {
                        resultFlag = true;
                        break;
                    }
                }
            }
            return resultFlag;
        }

        /// <summary>
        /// 番組種別での選択情報で絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterRecordTypeCondition(EPGSearchItem item)
        {
            bool IsReturn = false;

            // Positions 0 to 5 map to Record, ReRelay, Live, PPV, SPORTS and OTHER. Note that PPV
            // sits at position 3 here.
            for (int i = 0; i < FilterListRecordType.Count; i++)
            {
                if (FilterListRecordType[i].IsSelected)
                {
                    AppMSRecordType species = AppMSRecordType.All;
                    switch (i)
                    {
                        case 0:
                            species = AppMSRecordType.Record;
                            break;
                        case 1:
                            species = AppMSRecordType.ReRelay;
                            break;
                        case 2:
                            species = AppMSRecordType.Live;
                            break;
                        case 3:
                            species = AppMSRecordType.PPV;
                            break;
                        case 4:
                            species = AppMSRecordType.SPORTS;
                            break;
                        case 5:
                            species = AppMSRecordType.OTHER;
                            break;
                        default:
                            break;
                    }
                    // The first selected position whose species matches ends the scan. A selected
                    // position past 5 leaves species at All, which IsSpecies accepts for any item.
                    IsReturn = IsSpecies(item.EpgItem, species);
                    if (IsReturn) break;
                }
            }
            return IsReturn;
        }

        /// <summary>
        /// ビデオタイプ（SD/HD）での絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterVideoTypeCondition(EPGSearchItem item)
        {
            // An All entry anywhere in the list accepts the item, although ReSelectEPGWithFilter
            // only checks the first entry before calling.
            if (_selectedVideoTypeList.Contains(AppMSVideoType.All))
            {
                return true;
            }

            // Each selected type accepts three Video_component codes, and the item passes on the
            // first selected type whose codes include its value. Types without a case contribute
            // nothing, so the method returns false when no selected type matches.
            foreach (AppMSVideoType videoType in _selectedVideoTypeList)
            {
                switch (videoType)
                {
                    //480i
                    case AppMSVideoType.SD480I:
                        if (item.EpgItem.Video_component == 0x01 ||
                            item.EpgItem.Video_component == 0x03 ||
                            item.EpgItem.Video_component == 0x04)
                        {
                            return true;
                        }
                        break;
                    //480p
                    case AppMSVideoType.SD480P:
                        if (item.EpgItem.Video_component == 0xA1 ||
                            item.EpgItem.Video_component == 0xA3 ||
                            item.EpgItem.Video_component == 0xA4)
                        {
                            return true;
                        }
                        break;
                    case AppMSVideoType.HD1080I:
                        if (item.EpgItem.Video_component == 0xC1 ||
                            item.EpgItem.Video_component == 0xC3 ||
                            item.EpgItem.Video_component == 0xC4)
                        {
                            return true;
                        }
                        break;
                    case AppMSVideoType.HD720P:
                        if (item.EpgItem.Video_component == 0xB1 ||
                            item.EpgItem.Video_component == 0xB3 ||
                            item.EpgItem.Video_component == 0xB4)
                        {
                            return true;
                        }
                        break;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// オーディオタイプ（ステレオ/ダブルモノ/5.1サラウンドなど）での絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool FilterAudioTypeCondition(EPGSearchItem item)
        {
            // Same scheme as the video check, but applied to each entry of the item's AudioList.
            if (_selectedAudioTypeList.Contains(AppMSAudioType.All)) return true;

            foreach (AppMSAudioType AudioType in _selectedAudioTypeList)
            {
                switch (AudioType)
                {
                    // モノラル  AudioComponentDescriptor.ComponentType == 1
                    case AppMSAudioType.Monaural:
                        // A non-null FindMatched result counts as a hit, so a single audio
                        // component with the matching ComponentType is enough.
                        if (item.EpgItem.AudioList.FindMatched(
                            e => e.ComponentType == 1
                        ) != null)
                            return true;
                        break;
                    //デュアルモノ　AudioComponentDescriptor.ComponentType == 2
                    case AppMSAudioType.DualMono:
                        if (item.EpgItem.AudioList.FindMatched(
                            e => e.ComponentType == 2
                        ) != null)
                            return true;
                        break;
                    //2/0  2ch ステレオ　AudioComponentDescriptor.ComponentType == 3
                    case AppMSAudioType.Stereo:
                        if (item.EpgItem.AudioList.FindMatched(
                            e => e.ComponentType == 3
                        ) != null)
                            return true;
                        break;
                    //5.1  5.1ch サラウンド　AudioComponentDescriptor.ComponentType == 9
                    case AppMSAudioType.Surround:
                        if (item.EpgItem.AudioList.FindMatched(
                            e => e.ComponentType == 9
                        ) != null)
                            return true;
                        break;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// 番組種別の指定条件で絞込みを判定
        /// </summary>
        /// <param name="item">EPG情報</param>
        /// <param name="species">番組種別条件</param>
        /// <returns>検索条件に該当する場合＝true ／　なしの場合＝false</returns>
        private bool IsSpecies(EPGItem item, AppMSRecordType species)
        {
            // Each species combines keyword hits in the normalized title or detail (via entries of
            // filterRecordTypeString) with a check of the raw title for specific characters. The
            // character code comes from casting the number to KeyWordEnum and formatting it with
            // "X". For an int-backed enum this gives eight hex digits such as "0000E193", the same
            // shape IsCheckKeyWordByUnicode builds.
            switch (species)
            {
                case AppMSRecordType.Record:
                    return IsFilterByString(filterRecordTypeString[0], item) ||
                           IsFilterByUnicode(((KeyWordEnum)0xE193).ToString("X"), item);//0xE193: genre symbol

                case AppMSRecordType.ReRelay:
                    return IsFilterByString(filterRecordTypeString[1], item) ||
                           IsFilterByUnicode(((KeyWordEnum)0xE192).ToString("X"), item);//0xE192: genre symbol
                case AppMSRecordType.Live:
                    return IsFilterByString(filterRecordTypeString[2], item) ||
                           IsFilterByUnicode(((KeyWordEnum)0xE195).ToString("X"), item);//0xE195: genre symbol
                case AppMSRecordType.SPORTS:
                    return IsFilterByUnicode(((KeyWordEnum)0xE0FE).ToString("X"), item) ||//0xE0FE : genre symbol
                           IsFilterByUnicode(((KeyWordEnum)0xE184).ToString("X"), item) || //0xE184 : genre symbol
                           IsFilterByUnicode(((KeyWordEnum)0xE0FD).ToString("X"), item) ||  //0xE0FD : genre symbol
                           IsFilterByUnicode(((KeyWordEnum)0xE182).ToString("X"), item);   //0xE182 : genre symbol
                case AppMSRecordType.PPV:
                    return IsFilterByUnicode(((KeyWordEnum)0xE18D).ToString("X"), item) || //0xE18D : genre symbol
                        IsFilterByString(filterRecordTypeString[4], item);
                case AppMSRecordType.OTHER:
                    {
                        // OTHER is the complement of the other five: it recurses into each and
                        // matches only when none of them does. As a result, every item belongs to
                        // at least one of the six species.
                        if (IsSpecies(item, AppMSRecordType.Record) ||
                            IsSpecies(item, AppMSRecordType.ReRelay) ||
                            IsSpecies(item, AppMSRecordType.Live) ||
                            IsSpecies(item, AppMSRecordType.SPORTS) ||
                            IsSpecies(item, AppMSRecordType.PPV))
                        {
                            return false;
                        }
                        return true;//(リピート要素も含めて、対象のキーワードに引っかからないすべての番組)
                    }
                default:
                    // All and any other value impose no condition.
                    return true;
            }
        }

        /// <summary>
        /// 文字条件による絞込みを判定
        /// </summary>
        /// <param name="keyWord">絞込み対象条件文字列</param>
        /// <param name="epgItem">EPG情報</param>
        /// <param name="isSpecies">番組種別条件であるか</param>
        /// <param name="exceptcontentList">除外ジャンルリスト</param>
        /// <returns>絞込み条件に該当する場合＝True　該当しない場合＝False</returns>
        private bool IsFilterByString(string keyWord, EPGItem epgItem, Boolean isSpecies = true, List<KeyValuePair<long, long>> exceptcontentList = null)
        {
            // Only the keyword is normalized here. It is compared against the item's precomputed
            // EqualityTitle and EqualityDetail, so both sides must use the same normalization for
            // a match.
            string equalityKeyWord = OBRINIXTool.GetEqualityString(keyWord);//半角変換
            if (isSpecies)//種別フィルターは、番組名と番組情報のみ対象にする
            {
                return (
                    epgItem.EqualityTitle.Contains(equalityKeyWord) ||
                    epgItem.EqualityDetail.Contains(equalityKeyWord));
            }
            else
            {
                // Outside species mode the search widens to extended event descriptors via
                // IsContainsInDetail. When a content pair list is given, it also checks the item's
                // genres via IsContentInItem. Any single hit returns true.
                return (epgItem.EqualityTitle.Contains(equalityKeyWord)
                    || epgItem.EqualityDetail.Contains(equalityKeyWord)
                    || IsContainsInDetail(epgItem, equalityKeyWord)
                    || (exceptcontentList != null && IsContentInItem(exceptcontentList, epgItem)));
            }
        }

        /// <summary>
        /// Checks only the raw Title, so a programme-type character that appears only in the detail
        /// text does not count.
        /// </summary>
        private bool IsFilterByUnicode(string keyWord, EPGItem epgItem)
        {
            return IsCheckKeyWordByUnicode(keyWord, epgItem.Title);
        }
        /// <summary>
        /// 指定されたデータ(data)上の漢字文字が指定されたキーワードキーコード(KeyWord)と対応しているか確認する
        /// </summary>
        /// <param name="keyWord">キーワードキーコード。EX:0000E1F1 ※16進数の文字列</param>
        /// <returns></returns>
        private bool IsCheckKeyWordByUnicode(string keyWord, string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                return true;
            }
            else
            {
                for (int i = 0; i < dataSource.Length; i++)
                {
                    // Encoding.Unicode is UTF-16 little-endian, so each code unit yields two bytes
                    // with the low byte first.
                    byte[] temp = Encoding.Unicode.GetBytes(dataSource[i].ToString());
                    // Swapping the bytes and prefixing "0000" gives an eight-digit uppercase code.
                    // For example, U+E193 encodes as bytes 93 E1 and becomes "0000E193", which is
                    // then compared to the keyword by exact string equality.
                    string unicode = "0000" + temp[1].ToString("x2").ToUpper() + temp[0].ToString("x2").ToUpper();
                    if (unicode == keyWord)
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        ///<summary>
        /// 指定されたEPG情報内の番組詳細に任意文字列を含んでいるか(スペース無視)の判定処理を行う
        /// </summary>
        /// <param name="items">EPG情報</param>
        /// <param name="str">任意文字列</param>
        /// <returns>任意文字列を含む場合＝True ／ 　含まない場合＝False</returns>
        public bool IsContainsInDetail(EPGItem items, string str)
        {
            // Returns on the first descriptor whose EqualityItemChar or
            // EqualityItemDescriptionChar contains str. The caller must pass str already
            // normalized, as IsFilterByString does.
            foreach (EPGItem.ExtendedEventDescriptor itemExtend in items.ExtendList)
            {
                if (itemExtend.EqualityItemChar.Contains(str) ||
                    itemExtend.EqualityItemDescriptionChar.Contains(str))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 指定されたEPG情報内に任意ジャンルが含まれているか判定する
        /// </summary>
        /// <param name="contentID">任意ジャンルキー</param>
        /// <param name="item">EPG情報</param>
        /// <returns>任意ジャンルを含む場合＝True ／ 　含まない場合＝False</returns>
        public Boolean IsContentInItem(List<KeyValuePair<long, long>> contentID, EPGItem item)
        {
            foreach (EPGItem.ContentDescriptor itemContent in item.ContentList)
            {
                foreach (KeyValuePair<long, long> keyvalue in contentID)
                {
                    // Each pair is (level-1 nibble, level-2 nibble), where -1 as the second value
                    // means any level-2. For example, (3, -1) accepts any descriptor with level-1
                    // 3, while (3, 5) also requires level-2 5.
                    if (keyvalue.Value == -1)
                    {
                        if (itemContent.ContentNibbleLevel1 == keyvalue.Key)
                        {
                            return true;
                        }
                    }
                    else if (itemContent.ContentNibbleLevel1 == keyvalue.Key && itemContent.ContentNibbleLevel2 == keyvalue.Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Filter情報　"無料番組"を除く選択中の情報リスト作成
        /// （NORMAL = 全included , NO_FREE = 無料番組don't include , ONLY_FREE  = 無料番組だけ） 
        /// </summary>
        /// <returns>List<SettingRecordType></returns>
        private List<Obrinix.Presentation.ComDef.SettingRecordType> FilterListFreeToSettingRecordTypeList()
        {
            List<Obrinix.Presentation.ComDef.SettingRecordType> result = new List<Obrinix.Presentation.ComDef.SettingRecordType>();

            //ループしないで、選択されているかのインデックスを取得するように変更
            List<EPGFilter> selectedResult = FilterListFree.FindMatchedAll(f => f.IsSelected);
            // Collapses the choice to one entry: both items selected gives Normal, a single
            // selection gives NoFree or OnlyFree by its position, and no selection gives
            // NotSelect.
            if (selectedResult != null && selectedResult.Count != 0)
            {
                if (selectedResult.Count == 2)
                {
                    result.Add(Obrinix.Presentation.ComDef.SettingRecordType.Normal);
                }
                else
                {
                    // IndexOf maps the selected element back to its position: 0 gives NoFree and
                    // any other position gives OnlyFree.
                    int index = FilterListFree.IndexOf(selectedResult[0]);
                    result.Add(index == 0 ? Obrinix.Presentation.ComDef.SettingRecordType.NoFree : Obrinix.Presentation.ComDef.SettingRecordType.OnlyFree);
                }
            }
            else
            {
                // NotSelect passes ReSelectEPGWithFilter's empty-list test because the list still
                // has one entry. FilterFreeCondition then rejects every item.
                result.Add(Obrinix.Presentation.ComDef.SettingRecordType.NotSelect);
            }

            return result;
        }

        /// <summary>
        /// Filter情報　番組種別の選択中の情報リスト作成
        /// 全ての番組(All)
        ///  番組(Record)
        ///  再放送(ReRele)
        ///  ライブ(live)
        ///  スポーツ(SPORTS)
        ///  その他(OTHER)
        ///  PPV(PayPerView)
        /// </summary>
        /// <returns>List<AppMSRecordType></returns>
        private List<AppMSRecordType> FilterListRecordTypeToAppMSRecordTypeList()
        {
            List<AppMSRecordType> result = new List<AppMSRecordType>();
            // 全部の番組はしていない場合
            //ループしないで、選択されているかのインデックスを取得するように変更
            List<EPGFilter> selectedResult = FilterListRecordType.FindMatchedAll(f => f.IsSelected);
            if (selectedResult != null && selectedResult.Count != 0)
            {
                // Six selected items collapse to All, which ReSelectEPGWithFilter treats as no
                // type narrowing. Otherwise each selected position is mapped through
                // FilterNameToRecordType in list order.
                if (selectedResult.Count == 6)
                {
                    result.Add(AppMSRecordType.All);
                }
                else
                {
                    for (int i = 0; i < selectedResult.Count; i++)
                    {
                        int index = FilterListRecordType.IndexOf(selectedResult[i]);
                        result.Add(FilterNameToRecordType(index));
                    }
                }
            }
            // With nothing selected, the list is empty, which makes ReSelectEPGWithFilter return
            // an empty result.
            return result;
        }
        #endregion
    }
}
