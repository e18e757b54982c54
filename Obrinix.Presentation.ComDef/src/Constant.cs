using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// AppCurrentStatus
    /// </summary>
    public enum AppCurrentStatus : int
    {
        /// <summary>
        /// 当前录制状态-空
        /// </summary>
        App_None = 0,
        /// <summary>
        /// 当前录制状态-点击表格
        /// </summary>
        App_ContentsMove,
        /// <summary>
        /// 当前录制状态-点击节目预约编辑按钮
        /// </summary>
        App_Edit,
        /// <summary>
        /// 当前录制状态-节目导出
        /// </summary>
        App_Export,
        /// <summary>
        /// 当前录制状态-节目录制
        /// </summary>
        App_Record,
        /// <summary>
        /// 当前录制状态-节目录制
        /// </summary>
        App_StandbyRecord,
    }

    /// <summary>
    /// AppInitializedAction
    /// </summary>
    public enum AppInitializedAction
    {
        /// <summary>
        /// APP初始化用 - 通常
        /// </summary>
        AppInit_Normal = 0,

        /// <summary>
        /// APP初始化用 - アプリ設定情報の削除 + Win9xの場合は、クッキーの削除を行う
        /// </summary>
        AppInit_DeleteAllSettingData,

        /// <summary>
        /// APP初始化用 - 全デバイスの開放
        /// </summary>
        AppInit_RelieveAllDevice,

        /// <summary>
        /// APP初始化用 - アプリ設定情報の削除 + Win9xの場合は、クッキーの削除を行う + デバイスの開放処理
        /// </summary>
        AppInit_DeleteAllSettingDataAndUninstall,

        /// <summary>
        /// APP初始化用 - デバイスの開放のみ
        /// </summary>
        AppInit_DeleteDevice,
        ADD_DEVICE = 5,
        INITIALIZE_APP = 6,
        InitializeWithClearAppConfig = 7,
        InitializeWithDeleteDevice = 8,
        RELIEVE_APP = 9,
    }

    /// <summary>
    /// APP Start用
    /// </summary>
    public enum AppStartViewID
    {
        /// <summary>
        /// APP起動時最初表示されるホーム
        /// </summary>
        AppStart_Home = 0,

        /// <summary>
        /// APP起動時最初表示されるビデオ一覧
        /// </summary>
        AppStart_Video,

        /// <summary>
        /// APP起動時最初表示される番組表
        /// </summary>
        AppStart_ProgramTable,

        /// <summary>
        /// APP起動時最初表示される予約一覧
        /// </summary>
        AppStart_Reservation,

        /// <summary>
        /// APP起動時最初表示されるテレビ
        /// </summary>
        AppStart_TV,
        Schedule = AppStart_Reservation,
    }

    /// <summary>
    /// APP record mode
    /// </summary>
    public enum AppSettingRecordModeEnum
    {
        /// <summary>
        /// DRモード
        /// </summary>
        DR = 0,
        /// <summary>
        /// THRモード
        /// </summary>
        Thrid_Times,
        /// <summary>
        /// XRモード
        /// </summary>
        XR,
        /// <summary>
        /// XSRモード
        /// </summary>
        XSR,
        /// <summary>
        /// LSRモード
        /// </summary>
        LSR,
        /// <summary>
        /// LRモード
        /// </summary>
        LR,
        /// <summary>
        /// ERモード
        /// </summary>
        ER,
        /// <summary>
        /// EERモード
        /// </summary>
        EER,
        DeviceLimit = 8,
        Express = 9,
        Follow = 10,
        High = 11,
        High1 = 12,
        High2 = 13,
        PC = 14,
        RecordDrivenRecording = 15,
        Std = 16,
        Std2 = 17,
    }

    /// <summary>
    /// APP record mode
    /// </summary>
    public enum AppSettingBdrRecordModeEnum
    {
        /// <summary>
        /// DRモード
        /// </summary>
        DR = 0,
        /// <summary>
        /// XRモード
        /// </summary>
        XR,
        /// <summary>
        /// XSRモード
        /// </summary>
        XSR,
        /// <summary>
        /// SRモード
        /// </summary>
        SR,
        /// <summary>
        /// LSRモード
        /// </summary>
        LSR,
        /// <summary>
        /// LRモード
        /// </summary>
        LR,
        /// <summary>
        /// ERモード
        /// </summary>
        ER,
    }

    /// <summary>
    /// 画質エンコード方式
    /// </summary>
    public enum AppSettingAudioQualityEnum
    {
        /// <summary>
        /// MPEG2
        /// </summary>
        MPEG2 = 0,

        /// <summary>
        /// H.264/AVC
        /// </summary>
        H264_AVC,

        /// <summary>
        /// H.264/AVC(3倍)
        /// </summary>
        H264_AVC_THREE,
        Audio = H264_AVC,
        ENUM_HP = MPEG2,
        ENUM_LP = H264_AVC,
        ENUM_SP = H264_AVC_THREE,
        High = MPEG2,
        Low = H264_AVC,
        Middle = H264_AVC_THREE,
        Video = MPEG2,
        YES = High,
    }

    /// <summary>
    /// APP setting id
    /// </summary>
    public enum AppSettingID
    {
        /// <summary>
        /// 一般
        /// </summary>
        APPSet_General = 0,

        /// <summary>
        /// 視聴
        /// </summary>
        AppSet_AudioVisUal,

        /// <summary>
        /// 表示チャンネル
        /// </summary>
        AppSet_DisplayChannel,

        /// <summary>
        /// 録画
        /// </summary>
        AppSet_Recorded,

        /// <summary>
        /// 検索
        /// </summary>
        AppSet_Search,

        /// <summary>
        /// 番組表
        /// </summary>
        AppSet_EPGList,

        /// <summary>
        /// おすすめ録画
        /// </summary>
        AppSet_InterestedRecord,

        /// <summary>
        /// マイ番組表
        /// </summary>
        AppSet_MySearch,

        /// <summary>
        /// NicoNicoプレイヤー
        /// </summary>
        AppSet_NicoNicoPlayer,

        /// <summary>
        /// TalleLix
        /// </summary>
        AppSet_TalleLix,

        /// <summary>
        /// 配信
        /// </summary>
        AppSet_Distribute,

        /// <summary>
        /// ビデオ
        /// </summary>
        AppSet_Video,

        /// <summary>
        /// エクスポート
        /// </summary>
        AppSet_Export,

        /// <summary>
        /// アップデート
        /// </summary>
        AppSet_Update,

        /// <summary>
        /// 初期化
        /// </summary>
        AppSet_Initialize,
        APP_SET_EPGLIST = AppSet_EPGList,
        APP_SET_EXPORT = AppSet_Export,
        APP_SET_GENERAL = APPSet_General,
        APP_SET_INITIALISE = AppSet_Initialize,
        APP_SET_INTERESTED_TITLE = AppSet_InterestedRecord,
        APP_SET_MySEARCH = AppSet_MySearch,
        APP_SET_NICONICO_PLAYER = AppSet_NicoNicoPlayer,
        APP_SET_PLAYERCHANNEL = AppSet_DisplayChannel,
        APP_SET_RECORD = AppSet_Recorded,
        APP_SET_SEARCH = AppSet_Search,
        APP_SET_TALLELIX = AppSet_TalleLix,
        APP_SET_UPDATE = AppSet_Update,
        APP_SET_VIDEO = AppSet_Video,
        APP_SET_VIEW = AppSet_AudioVisUal,
        OBRINIX_SETTING_MYSEARCH_INDEX = 20,
        OBRINIX_SETTING_POPEPG_INDEX = 21,
    }

    /// <summary>
    /// APP setting category id
    /// </summary>
    public enum AppSettingCategoryID
    {
        /// <summary>
        /// 主要機器選択一覧
        /// </summary>
        AppSet_MainDevice = 0,

        /// <summary>
        /// 地域設定
        /// </summary>
        AppSet_AreaSet,

        /// <summary>
        /// PC自動起動   
        /// </summary>
        AppSet_AutoLaunch,

        /// <summary>
        /// APP起動時表示
        /// </summary>
        AppSet_StartView,

        /// <summary>
        /// ビデオ視聴画質   
        /// </summary>
        AppSet_ViewQuality,

        /// <summary>
        /// 視聴クライアントアンテナタイプ
        /// </summary>
        AppSet_AppFornt,

        /// <summary>
        /// 視聴クライアントDXVA
        /// </summary>
        AppSet_AppDXVA,

        /// <summary>
        /// 字幕語言
        /// </summary>
        AppSet_SubTitleLanguage,

        /// <summary>
        /// push再生&一時停止時間設定
        /// </summary>
        AppSet_ForwardTime,

        /// <summary>
        /// 戻る時間設定
        /// </summary>
        AppSet_RewindTime,

        /// <summary>
        /// 再生モード   
        /// </summary>
        AppSet_RePlay,

        /// <summary>
        /// 録画機器
        /// </summary>
        AppSet_RecordDevice,

        /// <summary>
        /// 保存先HDDの設定値
        /// </summary>
        AppSet_HDDCategory,

        /// <summary>
        /// 録画モード
        /// </summary>
        AppSet_RecordMode,

        /// <summary>
        /// エクスポート
        /// </summary>
        AppSet_ExportFilePath,

        /// <summary>
        /// BD de替DVD
        /// </summary>
        AppSet_BDDVDExport,

        /// <summary>
        /// 起動時自動確認UPDATE機能
        /// </summary>
        AppSet_StartCheckVersion,
        /// <summary>
        /// Members from here on carry no explicit value, so each takes the previous one plus one.
        /// AppSet_StartCheckVersion is 16, this one is 17 and AppSet_ChannelIsDisplay is 18.
        /// Inserting or removing any member above shifts every later number, so any int already
        /// stored or compared would then name a different member.
        /// </summary>
        AppSet_3DBackGround,
        AppSet_ChannelIsDisplay,

        /// <summary>
        /// TD放送
        /// </summary>
        AppSet_TDChannelChanged,

        /// <summary>
        /// BS放送
        /// </summary>
        AppSet_BSChannelChanged,

        /// <summary>
        /// CS東経１１０度放送
        /// </summary>
        AppSet_CSChannelChanged,
        /// <summary>
        /// Value 22, counting on from AppSet_CSChannelChanged at 21.
        /// </summary>
        AppSet_VoiceFormat,
        AppSet_VideoContentSort,
        AppSet_GenreColorChanged,
        AppSet_ColorAreaChanged,
        AppSet_InterestRecordContent,
        /// <summary>
        /// Value 27; AppSet_MySearchRecordChanged is 28 and AppSet_MySearchAndTextChanged is 29.
        /// </summary>
        AppSet_MySearchTabCtrlChanged,
        AppSet_MySearchRecordChanged,
        AppSet_MySearchAndTextChanged,
        AppSet_LiveMouseControlChanged,
        /// <summary>
        /// 視聴クライアントのアンテナの種類を保存する
        /// </summary>
        AppSet_AppForntMini,
        /// <summary>
        /// 番組詳細表示再生切り替え
        /// </summary>
        AppSet_PlayFlickControl,
        /// <summary>
        /// リモコンで操作時移動
        /// </summary>
        AppSet_RemoteControlChanged,
        /// <summary>
        /// マイチャンネル変更
        /// </summary>
        AppSet_MyChannelChanged,
        /// <summary>
        /// ミニ化追加
        /// </summary>
        AppSet_MiniWindowSize,
        /// <summary>
        /// Value 36. The summaries between members do not affect numbering.
        /// </summary>
        AppSet_CurrentEPGChanged,
        /// <summary>
        /// シーン検索
        /// </summary>
        AppSet_SceneSearchChanged,
        /// <summary>
        /// Value 38; AppSet_NetOSDNoticeChanged is 39 and AppSet_MySearchTimeLengthChanged is 40.
        /// </summary>
        AppSet_LiveMouseControlMiniChanged,
        AppSet_NetOSDNoticeChanged,
        AppSet_MySearchTimeLengthChanged,
        //字体大小设置
        AppSet_FontSizeChanged,
        /// <summary>
        /// Value 42, right after AppSet_FontSizeChanged at 41.
        /// </summary>
        AppSet_OPacityValueChanged,
        AppSet_MySearchSortChanged,
        /// <summary>
        /// シーン検索(再生停止)
        /// </summary>
        AppSet_SceneSearchIsPlayStop,
        /// <summary>
        /// EPGポップアップソート方法変更
        /// </summary>
        AppSet_PopEPGSortChaneged,
        /// <summary>
        /// 追溯検索履歴を記憶する
        /// </summary>
        AppSet_ISSearchHistoryRemember,

        /// <summary>
        /// 追溯検索履歴が削除する
        /// </summary>
        AppSet_ISSearchHistoryDelete,

        /// <summary>
        /// 字母语种类
        /// </summary>
        AppSet_JimakuLanguage,

        /// <summary>
        /// UIのユーザ指定による言語   
        /// </summary>
        AppSet_ThemeSetting,
        /// <summary>
        /// Value 50; AppSet_ThemeSetting just above is 49.
        /// </summary>
        AppSet_PlayerOpacitySetting,
        AppSet_SearchScope,
        AppSet_CS12xChannelChanged,
        AppSet_TalleLixChannelChanged,
        AppSet_AppForntFullScreen,

        /// <summary>
        /// The blank line does not restart numbering: this is 55, following
        /// AppSet_AppForntFullScreen at 54.
        /// </summary>
        AppSet_KeyWordLink,
        AppSet_GetAgeLimitEPG,
        AppSet_TalleLixAccount,
        AppSet_TalleLixPassword,
        /// <summary>
        /// Value 59. AppSettingID also has a member named AppSet_NicoNicoPlayer, but there it is 8,
        /// so a number cast from one enum to the other lands on an unrelated member.
        /// </summary>
        AppSet_NicoNicoPlayer,

        /// <summary>
        /// Value 60; AppSet_PopEPGExcept below is 63.
        /// </summary>
        AppSet_NicoNicoChannelSetChanged,
        AppSet_GetInterestedEPGMark,
        AppSet_GetMySearchEPGMark,
        AppSet_PopEPGExcept,

        /// <summary>
        /// Value 64. AppSettingValueChanged has a LimitAgeChanged member at 40, so the shared name
        /// does not mean a shared number.
        /// </summary>
        AppSet_LimitAgeChanged,
        /// <summary>
        /// Last member, value 65. Appending new members after it leaves every existing number in
        /// place.
        /// </summary>
        AppSet_LiveBufferSize,
        APPMAIN_POPEPG_SORTMODE = 66,
        APPTHEME = AppSet_ApplicationTheme,
        AS_22007_MyChannelList = AppSet_MyChannelGroup,
        AS_24001_RemocontrolAssignTerraFirst = AppSet_RemoteControlChannelUpDown,
        AS_24006_BSChannelDisplayChannel = 70,
        AS_24006_CS12xChannelDisplayChannel = 71,
        AS_24006_CSChannelDisplayChannel = 72,
        AS_24006_ChannelDisplayChannel = AppSet_IsDisplayStationName,
        AS_24006_TDChannelDisplayChannel = 74,
        AS_24006_TalleLixChannelDisplayChannel = 75,
        AS_BDDVD = AppSet_BD_DVD_Export,
        AppAutoStart = AppSet_AppAutoLunch,
        AppCurrentEPG = AppSet_ISCurrentEPGRemember,
        AppDXVAValue = AppSet_DXVASetValue,
        AppForwardTime = AppSet_ts_fast_next_time,
        AppFront = AppSet_AppFront,
        AppFrontFullScreen = AppSet_AppFullScreenFront,
        AppFrontMini = AppSet_MiniWindowAppFront,
        AppLiveBufferSize = AppSet_LiveBufferSize,
        AppRePlayValue = AppSet_ts_replay,
        AppRewindTime = AppSet_ts_fast_prev_time,
        AppSceneSearch = AppSet_SceneSearchRememberLastScene,
        AppSceneSearchIsPlayStop = AppSet_ISSceneSearchIsPlayStop,
        AppSetPopEPGExceptString = 89,
        AppSet_3dView = 90,
        AppSet_AppAutoLunch = 91,
        AppSet_AppFront = 92,
        AppSet_AppFullScreenFront = 93,
        AppSet_AppNoticeLocation = 94,
        AppSet_AppNoticeSize = 95,
        AppSet_AppNoticeSound = 96,
        AppSet_AppStart = 97,
        AppSet_ApplicationTheme = 98,
        AppSet_AudioSoundNotice = 99,
        AppSet_BD_DVD_Export = AppSet_BDDVDExport,
        AppSet_ChgVideoNotice = 100,
        AppSet_CommonNoticeDisplaySec = 101,
        AppSet_DXVASetValue = 102,
        AppSet_ExportPath = 103,
        AppSet_FitToAreaGenreColor = 104,
        AppSet_GetAgeLimit_EPG = AppSet_GetAgeLimitEPG,
        AppSet_GetInterestedEPG = 105,
        AppSet_GetMySearchKeyWord = 106,
        AppSet_HDDStore = 107,
        AppSet_HighlightGenreColor = 108,
        AppSet_ISCurrentEPGRemember = 109,
        AppSet_ISSceneSearchIsPlayStop = 110,
        AppSet_IsDisplayStationName = 111,
        AppSet_IsPlayFlickControl = 112,
        AppSet_LiveEvaGenreSortTypeChanged = 113,
        AppSet_LiveMouseControl = 114,
        AppSet_LiveMouseControlMini = 115,
        AppSet_MinWindowSizeChg = 116,
        AppSet_MiniWindowAppFront = 117,
        AppSet_MyChannelGroup = 118,
        AppSet_NicoNicoChannel = 119,
        AppSet_OSDNotice = 120,
        AppSet_PlayerOpacity = 121,
        AppSet_QualityView = 122,
        AppSet_RecordEnableNotice = 123,
        AppSet_RemoteControlChannelUpDown = 124,
        AppSet_SceneGenreSortTypeChanged = 125,
        AppSet_SceneSearchRememberLastScene = 126,
        AppSet_SelectVoiceFormat = 127,
        AppSet_SetSubTitleJimakuLanguageValue = 128,
        AppSet_SetSubTitleLanguageValue = 129,
        AppSet_StartVersionCheck = 130,
        AppSet_TalleLix_Account = AppSet_TalleLixAccount,
        AppSet_TalleLix_Password = AppSet_TalleLixPassword,
        AppSet_keyword_link = AppSet_KeyWordLink,
        AppSet_ts_fast_next_time = 131,
        AppSet_ts_fast_prev_time = 132,
        AppSet_ts_replay = 133,
        AppViewQuality = AppSet_QualityView,
        AppVoiceFormat = AppSet_SelectVoiceFormat,
        AreaSetting_SelectedArea = AppSet_AreaSet,
        AstChannelDispBsList = AS_24006_BSChannelDisplayChannel,
        AstChannelDispCs12xList = AS_24006_CS12xChannelDisplayChannel,
        AstChannelDispCsList = AS_24006_CSChannelDisplayChannel,
        AstChannelDispMyChannelIsSpecific = 140,
        AstChannelDispServiceSelectedIndex = 141,
        AstChannelDispTalleLixList = AS_24006_TalleLixChannelDisplayChannel,
        AstChannelDispTdIsSpecific = 143,
        AstChannelDispTdList = AS_24006_TDChannelDisplayChannel,
        CONTENT_SORT = AppSet_SceneGenreSortTypeChanged,
        ChannelNumber = 146,
        ColorTryToImprotingValue = 147,
        DEVICE = MainDevice,
        Diable3DAnimation = AppSet_3dView,
        EPGHighightColorID = 150,
        EPGLIST_GET_AGELIMITEPG = AppSet_GetAgeLimit_EPG,
        EPGLIST_GET_INTERESTEDEPGMARK = AppSet_GetInterestedEPG,
        EPGLIST_GET_MYSEARCHEPGMARK = AppSet_GetMySearchKeyWord,
        EPGLIST_LIMITVIEWING = 154,
        FILTER_AREA = AppSet_FitToAreaGenreColor,
        FILTER_COLOR = AppSet_HighlightGenreColor,
        FONTSIZE = 157,
        ForwardTimeIndex = AppForwardTime,
        INTERESTRECORDSETTING = AppSet_LiveEvaGenreSortTypeChanged,
        INTERESTRECORDSETTING_EXCEPT = AppSetPopEPGExceptString,
        IsInterestedRecord = AreaSetting_SelectedArea,
        IsSearchHistoryNeedDelete = AppSet_ISSearchHistoryDelete,
        IsSearchHistoryNeedRemember = AppSet_ISSearchHistoryRemember,
        Jimaku_Language = AppSet_SetSubTitleJimakuLanguageValue,
        KeyWordLink = AppSet_keyword_link,
        LiveBufferIndex = AppLiveBufferSize,
        LiveMouseControl = AppSet_LiveMouseControl,
        LiveMouseControlMini = AppSet_LiveMouseControlMini,
        MainDevice = AppSet_MainDevice,
        MiniWindowSizeLevel = AppSet_MinWindowSizeChg,
        MySearchItemSetting = 171,
        MySearchSetting = 172,
        MySearchSortSetting = 173,
        NetOSDMessageNotice = AppSet_OSDNotice,
        NicoNicoChannelSetting = 175,
        NicoNicoPlayerPlay = 176,
        NicoNicoPlayerService = 177,
        OPACITYVALUE = 178,
        PLAYEROPACITY = AppSet_PlayerOpacity,
        PlayFlickControl = AppSet_IsPlayFlickControl,
        ReplayIndex = AppRePlayValue,
        RewindTimeIndex = AppRewindTime,
        SELECT_ISMYSEARCH = 183,
        SNRefresh = 184,
        SearchScope = AppSet_SearchScope,
        SubTitle_Language = AppSet_SetSubTitleLanguageValue,
        TalleLixAccount = AppSet_TalleLix_Account,
        TalleLixPassword = AppSet_TalleLix_Password,
        VIDEO = 189,
        ViewQuality = AppViewQuality,
    }

    /// <summary>
    /// アプリケーションからメディアルームに渡す コマンドライン引数の定義
    /// </summary>
    public enum CmdOperation
    {
        /// <summary>
        /// コマンドライン引数無し
        /// </summary>
        Obrinix_NoCmdLine = 0,

        /// <summary>
        /// アプリケーション終了
        /// </summary>
        Obrinix_AppQuit,
    }

    /// <summary>
    /// APPの設定変更の情報
    /// </summary>
    public enum AppSettingValueChanged
    {
        /// <summary>
        /// Numbering here starts again at 0 and runs on by one, independent of
        /// AppSettingCategoryID. Matching names do not share numbers: LiveBufferSize is 51 here and
        /// 65 there. A cast between the two enums therefore does not map one name to its
        /// counterpart.
        /// </summary>
        ChannelChanged = 0,
        RePlay,
        ForwardTime,
        RewindTime,
        RecordMode,
        Language,
        ViewQuality,
        ViewFront,
        VoiceFormat,
        /// <summary>
        /// Value 9, while AppSet_VideoContentSort in AppSettingCategoryID is 23.
        /// </summary>
        VideoContentSort,
        InterestedRecord,
        AppDXVAChanged,
        AreaChanged,
        ColorArea_Recording,
        ColorArea_Guide,
        ColorArea_TV,
        ColorArea_Schedule,
        ColorArea_Home,
        ColorChanged,
        MySearchRecord,
        /// <summary>
        /// Value 20; viewFrontMini below is 21.
        /// </summary>
        ImportRecordComplete,
        /// <summary>
        /// 視聴クライアントのアンテナの種類を保存する
        /// </summary>
        viewFrontMini,
        /// <summary>
        /// Value 22; the summary above viewFrontMini does not change the count.
        /// </summary>
        RemoteControl,
        MiniWindowSize,
        CurrentEPG,
        SceneSearch,
        SceneSearchIsPlayStop,
        LiveMouseControlMini,
        /// <summary>
        /// Value 28, and ISSearchHistoryNeedDeleteState is 29.
        /// </summary>
        ISSearchHistoryNeedRememberState,
        ISSearchHistoryNeedDeleteState,
        /// <summary>
        /// 视聴客户端全屏方式
        /// </summary>
        ViewFrontFullScreen,

        /// <summary>
        /// Value 31. Blank lines between members do not affect numbering.
        /// </summary>
        KeyWordLinkChanged,

        GetAgeLimitEPGChanged,

        TalleLixAccountChanged,
        TalleLixPasswordChanged,

        /// <summary>
        /// Value 35; NicoNicoChannelChanged is 36.
        /// </summary>
        NicoNicoPlayerChanged,

        NicoNicoChannelChanged,
        GetInterestedEPGMarkChanged,
        GetMySearchEPGMarkChanged,
        PopEPGExceptChanged,

        /// <summary>
        /// Value 40; SETTINGREFRESHCHANNELBEGIN follows at 41.
        /// </summary>
        LimitAgeChanged,

        /// <summary>
        /// Value 41, and SETTINGREFRESHCHANNELEND is 42. Any member inserted between them would
        /// take 42 and push END to 43.
        /// </summary>
        SETTINGREFRESHCHANNELBEGIN,
        SETTINGREFRESHCHANNELEND,

        /// <summary>
        /// Value 43.
        /// </summary>
        SETTING_NETOSDNOTICE,
        /// <summary>
        /// マイチャンネル変更
        /// </summary>
        MyChannelChanged,
        //字体大小设置
        FontSizeChanged,
        /// <summary>
        /// Value 46; FontSizeChanged above is 45.
        /// </summary>
        OpacityChanged,
        MySearchSortModeChanged,
        PopEPGSortModeChanged,
        /// <summary>
        /// Value 49, while AppSet_JimakuLanguage in AppSettingCategoryID is 48. Being only one
        /// apart, a mistaken cast between the enums can look nearly right.
        /// </summary>
        JimakuLanguage,

        SearchScopeChanged,

        /// <summary>
        /// Last member, value 51. Appending after it leaves existing numbers unchanged; inserting
        /// earlier renumbers every member below.
        /// </summary>
        LiveBufferSize,
        ASSheetImportComplete = 52,
        AppMyChannelValueChanged = 53,
        AppSetChanged_SendMutedNotice = 54,
        AppSetChanged_SendNoticeDisplayTime = 55,
        AppSetChanged_SendNoticeSize = 56,
        AppSetChanged_SendNoticeSizeAndLocation = 57,
        AppSetChanged_SendRecoderEnableNotice = 58,
        AppSettingSearchEPGScopeChanged = 59,
        AreaSettingValue = 60,
        ChannelDataNeedRefresh = 61,
        ChannelDataRefreshCompleted = 62,
        ChannelDisplay = 63,
        DXVA = 64,
        EnableJimakuChanged = 65,
        FlashForwardTime = 66,
        FlashRewindTime = 67,
        FrontFullScreenSettingValue = 68,
        FrontMini = 69,
        FrontSettingValue = 70,
        GetAgeLimitEPG = 71,
        GetInterestedEPGMark = 72,
        GetMySearchEPGMark = 73,
        ISSearchHistoryDelte = 74,
        ISSearchHistoryRemember = 75,
        IsNetOSDNoticeChanged = 76,
        KeyWordLinkValueChanged = 77,
        MiniScreenChanged = 78,
        MiniWindowSizeVerticalChanged = 79,
        NicoNicoChannelValueChanged = 80,
        NicoNicoPlayerState = 81,
        PopEPGExcept = 82,
        Re_ChannelList_Completed = 83,
        Re_ChannelList_Start = 84,
        RecordModeValueStarted = 85,
        RemoteControlChannelyValueChanged = 86,
        SetMySearch = 87,
        SuperLanguage = 88,
        TalleLixAccount = 89,
        TalleLixPassword = 90,
        TryToImprotingElseGenreColor = 91,
        UpdateInfoArea1Value = 92,
        UpdateInfoArea2Value = 93,
        UpdateInfoArea3Value = 94,
        UpdateInfoArea4Value = 95,
        UpdateInfoArea5Value = 96,
        VideoContentSortValueChanged = 97,
        ViewQualitySettingValue = 98,
    }

    /// <summary>
    /// APP setting general language
    /// </summary>
    public enum AppSettingSuperLaguageEnum
    {
        /// <summary>
        /// No language is chosen
        /// </summary>
        No_Language = 0,

        /// <summary>
        /// First language
        /// </summary>
        First_Language,

        /// <summary>
        /// Second language
        /// </summary>
        Second_Language,
        English = 3,
        FirstLanguage = First_Language,
        Japanese = 4,
        NoLanguage = No_Language,
        NoneLanguage = 5,
        SecondLanguage = Second_Language,
    }

    /// <summary>
    /// APP setting general color of genre
    /// </summary>
    public enum AppSettingGenerColorEnum
    {
        /// <summary>
        /// 報道・情報  
        /// </summary>
        LightBlue = 0,

        /// <summary>
        /// スポーツ・ドラマ     
        /// </summary>
        LightPurple,

        /// <summary>
        /// 音楽・バラエティ 
        /// </summary>
        LightPink,

        /// <summary>
        /// 映画・アニメ
        /// </summary>
        LightOrange,

        /// <summary>
        /// ドキュメンタリー
        /// </summary>
        LightYellow,

        /// <summary>
        /// 色なし
        /// </summary>
        NoColor,
        Blue = LightBlue,
        Crimson = 7,
        Cyan = 8,
        Gray = 9,
        Green = 10,
        Lucent = NoColor,
        Orange = LightOrange,
        Pink = LightPink,
        Purple = LightPurple,
        Purpulish_red = 15,
        Red = 16,
        Yellow = LightYellow,
    }

    /// <summary>
    /// APP setting EPG high color enum
    /// </summary>
    public enum AppSettingEPGHighColorEnum
    {
        /// <summary>
        /// 不设定
        /// </summary>
        UnSet = 0,

        /// <summary>
        /// 新報道
        /// </summary>
        NewReport,

        /// <summary>
        /// スポーツ
        /// </summary>
        Sport,

        /// <summary>
        /// 情報/ワイドショー
        /// </summary>
        Information,

        /// <summary>
        /// ドラマ
        /// </summary>
        Drama,

        /// <summary>
        /// 音楽 
        /// </summary>
        Music,

        /// <summary>
        /// バラエティ
        /// </summary> 
        Variety,

        /// <summary>
        /// 映画
        /// </summary>
        Movie,

        /// <summary>
        /// アニメ
        /// </summary>
        Animation,

        /// <summary>
        /// ドキュメンタリー/教養
        /// </summary>
        Documentary,

        /// <summary>
        /// 劇場/公演 
        /// </summary>
        Theater,

        /// <summary>
        /// 趣味/教育
        /// </summary>
        Hobby,

        /// <summary>
        /// 福祉
        /// </summary>
        Welfare,

        /// <summary>
        /// その他
        /// </summary>
        Othor,
        Action = 14,
        AnimationID = Animation,
        Anime = 16,
        Bus = 17,
        Comedy = 18,
        Comic = 19,
        Darland = 20,
        DocumentaryID = Documentary,
        DramaID = Drama,
        HobbyID = Hobby,
        Horkaku = 24,
        Horror = 25,
        InformationID = Information,
        Movies = Movie,
        MoviesID = Movie,
        MusicID = Music,
        News = NewReport,
        NewsID = NewReport,
        Others = Othor,
        OthersID = Othor,
        School = 34,
        Sci = 35,
        Sports = Sport,
        SportsID = Sport,
        Theatre = Theater,
        TheatreID = Theater,
        VarietyID = Variety,
        WelfareID = Welfare,
    }

    /// <summary>
    /// APP setting DLNAAVSetting
    /// </summary>
    public enum AppSettingVoiceFormatEnum
    {
        /// <summary>
        /// AAC-LC
        /// </summary>
        AAC = 0,

        /// <summary>
        /// LPCM
        /// </summary>
        PCM,
        All = 2,
        Stereo = PCM,
        YES = AAC,
    }

    /// <summary>
    /// HDD Category Enum
    /// </summary>
    public enum AppSettingHDDCategoryEnum
    {
        /// <summary>
        /// 内部HDD
        /// </summary>
        Internal_HardDisk = 0,

        /// <summary>
        /// 外接USB HDD
        /// </summary>
        External_HardDisk,
        EXTERNAL = 2,
        ExternalHDD = 3,
        INSIDE = 4,
        LocalHDD = 5,
    }

    /// <summary>
    /// ContentSort 
    /// </summary>
    public enum ContentSort
    {
        /// <summary>
        /// 報道・情報 
        /// </summary>
        News = 0x00,

        /// <summary>
        /// スポーツ
        /// </summary>
        Sports = 0x01,

        /// <summary>
        /// 情報・ワイドショー
        /// </summary>
        Information = 0x02,

        /// <summary>
        /// ドラマ
        /// </summary>
        Drama = 0x03,

        /// <summary>
        /// 音楽
        /// </summary>
        Music = 0x04,

        /// <summary>
        /// バラエティ
        /// </summary>		
        Variety = 0x05,

        /// <summary>
        /// 映画
        /// </summary>		
        Movies = 0x06,

        /// <summary>
        /// アニメ・特撮
        /// </summary>
        Animation = 0x07,

        /// <summary>
        /// ドキュメンタリー/教養
        /// </summary>
        Documentary = 0x08,

        /// <summary>
        /// 劇場・公演
        /// </summary>
        Theatre = 0x09,

        /// <summary>
        /// 趣味・教育
        /// </summary>
        Hobby = 0x0A,

        /// <summary>
        /// 福祉
        /// </summary>
        Welfare = 0x0B,

        /// <summary>
        /// 予備
        /// </summary>
        Reserved = 0x0C,

        /// <summary>
        /// 予備
        /// </summary>
        Reserved2 = 0x0D,

        /// <summary>
        /// 拡張
        /// </summary>
        Extension = 0x0E,

        /// <summary>
        /// その他
        /// </summary>
        Others = 0x0F,

        /// <summary>
        /// ALL
        /// </summary>
        ALL = 0xFF,
        ANIMATION = Animation,
        ANIME = Animation,
        All = ALL,
        AllGenre = ALL,
        Anime = ANIME,
        BS = 259,
        CINEMA = Movies,
        CS = 261,
        CS12x = 262,
        ContentAll = ALL,
        DATA = 266,
        DOCUMENTARY = Documentary,
        DRAMA = Drama,
        DataBroadcast = 267,
        Document = Documentary,
        EDUCATION_INTEREST = Hobby,
        EXTERNUALINPUT = 270,
        Education = 271,
        FREE = Public,
        FREEMODE_PCMODE = NOTFREE,
        FREEMODE_TYPE = FREE,
        FashionExEx = 275,
        FreeModeType = FREEMODE_TYPE,
        GourmetExEx = 276,
        HOBBY = Hobby,
        HOME_NETWORK = 277,
        Hikari = 278,
        INFORMATION = Information,
        Infomation = Information,
        Informational = Information,
        MEDIA_OPTIMIZATION = 281,
        MOVIE = Movies,
        MOVIES = Movies,
        MUSIC = Music,
        MYSERVICES = 283,
        Movie = MOVIE,
        NETWORK_Root3 = 284,
        NEWS = News,
        NHK = News,
        NOTFREE = ValuablePublic,
        NewOther = 287,
        None = 288,
        NotFreeModeType = NOTFREE,
        OTHER = Others,
        OTHERS = Others,
        Other = OTHER,
        Public = 291,
        SERVER_URI = 292,
        SPORT = Sports,
        SPORTS = Sports,
        ShoppingExEx = 294,
        TD = 295,
        TERRESTRIAL = 296,
        THEATER = Theatre,
        THEATER_PERFORMANCE = Theatre,
        THEATRE = Theatre,
        TOKUSATSU_ANIMATION = Animation,
        TechnologyExEx = 300,
        Theater = THEATER,
        TravelExEx = 301,
        VARIETY = Variety,
        ValuablePublic = 302,
        Varient = 303,
        VideoBroadcast = 304,
        VoiceBroadcast = 305,
        WELFARE = Welfare,
    }

    /// <summary>
    /// ContentSortEx
    /// </summary>
    public enum ContentSortEx
    {
        /// <summary>
        /// TD
        /// </summary>
        TD = 0xFF00,

        /// <summary>
        /// BS
        /// </summary>
        BS = 0xFF01,

        /// <summary>
        /// CS
        /// </summary>
        CS = 0xFF02,

        /// <summary>
        /// CS12x
        /// </summary>
        CS12x = 0xFF03,

        /// <summary>
        /// TalleLix
        /// </summary>
        TalleLix = 0xFF04
    }

    /// <summary>
    /// タブ操作完了時のコールバック
    /// </summary>
    public delegate void CustomTabControlCompletedCallBack(KeyEventArgs e, bool isTab);

    /// <summary>
    /// アプリケーションウィンドウのサイズ種別
    /// </summary>
    public enum CustomWindowState
    {
        /// <summary>
        /// 無効な値
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// 通常サイズ
        /// </summary>
        Normal,

        /// <summary>
        /// 最大化
        /// </summary>
        Maximized = 2,

        /// <summary>
        /// フルスクリーン
        /// </summary>
        FullScreen,
    }

    /// <summary>
    /// 方向キー
    /// </summary>
    public enum DirectKey
    {
        /// <summary>
        /// UP
        /// </summary>
        UP = 0,

        /// <summary>
        /// DOWN
        /// </summary>
        DOWN,

        /// <summary>
        /// LEFT
        /// </summary>
        LEFT,

        /// <summary>
        /// RIGHT
        /// </summary>
        RIGHT,
        Left = LEFT,
        Right = RIGHT,
    }

    /// <summary>
    /// デジタルキー
    /// </summary>
    public enum DigitalKey
    {
        /// <summary>
        /// 0
        /// </summary>
        Zero = 0,

        /// <summary>
        /// 1
        /// </summary>
        One = 1,

        /// <summary>
        /// 2
        /// </summary>
        Two = 2,

        /// <summary>
        /// 3
        /// </summary>
        Three = 3,

        /// <summary>
        /// 4
        /// </summary>
        Four = 4,

        /// <summary>
        /// 5
        /// </summary>
        Five = 5,

        /// <summary>
        /// 6
        /// </summary>
        Six = 6,

        /// <summary>
        /// 7
        /// </summary>
        Seven = 7,

        /// <summary>
        /// 8
        /// </summary>
        Eight = 8,

        /// <summary>
        /// 9
        /// </summary>
        Nine = 9,

        /// <summary>
        /// なし
        /// </summary>
        None = 10,
    }

    /// <summary>
    /// EPGページモードENUM
    /// </summary>
    public enum EPGModeEnum
    {
        /// <summary>
        /// チャンネルモード
        /// </summary>
        ChannelMode = 0,

        /// <summary>
        /// 放送時間モード
        /// </summary>
        DateMode,
    }

    /// <summary>
    /// EPG List Key
    /// </summary>
    public enum CurrentEpgKey
    {
        /// <summary>
        /// TVP-0
        /// </summary>
        FirstEpgList = 0,

        /// <summary>
        /// TVP-1
        /// </summary>
        SecondEpgList,

        /// <summary>
        /// TVP-2
        /// </summary>
        ThirdEpgList,
        CurrentKey = 3,
        Next = 4,
        NextKey = 5,
        NextNextKey = 6,
        Nnext = 7,
        Now = 8,
    }

    /// <summary>
    /// 詳細検索の条件
    /// </summary>
    public struct DetailSearchEventArgs
    {
        /// <summary>
        /// 検索キーワード
        /// </summary>
        public List<string> SearchKey;

        /// <summary>
        /// 検索モード
        /// </summary>
        public SearchMode Mode;

        /// <summary>
        /// ジャンル
        /// </summary>
        public ContentSort Category;

        /// <summary>
        /// 時間帯
        /// </summary>
        public TimePeriod TimeSlot;

        /// <summary>
        /// 放送種別
        /// </summary>
        public BroadcastingType Broadcasting;

        /// <summary>
        /// チャンネル情報
        /// </summary>
        public ChannelItem ChannelItemInfo;

        /// <summary>
        /// 有料放送かどうか
        /// </summary>
        public bool IsChargingBroadcast;
    }


    /// <summary>
    /// 放送種別
    /// </summary>

    public enum AppMSAudioType
    {
        /// <summary>
        /// 放送種別-ALL
        /// </summary>
        ALL = 0,

        /// <summary>
        /// 放送種別-Mono
        /// </summary>
        Mono,

        /// <summary>
        /// 放送種別-DualMono
        /// </summary>
        DualMono,

        /// <summary>
        /// 放送種別-Stereo
        /// </summary>
        Stereo,

        /// <summary>
        /// 放送種別-MultiChannel
        /// </summary>
        MultiChannel,
        AA_DUAL = DualMono,
        AA_MONORAL = Mono,
        AA_NULL = ALL,
        AA_STEREO = Stereo,
        AA_SURROUND = MultiChannel,
        APPMS_ATYPE_ALL = ALL,
        All = ALL,
        Any = ALL,
        DontCare = ALL,
        Monaural = Mono,
        ParallelSound = DualMono,
        Surround = MultiChannel,
    }

    /// <summary>
    /// 映像種別
    /// </summary>
    public enum AppMSVideoType
    {
        /// <summary>
        /// 映像種別-ALL
        /// </summary>
        ALL = 0,

        /// <summary>
        /// 映像種別-480i
        /// </summary>
        VideoType_480i,

        /// <summary>
        /// 映像種別-480p
        /// </summary>
        VideoType_480p,

        /// <summary>
        /// 映像種別-720p
        /// </summary>
        VideoType_720p,

        /// <summary>
        /// 映像種別-1080i
        /// </summary>
        VideoType_1080i,
        APPMS_VTYPE_ALL = ALL,
        AV_2K = 6,
        AV_4K = 7,
        AV_HD = 8,
        AV_NULL = ALL,
        AV_SD = 10,
        All = ALL,
        Any = ALL,
        DontCare = ALL,
        // DetailSearch.IsMatchedVideo's FourK, Hd, OneSegment and Sd test the component codes that
        // the guide filter reads as HD720P, HD1080I, SD480I and SD480P.
        FourK = VideoType_720p,
        HD1080I = VideoType_1080i,
        HD720P = VideoType_720p,
        Hd = VideoType_1080i,
        OneSegment = VideoType_480i,
        SD480I = VideoType_480i,
        SD480P = VideoType_480p,
        Sd = VideoType_480p,
    }

    /// <summary>
    /// 録画種別
    /// </summary>
    public enum AppMSRecordType
    {
        /// <summary>
        /// 録画種別-ALL
        /// </summary>
        ALL = 0,

        /// <summary>
        /// 録画種別-新
        /// </summary>
        NewRecord,

        /// <summary>
        /// 録画種別-再
        /// </summary>
        RePlayRecord,

        /// <summary>
        /// 録画種別-終
        /// </summary>
        LastRecord,

        /// <summary>
        /// 録画種別-初
        /// </summary>
        SpecialRecord,

        /// <summary>
        /// 録画種別-他
        /// </summary>
        Other,

        /// <summary>
        /// 録画種別-無
        /// </summary>
        Free,
        AR_BS = 7,
        AR_CS = 8,
        AR_NULL = 9,
        AR_SKYANTENNA = 10,
        AR_TDS = 11,
        AR_TV = 12,
        All = ALL,
        AllProgram = ALL,
        Broadcast = SpecialRecord,
        EndProgram = 15,
        Final = LastRecord,
        FreeProgram = Free,
        Live = 18,
        MultiBroadCast = SpecialRecord,
        New = NewRecord,
        Newest = 21,
        OTHER = Other,
        Others = Other,
        PPV = 23,
        RT_ALL = ALL,
        ReRelay = 25,
        Rebroadcast = RePlayRecord,
        Record = 27,
        Recording = 28,
        Reserved = 29,
        SPORTS = 30,
    }
    /// <summary>
    /// 曜日
    /// </summary>
    public enum AppMSDisplayDay
    {
        /// <summary>
        /// 月曜日
        /// </summary>
        Monday = 1,

        /// <summary>
        /// 火曜日
        /// </summary>
        Tuesday,

        /// <summary>
        /// 水曜日
        /// </summary>
        Wednesday,

        /// <summary>
        /// 木曜日
        /// </summary>
        Thursday,

        /// <summary>
        /// 金曜日
        /// </summary>
        Friday,

        /// <summary>
        /// 土曜日
        /// </summary>
        Saturday,

        /// <summary>
        /// 日曜日
        /// </summary>
        Sunday,
        FRI = 8,
        MON = 9,
        SAT = 10,
        SUN = 11,
        THU = 12,
        TUE = 13,
        WED = 14,
    }

    /// <summary>
    /// マイ番組表編集画面時間帯
    /// </summary>
    public enum AppSetMySearchTimeZone
    {
        /// <summary>
        /// 設定無し
        /// </summary>
        NoSet = 0,

        /// <summary>
        /// 早朝
        /// </summary>
        PreMorning = 1,

        /// <summary>
        /// 朝
        /// </summary>
        Morning = 2,

        /// <summary>
        /// 昼
        /// </summary>
        Afternoon = 3,

        /// <summary>
        /// 夜
        /// </summary>
        Night = 4
    }
    /// <summary>
    /// マイ番組表タブ機能　モード
    /// </summary>
    public enum AppMySearchStartTabEnum
    {
        /// <summary>
        /// 一つ目
        /// </summary>
        AppSet_MySearchFirstTab = 0,
        /// <summary>
        /// 二つ目
        /// </summary>
        AppSet_MySearchSecondTab = 1,
        /// <summary>
        /// 三つ目
        /// </summary>
        AppSet_MySearchThirdTab = 2,
        /// <summary>
        /// 四つ目
        /// </summary>
        AppSet_MySearchFourthTab = 3,
        RSVT_ADDKEYWORD = 4,
    }
    /// <summary>
    /// マイ番組表録画番組モードEnum
    /// </summary>
    public enum AppSetMySearchRecordEnum
    {
        /// <summary>
        /// 一つ目
        /// </summary>
        FirstRecord = 0,
        /// <summary>
        /// 二つ目
        /// </summary>
        SecondRecord = 1,
        /// <summary>
        /// 三つ目
        /// </summary>
        ThirdRecord = 2,
        /// <summary>
        /// 四つ目
        /// </summary>
        ForthRecord = 3,
        /// <summary>
        /// 五つ目
        /// </summary>
        FifthRecord = 4,
        /// <summary>
        /// 六つ目
        /// </summary>
        SixthRecord = 5,
        /// <summary>
        /// 七つ目
        /// </summary>
        SeventhRecord = 6,
        /// <summary>
        /// 八つ目
        /// </summary>
        EighthRecord = 7,
        Genre0 = FirstRecord,
        Genre1 = SecondRecord,
        Genre2 = ThirdRecord,
        Genre3 = ForthRecord,
        Genre4 = FifthRecord,
        Genre5 = SixthRecord,
        Genre6 = SeventhRecord,
        Genre7 = EighthRecord,
        RECENTRECORD_ACTOR = ThirdRecord,
        RECENTRECORD_COMPETITION = FifthRecord,
        RECENTRECORD_DISCATEGORY = SecondRecord,
        RECENTRECORD_ENTERTAIN = SeventhRecord,
        RECENTRECORD_KEYWORD = ForthRecord,
        RECENTRECORD_NONE = FirstRecord,
        RECENTRECORD_OTHER = EighthRecord,
        RECENTRECORD_SERIALPROGRAM = SixthRecord,
        RecordingManagement1 = FirstRecord,
        RecordingManagement2 = SecondRecord,
        RecordingManagement3 = ThirdRecord,
        RecordingManagement4 = ForthRecord,
        RecordingManagement5 = FifthRecord,
        RecordingManagement6 = SixthRecord,
        RecordingManagement7 = SeventhRecord,
        RecordingManagement8 = EighthRecord,
        Search1 = FirstRecord,
        Search2 = SecondRecord,
        Search3 = ThirdRecord,
        Search4 = ForthRecord,
        Search5 = FifthRecord,
        Search6 = SixthRecord,
        Search7 = SeventhRecord,
        Search8 = EighthRecord,
    }
    /// <summary>
    /// エラー発生元
    /// </summary>
    public enum ERRORSOURCE
    {
        /// <summary>
        /// ERROR-無し
        /// </summary>
        ERROR_NONE = 0,

        /// <summary>
        /// ERROR-予約削除
        /// </summary>
        ERROR_SCHEDULE_DELETE,

        /// <summary>
        /// ERROR-予約修正
        /// </summary>
        ERROR_SCHEDULE_MODIFY,

        /// <summary>
        /// ERROR-予約作成
        /// </summary>
        ERROR_SCHEDULE_CREATE,

        /// <summary>
        /// ERROR-失敗予約削除
        /// </summary>
        ERROR_FAILEDSCHEDULE_DELETE,

        /// <summary>
        /// ERROR-衝突内容取得
        /// </summary>
        ERROR_SCHEDULE_GETCONFLICT,

        /// <summary>
        /// ERROR-ビデオ削除
        /// </summary>
        ERROR_VIDEO_DELETE,

        /// <summary>
        /// ERROR-ビデオ修正
        /// </summary>
        ERROR_VIDEO_MODITY,

        /// <summary>
        /// ERROR-RENAME修正
        /// </summary>
        ERROR_VIDEO_MODIFY_RENAME,

        /// <summary>
        /// ERROR-HDD内容のすべてを取得
        /// </summary>
        ERROR_SCHEDULE_GETHDDLIST,
        CREATESCHEDULE = ERROR_SCHEDULE_CREATE,
        Create = ERROR_SCHEDULE_CREATE,
        INTERRUPT = 12,
        Modify = ERROR_SCHEDULE_MODIFY,
        OPERATINGSERVICE = ERROR_SCHEDULE_DELETE,
        PLAYABLE = 15,
        PLAYABLE_RENAME = ERROR_VIDEO_MODIFY_RENAME,
        RECORDINGSCHEDULESERVICE = ERROR_SCHEDULE_MODIFY,
        RECORDINGSCHEDULE_CREATED = ERROR_SCHEDULE_CREATE,
        RECORDINGSCHEDULE_DELETE = ERROR_SCHEDULE_DELETE,
        REMOVESCHEDULE = ERROR_SCHEDULE_DELETE,
        SETTING_HDD_LIST_GET = ERROR_SCHEDULE_GETHDDLIST,
        TITLE_DELETE = ERROR_VIDEO_DELETE,
        TVSERVICE = 23,
    }

    #region AddNodeCheckError
    /// <summary>
    /// DTCP鍵チェック状態エラーコード
    /// </summary>
    public enum DTCPKeyError
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// 失敗
        /// </summary>
        Fail = 1,

        /// <summary>
        /// タイムスタンプチェックエラー
        /// </summary>
        TimestampCheckError = 2,
        NoError = Success,
        None = Success,
        TimezoneError = TimestampCheckError,
    }

    /// <summary>
    /// 著作権保護鍵チェック状態エラーコード
    /// </summary>
    public enum ACKeyDLError
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// ドライバがロードされていません
        /// </summary>
        NoDriveError = 1,

        /// <summary>
        /// 初期化エラー
        /// </summary>
        InitializeError = 2,

        /// <summary>
        /// タイムアウトエラー
        /// </summary>
        TimeoutError = 3,

        /// <summary>
        /// タイムスタンプチェックエラー
        /// </summary>
        TimestampCheckError = 4,

        /// <summary>
        /// その他のエラー
        /// </summary>
        OtherError = 5,
    }
    #endregion

    /// <summary>
    /// 指定装置の検出トリガ
    /// </summary>
    public enum DeviceSearchSrc
    {
        /// <summary>
        /// なし
        /// </summary>
        DeviceSearch_By_None = 0,

        /// <summary>
        /// 操作から起動
        /// </summary>
        DeviceSearch_By_InitializeSetting,

        /// <summary>
        /// アプリ起動から起動
        /// </summary>
        DeviceSearch_By_StartUp,

        /// <summary>
        /// 新規の機器追加から起動
        /// </summary>
        DeviceSearch_By_NewDeviceAdd,

        /// <summary>
        /// ネットワーク状態変化から起動
        /// </summary>
        DeviceSearch_By_NetworkChanged,
        INIT_SELECT = 5,
        INIT_WELCOME = 6,
        NONE = DeviceSearch_By_None,
    }

    /// <summary>
    /// ページ更新トリガ
    /// </summary>
    public enum DATALOADMODE
    {
        /// <summary>
        /// なし
        /// </summary>
        Update_Mode_None = 0,

        /// <summary>
        /// Update_Special_Polling_Mode
        /// </summary>
        Update_Special_Polling_Mode,

        /// <summary>
        /// Update_Special_UpdateEvent_Mode
        /// </summary>
        Update_Special_UpdateEvent_Mode,

        /// <summary>
        /// Update_InitFinish_Mode
        /// </summary>
        Update_InitFinish_Mode,

        /// <summary>
        /// Update_NewDeviceAdd_Mode
        /// </summary>
        Update_NewDeviceAdd_Mode,

        /// <summary>
        /// Update_Manual_Mode
        /// </summary>
        Update_Manual_Mode,
        ALL_LOAD = 6,
        DB_MODE = 7,
        ON_DEMAND = 8,
        POLLING = 9,
        PULLTOREFRESH_LOAD = 10,
    }

    /// <summary>
    /// Device Search 状態 
    /// </summary>
    public enum DeviceSearchMgrStatus
    {
        /// <summary>
        /// DeviceSearchNeverRun
        /// </summary>
        DeviceSearchNeverRun = 0,

        /// <summary>
        /// DeviceSearchRunning
        /// </summary>
        DeviceSearchRunning = 1,

        /// <summary>
        /// DeviceSearchRunned
        /// </summary>
        DeviceSearchRunned = 2,
        Completed = DeviceSearchRunned,
    }

    /// <summary>
    /// Data Source Of 機器情報
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// NONE
        /// </summary>
        DeviceStatus_None = 0,

        /// <summary>
        /// Onlineで取得
        /// </summary>
        DeviceStatus_OnlineNvr,

        /// <summary>
        /// Mediaから取得
        /// </summary>
        DeviceStatus_OfflineNvr,

        /// <summary>
        /// ローカル録画・チューナー機能搭載
        /// </summary>
        DeviceStatus_LocalDevice,

        /// <summary>
        /// 発掘
        /// </summary>
        DeviceStatus_OffToOnlineNvr,

        /// <summary>
        /// TimeOut
        /// </summary>
        DeviceStatus_Timeout,

        /// <summary>
        /// 未知
        /// </summary>
        DeviceStatus_Regress,
        DeviceStatus_CacheData = 7,
        DeviceStatus_Offline = 8,
    }

    /// <summary>
    /// Data Source
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Data Source-NONE
        /// </summary>
        DataSource_None = 0,

        /// <summary>
        /// Data Source-Online
        /// </summary>
        DataSource_Online,

        /// <summary>
        /// Data Source-キャッシュ
        /// </summary>
        DataSource_Cache,

        /// <summary>
        /// Data Source-Local
        /// </summary>
        DataSource_Local,
        DataFromMemory = 4,
        DataSource_Db = DataSource_Cache,
        DataSource_Service = DataSource_Online,
        Database = DataSource_Local, // the PC's titles: the only ones whose validity period can be renewed
        FromDeviceDb = 8,
        FromDeviceDbByInteral = 9,
        INTERNAL = 10,
        Local = DataSource_Local,
        NETWORK = 12,
        Other = 13,
        PCLocalDtcp = 14,
        Record = 15,
        RecordProcessing = 16,
        UNKNOWN = 17,
        V_RECORD = 18,
    }

    /// <summary>
    /// Application Theme
    /// </summary>
    public enum ApplicationThemeMode
    {
        /// <summary>
        /// Lightモード
        /// </summary>
        Light = 0,

        /// <summary>
        /// DarKモード
        /// </summary>
        Dark,
        APP_THEME_MODE_LIGHT = Light,
        Brightness = Light,
        DARK = Dark,
        Default = Light,
        LIGHT = Light,
        LightTheme = Light,
        NULL = Light,
        Normal = Light,
        Original = Light,
        White = Light,
    }

    /// <summary>
    /// The player opacity mode
    /// </summary>
    public enum ApplicationPlayerOpacityMode
    {
        /// <summary>
        /// Darkモード
        /// </summary>
        Dark = 0,

        /// <summary>
        /// 透明モード
        /// </summary>
        Transparent,
        DARK_OPACITY = Dark,
        Darken = Dark,
        Fifty = 4,
        NONE = Dark,
        NORMAL = 6,
        OpacityEnable = Dark,
    }
}
