using System.Windows.Controls;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Values are explicit and sequential; since they key stored settings, keep existing numbers
    /// unchanged and add new keys at the end.
    /// </summary>
    public enum SettingPropertyKey
    {
        MAINDEVICE = 0,                   //主设备UUID
        MYCHANNEL = 1,                    //我的频道设定
        REMOTERKEY = 2,                   //远程控制设定
        NICONICOCHANNELSET = 3,           //NicoNico频道设定
        POPEPGEXCEPT = 4,                 //热门直播节目
        MINIWINDOWSIZE = 5,               //迷你窗口尺寸
        MYSEARCHRECORD = 6,               //我的搜索记录信息
        MYSEARCHNAME = 7,                 //我的搜索记录列表名
        CURRENTEPG = 8,                   //最新的EPG大类型
        SCENESEARCH = 9,                  //回忆条件搜索设定
        SCENESEARCHISSTOP = 10,           //回忆条件搜索-是否禁用状态
        LIVEMOUSECONTROLMINI = 11,        //鼠标操作——迷你模式
        NETOSDNOTICE = 12,                //回网OSD通知
        MYSEARCH = 13,                    //搜索页面应用设定
        FONTSIZE = 14,                    //字体大小 
        SORTMODE = 15,                    //排序方式
        OPACITYVALUE = 16,                //透明度
        POPEPGSORTMODE = 17,              //热门直播节目排序方式
        ISSEARCHHISTORYNEEDREMEMBER = 18, //搜索历史记录是否需要记忆
        ISSEARCHHISTORYNEEDDELETE = 19,   //搜索历史记录删除
        NICOCHANNELCOLLECTION = 20,       //niconico频道集合
        APPSET_MYSEARCH_NAME = MYSEARCHNAME,
        APPSET_OPACITY = OPACITYVALUE,
        AppNicoNicoChannelSetting = NICONICOCHANNELSET,
        AppOpacityValue = OPACITYVALUE,
        AppRemoteControlSetting = REMOTERKEY,
        CurrentEPGOpacity = OPACITYVALUE,
        EnumID = 27,
        EpgSortValue = POPEPGSORTMODE,
        ExceptOption = POPEPGEXCEPT,
        FontSizeValue = FONTSIZE,
        MainDevice = MAINDEVICE,
        MiniWindowSizeLevel = MINIWINDOWSIZE,
        MyChannelSetting = MYCHANNEL,
        MySearch = MYSEARCHRECORD,
        MySearchItem = MYSEARCH,
        MySearchSortKey = SORTMODE,
        MySearchSortValue = SORTMODE,
        OpacityOption = OPACITYVALUE,
        PopEPGExceptList = POPEPGEXCEPT,
        PopEPGSortKey = POPEPGSORTMODE,
        SETTING_MYSEARCH_CONDITION = MYSEARCH,
        SP_1AS27001_MyChannelTable = MYCHANNEL,
        SP_2AS24001_prTvControlRemoconButton = REMOTERKEY,
        SearchEPGOpacity = OPACITYVALUE,
        SetMySearchTabItemName = MYSEARCHNAME,
    }

    /// <summary>
    /// None is the last value, so code that loops over real sort columns can stop before it.
    /// </summary>
    public enum SortKey
    {
        Sort_By_CheckItem = 0,                //选择列
        Sort_By_NewMark = 1,                  //NEW
        Sort_By_Channel = 2,                  //放送局
        Sort_By_Title = 3,                    //タイトル
        Sort_By_StartDateTime = 4,            //録画日時
        Sort_By_Duration = 5,                 //録画時間
        Sort_By_ContainerSize = 6,            //容量
        Sort_By_Quality = 7,                  //画質
        Sort_By_ProtectFlag = 8,              //加密
        Sort_By_WatchLater = 9,               //あとで見る
        Sort_By_StorageId = 10,               //ストレージID  
        Sort_By_CopyCount = 11,                //コピー回数
        Sort_By_ConditionId = 12,             //予約条件設定ID
        None = 13,
        Category = 14,
        ChannelName = Sort_By_Channel,
        DATE = Sort_By_StartDateTime,
        DeviceName = 17,
        DeviceProduct = 18,
        Duraiton = Sort_By_Duration,
        Genre = 20,
        Image = 21,
        NAME = Sort_By_Title,
        NOTUSE = 23,
        Protect = Sort_By_ProtectFlag,
        Size = Sort_By_ContainerSize,
        SortByDate = Sort_By_StartDateTime,
        SortByTitle = Sort_By_Title,
        StartDateTime = Sort_By_StartDateTime,
        Title = Sort_By_Title,
    }

    /// <summary>
    /// Unlike SortKey, this has no None value; 0 (ByBroadcastDate) is what an unset field holds.
    /// </summary>
    public enum SortMode
    { 
        ByBroadcastDate = 0,
        ByBroadcast = 1,
        ByTitle = 2,
        ByGenre = 3,
        ByScore = 4,
        ByChannel = 5,
        Asc = 6,
        Broadcaster = ByBroadcast,
        ByDateTime = 8,
        ByDateTimeInvert = 9,
        ByWord = 10,
        ByWordInvert = 11,
        CHANNEL = ByChannel,
        ChannelNumber = ByChannel,
        DATE = ByBroadcastDate,
        Genre = ByGenre,
        Name = ByTitle,
        OnAir = 17,
        Popularity = ByScore,
        RecordingTime = ByBroadcastDate,
        SCORE = ByScore,
    }

    /// <summary>
    /// EPG再生时，频道切换方式
    /// 0，前一个播放过的TV节目，没有就随机
    /// 1，前一个播放过的广播节目，若没有，就是前一个播放过的TV节目，在没有就随机
    /// 2，保持当前频道，直接切换TV节目源
    /// 3，仅更新当前展示节目，内部频道切换
    /// 4,由于设备变化，导致的频道切换
    /// </summary>
    public enum PlayChannelMode
    {
        LastTvOrAnyCh = 0,
        LastBroadcastOrAnyBroadcast = 1,
        SelectCh = 2,
        DisplayChannelOnly = 3,
        DeviceChange = 4
    }

    /// <summary>
    /// 回忆条件搜索项
    /// </summary>
    public enum SettingBroadcastType
    {
        ALL = 0,          //地デジ・BS・CS
        TD = 1,           //地デジ
        BS = 2,           //BS
        CS = 3,           //CS
        MyCHANNEL = 4,    //Myチャンネルのみ
        TalleLix = 5,      //光テレビ
        // The My Search sheet's items 1-5 file Winepg, GRhythmECO, FreeCSECO, WineTAKECard and
        // HKuroTV: MySearchUI's TD, BS, CS, MyCHANNEL and TalleLix.
        BCT_ALL = ALL,
        BCT_BS = BS,
        BCT_CS = CS,
        BCT_HIKARI = TalleLix,
        BCT_MYCHANNEL = MyCHANNEL,
        BCT_TERRESTRIAL = TD,
        FreeCSECO = CS,
        GRhythmECO = BS,
        HKuroTV = TalleLix,
        Unknown = ALL,
        WineTAKECard = MyCHANNEL,
        Winepg = TD,
    }

    /// <summary>
    /// The My Search sheet's free/paid items 0-2 file Auto, Manual and Batch: MySearchUI's
    /// NoSet (no choice, what the store files), FreeMode and NotFreeMode. The guide filter's
    /// both rows ticked (Normal) is that "all", which its check for no filter reads as 0; no row
    /// ticked (NotSelect) keeps nothing.
    /// </summary>
    public enum SettingRecordType
    {
        NoSet = 0,              //未确认
        FreeMode = 1,           //只显示未加密节目(自由)
        NotFreeMode = 2,        //只显示加密节目〈非自由）
        NullMode = 3,            //显示所有节目
        ALL = NoSet,
        Auto = NoSet,
        Batch = NotFreeMode,
        CA_ALL = NoSet,
        Manual = FreeMode,
        NoFree = NotFreeMode,
        Normal = NoSet,
        NotSelect = 10,
        OnlyFree = FreeMode,
    }

    public enum SettingMSRecordType
    {
        NoSet = 0,              //未确认
        NewRecord = 1,          //只显示新节目
        ReplayRecord = 2,       //只显示重播节目
        LastRecord = 3,         //只显示最终回节目
        SpecialRecord = 4,      //网上
        Other = 5               //only record
    }

    /// <summary>
    /// Each value is its own bit, so periods can be OR-ed together; All is a separate bit, not the
    /// OR of the four others. The reservation lists' detail search names the detail search
    /// dialog's four slots Goldentime, Primetime, Nighttime and Midnight, and its "no slot" None.
    /// </summary>
    public enum TimePeriod
    {
        Morning = 0x0001,        //03:00~10:59
        Afternoon = 0x0002,      //11:00~17:59
        Night = 0x0004,          //18:00~23:59
        /// <summary>
        /// DarkNight covers the hours after midnight, so a period that crosses midnight maps to
        /// Night plus DarkNight.
        /// </summary>
        DarkNight = 0x0008,      //00:00~02:59
        All = 0x0010,
        ALL = All,
        ALLALL = All,
        AllDay = All,
        AnySection = All,
        Goldentime = Morning,
        Kache = Afternoon,
        LatelyTime = 0x0100,
        MONTH = 0x0200,
        Midnight = DarkNight,
        NightTime = Night,
        NightTimeToRace = DarkNight,
        Nighttime = Night,
        None = All,
        OneWeek = 0x2000,
        PeriodAll = All,
        Primetime = Afternoon,
        Race = Morning,
        ThreeDays = 0x10000,
        TimeZone_12_18 = 0x20000,
        TimeZone_18_24 = 0x40000,
        TimeZone_24_6 = 0x80000,
        TimeZone_6_12 = 0x100000,
        TimeZone_6_18 = 0x200000,
    }

    /// <summary>
    /// Single-bit values like TimePeriod, so lengths can be combined; All is its own bit.
    /// </summary>
    public enum TimeLength
    {
        Halfhour = 0x0001,
        Onehour = 0x0002,
        Twohour = 0x0004,
        Longhour = 0x0008,
        All = 0x0010,
    }

    /// <summary>
    /// Plain sequential values, not flags; Tenminutes was added after Longtime, so the numbers are
    /// not in order of length.
    /// </summary>
    public enum PlayTime
    {
        All = 0,
        Halfanhour = 1,
        Onehour = 2,
        Twohours = 3,
        Longtime = 4,
        Tenminutes = 5,
        ALL = All,
        LONG = 6,
        MEDIUM = 7,
        Marathon = 8,
        NoAppoint = All,
        OverSixtyMin = 10,
        SHORT = 11,
        TenToSixtyMin = 12,
        TimeAll = All,
        TwoToTenMin = 14,
        UnderTwoMin = 15,
        long1 = Onehour,
        lsMovie = Halfanhour,
        movie = Tenminutes,
        playAll = All,
        shortTime = Twohours,
        shotLong = Longtime,
    }

    /// <summary>
    /// Each value is a code point in the Unicode private use area, and StringValue gives the text
    /// shown in its place; the text is padded with full-width spaces to four characters.
    /// </summary>
    public enum KeyWordEnum
    {
        [StringValue("編成　　")]
        News = 0xe193,//编成

        [StringValue("⑫倍速　")]
        RePlay = 0xe192,//⑫倍速

        [StringValue("終了　　")]
        End = 0xe195, //终了

        [StringValue("字幕　　")]
        Subtitle = 0xe0fe, //字幕

        [StringValue("解説　　")]
        Interpretation = 0xe184,//解説

        [StringValue("多言語　")]
        Multilanguage = 0xe0fd, //多言語

        [StringValue("②倍速　")]
        Two = 0xe182, //②倍速

        [StringValue("無料公開")]
        Free = 0xe18d,
        Kw1Seg = 57750,
        KwAbbtLast = End,
        KwAbbtNews = News,
        KwAbbtRerun = RePlay,
        KwCastDataBroad = 57754,
        KwDataBroadcast = 57755,
        KwFree = Free,
        KwMutil = 57757,
        Live1 = Subtitle,
        Live2 = Interpretation,
        Live3 = Multilanguage,
        Live4 = Two,
        New = News,
    }

    public enum SearchDomainType
    {
        TITLE = 0,         //标题
        DESCRIPTION = 1,   //简介
        CHANNELNAME = 2,   //频道名
        CHANNELNUMBER = 3, //频道号
        DESCRIPTIONLONG = 4,//扩展简介
        BIGGENRE = 5,       //大节目类型
        MIDDLEGENRE = 6,    //中节目类型
        ChannelStr = 7,
        Description = DESCRIPTION,
        GenreLargeClassification = 8,
        GenreMiddleClassification = 9,
        LongDescription = 10,
        ProgramDescription = 11,
        ProgramTitle = 12,
        ServiceName = 13,
        Title = TITLE,
    }

    public enum SearchKeyWordSplitMode
    {
        SplitWordasSpace = 0,//空格拆分
        NoSplit = 1,  //不能拆分码
        NOSPLIT = NoSplit,
        Not = NoSplit,
        Or = 3,
        SPLIT = SplitWordasSpace,
        WhiteSpace = SplitWordasSpace,
    }

    /// <summary>
    /// Only SplitWordasSpace produces several keys, so the two And modes differ only when a keyword
    /// was split.
    /// </summary>
    public enum SearchMode
    {
        And_AllSplitKeysAppearInAnyoneDomain = 0,//多关键词。AND。
        And_EverySplitKeyAppearInAllDomains = 1,
        Or = 2,
        AND = 3,
        AndNot = 4,
        AndSearch = 5,
        ExactMatch = 6,
        Extend = 7,
        LenientSearch = 8,
        NarrowDown = 9,
        OR = Or,
        PartialMatch = 10,
        SearchALLMode = 11,
        SearchORMode = 12,
    }

    /// <summary>
    /// 播放窗口鼠标跳转滑动状态
    /// </summary>
    public delegate void PlayPanelFlickHandler(ExpandDirection direction);     
    /// <summary>
    /// 搜索关键字
    /// </summary>
    public delegate void KeyDownEventHandler<T>(object sender, ref T e);

    /// <summary>
    /// The PLUGINID says which page raised the click and e carries the filter to apply.
    /// </summary>
    public delegate void NaviItemClickEventHandler(PLUGINID EnumPluginId, FilterPropertyArgs e);
    /// <summary>
    /// 录制文件重命名
    /// </summary>
    public delegate void RenameHandler(Obrinix.Common.Record record,Record newrecord);

    /// <summary>
    /// Only the property named in ObrinixRecordChangeProperty is reported as changed, not the
    /// whole record.
    /// </summary>
    public delegate void ObrinixRecordSpecialPropertyChangedEventHandler(ObrinixRecord obrinixRecord, ObrinixRecordChangeProperty property);

}
