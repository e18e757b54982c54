/*
 * Holds static state that the program guide screens share: layout sizes, scroll offsets per
 * broadcasting type, the focused channel and cell, the displayed time window, zoom settings and
 * online flags. Most members are plain fields or auto-properties that other code reads and writes
 * directly, and a few setters add side effects. Setting CurrentBroadcastingType saves the new
 * value through ProgramInfoSaver and then notifies BroadcastingTypeChange subscribers; setting
 * CurrentGuideBroadcastingType only saves. Setting CurrentChannel copies the channel's service id
 * into the field for the current broadcasting type, so the broadcasting type has to be set first.
 * The time values start at the current hour and are kept in pairs, NowDay with OldDay and
 * CurrentDateTime with PreDateTime.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common;
using Obrinix.Business;

namespace Obrinix.Presentation.GuidePlugin
{
    public static class  EPGUICommon
    {
        #region  /* [EPG画面振分作成] */
        /// <summary>
        /// 全体ガイド放送種別変更時の動作
        /// </summary>
        public delegate void BroadcastingTypeChangedHanlder(BroadcastingType type);

        /// <summary>
        /// Starts true. The isGenerFirstLoaded property reads and writes it with no other effect.
        /// </summary>
        private static bool _isGenerFirstLoaded = true;

        public static bool isGenerFirstLoaded
        {
            get { return _isGenerFirstLoaded; }
            set { _isGenerFirstLoaded = value; }
        }

        public static bool GuideTansakuFilterStatusIsOpen = false;

        /// <summary>
        /// 外出し
        /// </summary>
        public static DeviceService DeviceService
        {
            get;
            set; 
        }

        /// <summary>
        /// Captured when the type is first initialised, so it is the dispatcher of whichever thread
        /// first touches EPGUICommon. Dispatcher.CurrentDispatcher creates a dispatcher for that
        /// thread if it has none.
        /// </summary>
        public static System.Windows.Threading.Dispatcher uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>每个格子的宽度</summary>
        public static double SearchEachGridWidth
        {
            get;
            set; 
        }
        public static double EachGridWidth
        {
            get;
            set; 
        }

        ///1分＝5px
        public static double TimeHeight
        {
            get;
            set; 
        }
        /// <summary>
        /// TimeHeight_BS, TimeHeight_CS, TimeHeight_CS12x and TimeHeight_TalleLix are separate
        /// auto-properties, one for each broadcasting type. Each stays 0 until it is assigned and
        /// is not derived from TimeHeight.
        /// </summary>
        public static double TimeHeight_BS
        {
            get;
            set; 
        }
        public static double TimeHeight_CS
        {
            get;
            set; 
        }
        public static double TimeHeight_CS12x
        {
            get;
            set; 
        }
        public static double TimeHeight_TalleLix
        {
            get;
            set; 
        }

        /// <summary>是否保存Zoom的状态 Zoom窗口间的切换时使用</summary>
        public static bool IsSaveZoom = true;

        /// <summary>目前EPG是否显示网络EPG Zoom窗口间的切换时使用</summary>
        public static bool IsShowNetEPG = true;

        /// <summary>当时间切换时（格子换行的时刻），当前日期/曜日的纵轴偏移量</summary>
        public static double CurrentDateVerticalOffset = 0d;

        /// <summary>当时间切换时（格子换行的时刻），当前日期/曜日的横轴偏移量</summary>
        public static double CurrentDateHorizontalOffset = 0d;

        /// <summary>精细化分析的信息</summary>
        public static string PhilateGeneral = "General";
        /// <summary>精细化分析的信息</summary>
        public static string PhilateGuide = "Guide";
        /// <summary>精细化分析的信息</summary>
        public static string PhilateClick = "Click";
        /// <summary>精细化分析的信息</summary>
        public static string PhilateRightClick = "Right Click";

        /// <summary>
        /// 日志消息输出类
        /// </summary>
        /// <summary>
        /// Values of RecordingSchedule.recordingFlag: RECORD_SCHE is a reservation being recorded
        /// now (the schedule list leaves those out).
        /// </summary>
        public enum SCHE_RECORD_KIND
        {
            NORMAL_SCHE = 0,
            RECORD_SCHE = 1,
        }

        /// <summary>
        /// Built once during type initialisation with the UiEPG logger configuration, and shared by
        /// every caller.
        /// </summary>
        public static PresentationLog Log = new PresentationLog(Obrinix.Common.Utility.LoggerConfig.UiEPG);

        /// <summary>
        /// EPG是否在线
        /// </summary>
        public static bool IsOnLine = true;

        /// <summary>
        /// STB是否在线
        /// </summary>
        public static bool IsSTBOnLine = true;

        /// <summary>
        /// ScrollViewer是否加载完毕
        /// </summary>
        public static bool IsScrollViewerLoaded = false;

        /// <summary>
        /// 是否停止刷新动图
        /// </summary>
        public static bool StopRefreshImageAnimation = false;

        public static bool IsEpgExploration = true;

        /// <summary>
        /// Backing flag for IsMoveRefresh. It starts false, so OldDay and NowDay begin as equal
        /// values.
        /// </summary>
        private static bool _isMoveRefresh = false;

        /// <summary>
        /// EPG画面是否刷新标志位 true标识执行了刷新 
        /// 该变量主要是在设置EPGMode、BSHorizontalOffset的时候需设置。
        /// </summary>
        public static bool IsMoveRefresh
        {
            get { return _isMoveRefresh; }
            // Any assignment stores the flag. Only false also resynchronises the day pair.
            set
            {
                _isMoveRefresh = value;
                if (!_isMoveRefresh)
                {
                    // Clearing the flag copies NowDay into OldDay, so the two agree again. For
                    // example, NowDay 15:00 and OldDay 14:00 both read 15:00 afterwards. Setting
                    // true leaves OldDay as it was.
                    _oldDay = _nowDay;
                }
            }
        }

        public static bool IsEPGDateCompalted = false;

        internal static readonly int AllDays = 8;

        /// <summary>
        /// Defaults to ChannelMode. The EPGMode setter only stores the value and raises nothing.
        /// </summary>
        private static EPGMode _epgMode = EPGMode.ChannelMode;

        /// <summary>
        /// EPG模式：【频道】模式与【时间】模式
        /// </summary>
        public static EPGMode EPGMode
        {
            get { return _epgMode; }
            set
            {
                _epgMode = value;
            }
        }

        /// <summary>
        /// Each of these time fields is the moment of type initialisation truncated to the hour.
        /// For example, 14:37:12 becomes 14:00:00 on the same date.
        /// </summary>
        private static DateTime _oldDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);
        private static DateTime _nowDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);

        /// <summary>
        /// 点击EPG向前/后返回内容按钮时使用 
        /// 如果不是上下页翻页按钮，EPGCommon.OldDay = EPGCommon.NowDay;
        /// 如果是上下页翻页按钮，EPGCommon.NowDay = EPGCommon.OldDay;
        /// </summary>
        public static DateTime OldDay
        {
            get { return _oldDay; }
            set { _oldDay = value; }
        }

        /// <summary>
        /// 用于和EPGCommon.OldDay做比较 
        /// 用来判断EPG是否需要更新 特别是在只进行曜日切换而不进行EPG更新的时候 如果不更新，则EPG中的时间会被遮挡掉
        /// EPGCommon.OldDay与EPGCommon.NowDay比较。
        /// </summary>
        public static DateTime NowDay
        {
            get { return _nowDay; }
            set { _nowDay = value; }
        }

        /// <summary>
        /// EPG从几点开始显示: NowDay's hour, the guide's current hour, where the channel columns
        /// (GuidePluginViewModel.BuildDataSource) begin as well.
        /// </summary>
        public static int StartHour
        {
            // Derived from NowDay on every read, not stored. For example, a NowDay of 19:00 gives
            // 19, so changing NowDay moves StartHour with it.
            get { return NowDay.Hour; }
        }
        /// <summary>EPG到几点结束显示</summary>
        public static int EndHour
        {
            // Independent auto-property that stays 0 until assigned. Nothing here ties it to
            // StartHour.
            get;
            set; 
        }

        /// <summary>
        /// StartDate and EndDate hold default(DateTime) until a caller assigns them.
        /// </summary>
        private static DateTime _startDate;
        /// <summary>
        /// EPG显示的开始日期
        /// </summary>
        public static DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        private static DateTime _endDate;

        public static DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        /// <summary>
        /// The static constructor fills this with one null entry per broadcasting type. Field
        /// initialisers run before the static constructor body, so the dictionary exists by then.
        /// Assigning a new dictionary through the setter drops those keys.
        /// </summary>
        private static Dictionary<BroadcastingType, EPGUIItem> _currentEPGUIItemFouce = new Dictionary<BroadcastingType, EPGUIItem>();
        /// <summary>
        /// 各种放送类型，当前焦点EPG格子
        /// </summary>
        public static Dictionary<BroadcastingType, EPGUIItem> CurrentEPGUIItemFouce
        {
            get { return _currentEPGUIItemFouce; }
            set { _currentEPGUIItemFouce = value; }
        }

        /// <summary>
        /// Defaults to DigitalTerrestrial. Writing this field directly bypasses the persisting and
        /// notifying setter.
        /// </summary>
        private static BroadcastingType _currentBroadcastingType = BroadcastingType.DigitalTerrestrial;
        /// <summary>
        /// 当前放送类型
        /// </summary>
        public static BroadcastingType CurrentBroadcastingType
        {
            get { return _currentBroadcastingType; }
            set
            {
                // The setter has no equality check. Assigning the current value again still saves
                // it and raises the event.
                _currentBroadcastingType = value;
                
                EPGCurrentBroadcastingType ecbt = new EPGCurrentBroadcastingType(_currentBroadcastingType);
                // The value is saved before subscribers run, so a handler that reads the saved
                // last broadcast type sees the new one.
                ProgramInfoSaver.Instance.UpdateEPGLastBroadcastType(ecbt);

                // broadcastingTypeChangeHandlers is read twice, once in this check and once in the call. A concurrent remove
                // between the two could leave it null; copying it to a local first would avoid
                // that.
                if (broadcastingTypeChangeHandlers != null)
                {
                    // Handlers receive the new type and run on the thread that performed the
                    // assignment.
                    broadcastingTypeChangeHandlers(_currentBroadcastingType);
                }
            }
        }

        /// <summary>
        /// Defaults to TD. Unlike CurrentBroadcastingType, its setter raises no event.
        /// </summary>
        private static GuideBroadcastingType _currentGuideBroadcastingType = GuideBroadcastingType.TD;
        /// <summary>
        /// 当前全体ガイド放送类型
        /// </summary>
        public static GuideBroadcastingType CurrentGuideBroadcastingType
        {
            get { return _currentGuideBroadcastingType; }
            set
            {
                _currentGuideBroadcastingType = value;
                
                // The enum is passed as its integer value to the saver.
                EPGCurrentGuideBroadcastingType ecbt = new EPGCurrentGuideBroadcastingType((int)_currentGuideBroadcastingType);
                ProgramInfoSaver.Instance.UpdateEPGLastGuideBroadcastType(ecbt);
            }
        }

        /// <summary>
        /// Defaults to ALL. It has a plain setter with no saving or notification.
        /// </summary>
        private static GuideBroadcastingType _beforeGuideBroadcastingType = GuideBroadcastingType.ALL;
        /// <summary>
        /// 点击全体ガイドBtn前的全体ガイド放送类型
        /// </summary>
        public static GuideBroadcastingType BeforeGuideBroadcastingType
        {
            get { return _beforeGuideBroadcastingType; }
            set { _beforeGuideBroadcastingType = value; }
        }

        /// <summary>
        /// Null while nobody is subscribed; the CurrentBroadcastingType setter checks for that
        /// before invoking.
        /// </summary>
        private static BroadcastingTypeChangedHanlder broadcastingTypeChangeHandlers = null;

        /// <summary>
        /// 全体ガイド放送種別変更時的事件
        /// </summary>
        public static event BroadcastingTypeChangedHanlder BroadcastingTypeChange
        {
            add
            {
                // Lock-free add: combine the handler with the current delegate, then swap the
                // result in only if broadcastingTypeChangeHandlers has not changed meanwhile. If another thread changed it,
                // the loop retries with the newer delegate, so no subscription is lost.
                BroadcastingTypeChangedHanlder current = broadcastingTypeChangeHandlers;

                BroadcastingTypeChangedHanlder expected;

                do
                {
                    expected = current;

                    // Delegate.Combine with a null expected returns value itself, so the first
                    // subscription needs no special case.
                    BroadcastingTypeChangedHanlder updated =
                        (BroadcastingTypeChangedHanlder)
                        System.Delegate.Combine(expected, value);

                    // CompareExchange returns what the field held before the call. That equals
                    // expected only when the swap took place, which ends the loop.
                    current = System.Threading.Interlocked.
                        CompareExchange<BroadcastingTypeChangedHanlder>(ref broadcastingTypeChangeHandlers, updated, expected);

                } while (current != expected);
            }
            remove
            {
                // Same compare-and-swap retry as in add, using Delegate.Remove. Removing a handler
                // that was never added leaves broadcastingTypeChangeHandlers as it was.
                BroadcastingTypeChangedHanlder current = broadcastingTypeChangeHandlers;

                BroadcastingTypeChangedHanlder expected;

                do
                {
                    expected = current;

                    // Removing the last remaining handler makes Delegate.Remove return null, so
                    // the field goes back to having no subscribers.
                    BroadcastingTypeChangedHanlder updated =
                        (BroadcastingTypeChangedHanlder)
                        System.Delegate.Remove(expected, value);

                    current = System.Threading.Interlocked.
                        CompareExchange<BroadcastingTypeChangedHanlder>(ref broadcastingTypeChangeHandlers, updated, expected);

                } while (current != expected);
            }
        }

        private static ChannelItem _currentChannel = null;
        /// <summary>
        /// EPG当前焦点格子的频道
        /// </summary>
        public static ChannelItem CurrentChannel
        {
            get { return _currentChannel; }
            set
            {
                // The reference is stored even when it is null. Only a non-null channel updates a
                // per-type service id.
                _currentChannel = value;

                // With null, every per-type service id keeps its previous value.
                if (null != _currentChannel)
                {
                    // The service id field is chosen by the current broadcasting type, not by
                    // anything on the channel. For example, with BS current, a channel whose
                    // serviceId is 101 sets only BSChannelSericeId to 101. Types outside these
                    // five cases change nothing.
                    switch (_currentBroadcastingType)
                    {
                        case BroadcastingType.DigitalTerrestrial:
                            {
                                TDChannelSericeId = _currentChannel.channel.serviceId;
                            }
                            break;
                        case BroadcastingType.BS:
                            {
                                BSChannelSericeId = _currentChannel.channel.serviceId;
                            }
                            break;
                        case BroadcastingType.SKY:
                            {
                                CSChannelSericeId = _currentChannel.channel.serviceId;
                            }
                            break;
                        case BroadcastingType.SKY_12X:
                            {
                                CS12xChannelSericeId = _currentChannel.channel.serviceId;
                            }
                            break;
                        case BroadcastingType.TALLELIX_IPTV:
                            {
                                TalleLixChannelSericeId = _currentChannel.channel.serviceId;
                            }
                            break;
                        default :break;
                    }

                }
                
            }
        }

        /// <summary>
        /// 各放送类型EPG鼠标悬停所用的ServiceID
        /// </summary>
        public static int TDChannelSericeId = 0;
        /// <summary>
        /// 各放送类型EPG鼠标悬停所用的ServiceID
        /// </summary>
        public static int BSChannelSericeId = 0;
        /// <summary>
        /// 各放送类型EPG鼠标悬停所用的ServiceID
        /// </summary>
        public static int CSChannelSericeId = 0;
        /// <summary>
        /// 各放送类型EPG鼠标悬停所用的ServiceID
        /// </summary>
        public static int CS12xChannelSericeId = 0;
        /// <summary>
        /// 各放送类型EPG鼠标悬停所用的ServiceID
        /// </summary>
        public static int TalleLixChannelSericeId = 0;

        /// <summary>
        /// 各放送类型EPG横轴偏移量
        /// </summary>
        public static double TDHorizontalOffset = 0;

        /// <summary>
        /// 各放送类型EPG横轴偏移量
        /// </summary>
        public static double BSHorizontalOffset = 0;

        /// <summary>
        /// 各放送类型EPG横轴偏移量
        /// </summary>
        public static double CSHorizontalOffset = 0;

        /// <summary>
        /// 各放送类型EPG横轴偏移量
        /// </summary>
        public static double CS12xHorizontalOffset = 0;

        /// <summary>
        /// 各放送类型EPG横轴偏移量
        /// </summary>
        public static double TalleLixHorizontalOffset = 0;

        /// <summary>
        /// 全体 各放送组全部EPG横轴偏移量
        /// </summary>
        public static Dictionary<GuideBroadcastingType, double> AllGuideBroadcastingTypeHorizontal = null;

        /// <summary>
        /// 全体 各放送组全部EPG纵轴偏移量
        /// </summary>
        public static Dictionary<GuideBroadcastingType, double> AllGuideBroadcastingTypeVertical = null;
        /// <summary>
        /// 全体 当各放送组切换后 EPG纵轴服务编号
        /// </summary>
        public static Dictionary<GuideBroadcastingType, int> AllGuideBroadcastingTypeServiceId = null;
        /// <summary>
        /// Truncated to the hour at type initialisation, like the NowDay and OldDay pair.
        /// </summary>
        private static DateTime _currentDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);

        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime CurrentDateTime
        {
            get { return _currentDateTime; }
            set
            {
                // The old value is moved into PreDateTime before it is overwritten. For example,
                // going from 14:00 to 16:00 leaves PreDateTime at 14:00. Two quick assignments
                // keep only the latest previous value.
                PreDateTime = _currentDateTime;
                _currentDateTime = value;
            }
        }

        /// <summary>
        /// Can also be assigned directly, which is how callers realign it with CurrentDateTime.
        /// </summary>
        private static DateTime _preDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);
        /// <summary>
        /// 点击EPG上/下页前/后翻页时使用的变量，记录当前页时间
        /// 如果点击了其他页面，则需将EPGCommon.PreDateTime = EPGCommon.CurrentDateTime;
        /// </summary>
        public static DateTime PreDateTime
        {
            get { return _preDateTime; }
            set { _preDateTime = value; }
        }

        /// <summary>
        /// CurrentZoom and PreviewZoom start as two separate Zoom instances with ZoomToHeight 1.
        /// Changing one does not change the other.
        /// </summary>
        private static Zoom _currentZoom = new Zoom { ZoomRate = "", ZoomToHeight = 1 };
        /// <summary>
        /// Zoom当前窗口大小设置值，并用于其他窗口间切换时使用。
        /// </summary>
        public static Zoom CurrentZoom
        {
            get { return _currentZoom; }
            set { _currentZoom = value; }
        }

        private static Zoom _previewZoom = new Zoom { ZoomRate = "", ZoomToHeight = 1 };
        /// <summary>
        /// EPG退出窗口之前，保存EPG窗口大小设置值，并用于其他窗口间切换时使用。
        /// </summary>
        public static Zoom PreviewZoom
        {
            get { return _previewZoom; }
            set { _previewZoom = value; }
        }

        /// <summary>
        /// EPG窗口高度
        /// </summary>
        public static double EPGActualHeight
        {
            get;
            set; 
        }
        /// <summary>
        /// EPG窗口宽度
        /// </summary>
        public static double EPGActualWidth
        {
            get;
            set; 
        }
        /// <summary>
        /// EPGPanel窗口高度
        /// </summary>
        public static double EPGPanelActualHeight
        {
            get;
            set; 
        }
        /// <summary>
        /// EPGPane窗口宽度 
        /// </summary>
        public static double EPGPanelActualWidth
        {
            get;
            set; 
        }

        /// <summary>
        /// 存储登陆过后的用户 的 机器编号
        /// </summary>
        public static string DeviceId = string.Empty;

        /// <summary>
        /// Filled on demand by the ParentalRatingList getter, not at construction.
        /// </summary>
        private static List<String> _parentalRatingList = new List<String>();
        /// <summary>
        /// 存储落语的等级
        /// </summary>
        public static List<String> ParentalRatingList
        {
            get
            {
                // The list is filled whenever it is found empty, including after an empty list has
                // been assigned through the setter.
                if (_parentalRatingList.Count == 0)
                {
                    // The first four entries are empty, so ratings 0 to 3 produce no label.
                    _parentalRatingList.Add(string.Empty);
                    _parentalRatingList.Add(string.Empty);
                    _parentalRatingList.Add(string.Empty);
                    _parentalRatingList.Add(string.Empty);

                    // From here on the entry at index n is labelled with n, so index 12 reads
                    // "【R-12】". Twenty-one entries cover indices 0 to 20.
                    _parentalRatingList.Add("【R-4】");
                    _parentalRatingList.Add("【R-5】");
                    _parentalRatingList.Add("【R-6】");
                    _parentalRatingList.Add("【R-7】");

                    _parentalRatingList.Add("【R-8】");
                    _parentalRatingList.Add("【R-9】");
                    _parentalRatingList.Add("【R-10】");
                    _parentalRatingList.Add("【R-11】");

                    _parentalRatingList.Add("【R-12】");
                    _parentalRatingList.Add("【R-13】");
                    _parentalRatingList.Add("【R-14】");
                    _parentalRatingList.Add("【R-15】");

                    _parentalRatingList.Add("【R-16】");
                    _parentalRatingList.Add("【R-17】");
                    _parentalRatingList.Add("【R-18】");
                    _parentalRatingList.Add("【R-19】");
                    _parentalRatingList.Add("【R-20】");
                }

                // The same list instance is returned every time, so callers that modify it change
                // what later reads see.
                return _parentalRatingList;
            }
            // A non-empty list assigned here is returned unchanged and is not refilled.
            set { _parentalRatingList = value; }
        }

        /// <summary>
        /// Starts at 1. It is a plain stored value, separate from the ZoomRate of CurrentZoom and
        /// PreviewZoom.
        /// </summary>
        private static double _zoomRate = 1;
        /// <summary>
        /// 实际视频流显示再EPG界面的比例
        /// </summary>
        public static double ZoomRate
        {
            get { return _zoomRate; }
            set { _zoomRate = value; }
        }

        /// <summary>
        /// 初始化各放送类型的焦点格子
        /// </summary>
        static EPGUICommon()
        {
            // Adds an entry for each of the five broadcasting types that CurrentChannel handles.
            // Reading by any of those keys then returns null instead of throwing
            // KeyNotFoundException before a cell gains focus. A static constructor runs only once,
            // so these Add calls cannot meet duplicate keys.
            CurrentEPGUIItemFouce.Add(BroadcastingType.DigitalTerrestrial, null);
            CurrentEPGUIItemFouce.Add(BroadcastingType.BS, null);
            CurrentEPGUIItemFouce.Add(BroadcastingType.SKY, null);
            CurrentEPGUIItemFouce.Add(BroadcastingType.SKY_12X, null);
            CurrentEPGUIItemFouce.Add(BroadcastingType.TALLELIX_IPTV, null);
        }
        #endregion
    }
}
