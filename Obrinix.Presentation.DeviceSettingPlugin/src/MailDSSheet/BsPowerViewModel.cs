/*
 * Models a broadcast channel's physical values and runs a request sequence that reads its
 * reception level through a DeviceOperator. ChannelPhysicalInfo holds the frequency or transponder
 * text, number, service name and level, along with static lists of physical channel names.
 * ChannelInfoWarpper handles one channel at a time. It sends a start request, then get requests
 * that a one-second timer repeats while the level reads 0, then a stop request whose reply either
 * clears the current channel or promotes the one queued meanwhile. Each request attaches a handler
 * to an operator event, and the handler detaches itself when it runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    /// <summary>
    /// Display item for one channel: Channeltype picks the broadcast kind, and ChannelReturnType
    /// decides whether ToString shows the channel number or a physical value.
    /// </summary>
    public class ChannelPhysicalInfo
    {
        #region 内部列举
        public enum ChannelListType
        {
            /// <summary>
            /// 频道列表：显示登录时的协调物理值
            /// </summary>
            ChannelList_Default,
            /// <summary>
            /// 频道信息：显示范围的频道
            /// </summary>
            ChannelList_Normal,
        };
        #endregion

        #region 属性
        #region transmissionType变更
        public BroadcastingType Channeltype
        {
            get;
            set;
        }

        /// <summary>
        /// ReplaceFreqAndTp sends only the last three characters of this value, with dashes
        /// removed.
        /// </summary>
        public string ChannelPhysicalFreq
        {
            get;
            set;
        }
        /// <summary>
        /// ReplaceFreqAndTp strips "BS" and dashes from this value before each request.
        /// </summary>
        public string ChannelPhysicalTp
        {
            get;
            set;
        }
        /// <summary>
        /// Number and service name share this initial resource string, but the only constructor
        /// always overwrites both, even with null.
        /// </summary>
        private string channelnumber =  GetString.GetResourceFromResourceDictionary("D_SET_DEV_07_01_01_T");
        public string ChannelNumber
        {
            get
            {
                return channelnumber;
            }
            set
            {
                channelnumber = value;
            }
        }
        private string channelservicename = GetString.GetResourceFromResourceDictionary("D_SET_DEV_07_01_01_T");
        public string ChannelServiceName
        {
            get
            {
                return channelservicename;
            }
            set
            {
                channelservicename = value;
            }
        }
        /// <summary>
        /// Filled from antennaLevel by GetChannelPhysicalInfo; a value of 0 keeps the polling timer
        /// running.
        /// </summary>
        public int ChannelReceptionLevel
        {
            get;
            set;
        }
        public ChannelListType ChannelReturnType
        {
            get;
            set;
        }

        /// <summary>
        /// Normal always yields ChannelNumber. Otherwise the first non-empty value among frequency
        /// and transponder is used: with Freq "" and Tp "BS-3" the result is "BS-3", and with both
        /// empty it is "".
        /// </summary>
        public override string ToString()
        {
            if (ChannelReturnType == ChannelListType.ChannelList_Normal)
            {
                return ChannelNumber;
            }
            if (ChannelPhysicalFreq != null && ChannelPhysicalFreq != string.Empty)
            {
                return ChannelPhysicalFreq;
            }
            if (ChannelPhysicalTp != null && ChannelPhysicalTp != string.Empty)
            {
                return ChannelPhysicalTp;
            }
            return string.Empty;
        }
        #endregion
        #region 构造函数
        public ChannelPhysicalInfo(BroadcastingType type, string physicalFreq, string physicalTp, string number, string servicename, int receptionLevel, ChannelListType returntype = ChannelListType.ChannelList_Default)
        {
            Channeltype = type;
            ChannelPhysicalFreq = physicalFreq;
            ChannelPhysicalTp = physicalTp;
            ChannelNumber = number;
            ChannelServiceName = servicename;
            ChannelReceptionLevel = receptionLevel;
            ChannelReturnType = returntype;
        }

        /// <summary>
        /// Holds fifty UHF names (13 to 62), then fifty-one CATV names (C13 to C63). Sent as a
        /// frequency, "UHF-13" becomes "-13" and then "13", and "CATV-C13" becomes "C13".
        /// </summary>
        public static string[] _TdPhysicalChannels = new string[] 
            {
                "UHF-13","UHF-14","UHF-15","UHF-16","UHF-17","UHF-18","UHF-19","UHF-20","UHF-21","UHF-22","UHF-23","UHF-24",
                "UHF-25","UHF-26","UHF-27","UHF-28","UHF-29","UHF-30","UHF-31","UHF-32","UHF-33","UHF-34","UHF-35","UHF-36",
                "UHF-37","UHF-38","UHF-39","UHF-40","UHF-41","UHF-42","UHF-43","UHF-44","UHF-45","UHF-46","UHF-47","UHF-48",
                "UHF-49","UHF-50","UHF-51","UHF-52","UHF-53","UHF-54","UHF-55","UHF-56","UHF-57","UHF-58","UHF-59","UHF-60",
                "UHF-61","UHF-62",
                "CATV-C13","CATV-C14","CATV-C15","CATV-C16","CATV-C17","CATV-C18","CATV-C19","CATV-C20","CATV-C21","CATV-C22",
                "CATV-C23","CATV-C24","CATV-C25","CATV-C26","CATV-C27","CATV-C28","CATV-C29","CATV-C30","CATV-C31","CATV-C32",
                "CATV-C33","CATV-C34","CATV-C35","CATV-C36","CATV-C37","CATV-C38","CATV-C39","CATV-C40","CATV-C41","CATV-C42",
                "CATV-C43","CATV-C44","CATV-C45","CATV-C46","CATV-C47","CATV-C48","CATV-C49","CATV-C50","CATV-C51","CATV-C52",
                "CATV-C53","CATV-C54","CATV-C55","CATV-C56","CATV-C57","CATV-C58","CATV-C59","CATV-C60","CATV-C61","CATV-C62","CATV-C63"
            };

        /// <summary>
        /// Holds twelve odd-numbered BS names. Sent as a Tp value, "BS-11" loses "BS" and the dash
        /// and goes out as "11".
        /// </summary>
        public static string[] _BsPhysicalChannels = new string[]
            {
                "BS-1","BS-3","BS-5","BS-7","BS-9","BS-11","BS-13","BS-15","BS-17","BS-19","BS-21","BS-23"
            };

        /// <summary>
        /// Holds twelve even-numbered ND names. Sent as a Tp value, "ND-2" keeps its letters and
        /// only loses the dash, giving "ND2".
        /// </summary>
        public static string[] _CsPhysicalChannels = new string[]
            {
                "ND-2","ND-4","ND-6","ND-8","ND-10","ND-12","ND-14","ND-16","ND-18","ND-20","ND-22","ND-24"
            };
        #endregion
        #endregion
    }
    /// <summary>
    /// Serializes physical-info requests. _channelPhysical is the channel in progress, or null when
    /// idle. _nextPhysical is the latest channel requested meanwhile, and it is taken up once the
    /// stop reply arrives.
    /// </summary>
    internal class ChannelInfoWarpper
    {
        /// <summary>
        /// 获取频道信息完成事件，
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Object>> ChannelListGetComplete;

        #region 变量
        private DeviceOperator _settingViewModel;

        /// <summary>
        /// Set from a failed start or get reply and passed on to ChannelPhysicalInfoGetStop;
        /// cleared at each start request.
        /// </summary>
        private Exception _exception;
        private int _errorcode;

        /// <summary>
        /// Only the most recent pending request is kept; a later call overwrites an earlier one.
        /// </summary>
        private ChannelPhysicalInfo _nextPhysical;
        private ChannelPhysicalInfo _channelPhysical;//现在处理的物理通道

        private PresentationLog _log = new PresentationLog(LoggerConfig.FilenameByDateFormat | LoggerConfig.YearMonth);
        /// <summary>
        /// Ticks once a second after a get reply reports level 0, and each tick sends the get
        /// request again.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerofgetinfo = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Tick budget, reset to 10 for each channel by BeginGetChannelPhysicalInfo.
        /// </summary>
        private int _timerOut = 10;
        #endregion

        #region 构造函数
        /// <summary>
        /// Only wires up the timer; nothing is sent until GetChannelListPhysicalInfo or
        /// GetChannelList is called.
        /// </summary>
        public ChannelInfoWarpper(DeviceOperator settingModel, BroadcastingType type = BroadcastingType.BROADCASTINGTYPE_UHF)
        {
            _settingViewModel = settingModel;
            _timerofgetinfo.Interval = new TimeSpan(0, 0, 1);
            _timerofgetinfo.Tick += new EventHandler(Timer_Tick_GetInfo);
        }
        #endregion

        #region 事件响应函数
        /// <summary>
        /// 获取物理通道信息中，一秒响应一次
        /// </summary>
        private void Timer_Tick_GetInfo(object sender, EventArgs e)
        {
            // The decrement comes before the test. From 10, ticks one to nine each send a get
            // request, and the tenth reaches 0 and stops the sequence.
            _timerOut--;
            if (_timerOut == 0)
            {
                ChannelPhysicalInfoGetStop();
                return;
            }

            GetChannelPhysicalInfo();
        }

        #endregion

        #region 内部函数
        /// <summary>
        /// 获取频道列表
        /// </summary>
        public void GetChannelList()
        {
            //请求接收频道服务名称,并等待回应
            EventHandler<AsyncEventWithDataArgs<object>> channellistgetHandler = null;
            // Detaches itself first so later list updates are not forwarded again, then passes the
            // operator's args on unchanged.
            channellistgetHandler = (s, e) =>
            {
                _settingViewModel.ChannelListGetUpdate -= channellistgetHandler;
                if (ChannelListGetComplete != null)
                {
                    ChannelListGetComplete(this, e);
                }
            };
            _settingViewModel.ChannelListGetUpdate += channellistgetHandler;
            _settingViewModel.ChannelListGet(false);
        }

        /// <summary>
        /// 获取通道的物理信息
        /// </summary>
        /// <param name="channelphysical"></param>
        public void GetChannelListPhysicalInfo(ChannelPhysicalInfo channelphysical)
        {
            // When idle, this channel becomes current and its start request goes out. When busy,
            // it is queued; the next start or get reply then sees JudgeNeedToNextRequest as true
            // and stops the current channel.
            if (_channelPhysical == null)
            {
                _channelPhysical = channelphysical;
                BeginGetChannelPhysicalInfo();

                return;
            }

            //当前正执行的，有更换者，则置为转换到的第一个处理
            _nextPhysical = channelphysical;

        }

        /// <summary>
        /// 开始获取物理通道信息
        /// </summary>
        private void BeginGetChannelPhysicalInfo()
        {
            // Gives the new channel the full ten-tick budget.
            _timerOut = 10;
            GetChannelPhysicalInfoStart();
        }

        /// <summary>
        /// 判断是否要调转处理物理通道
        /// </summary>
        /// <returns></returns>
        private bool JudgeNeedToNextRequest()
        {
            bool RequestAgain = false;
            // Uses a reference comparison. Queuing the same object that is already current does
            // not count as a switch, although the stop reply will still promote it and restart it.
            if (_nextPhysical != null && _nextPhysical != _channelPhysical)
            {
                RequestAgain = true;
            }
            return RequestAgain;
        }

        #region 环绕协议请求操作
        /// <summary>
        /// 开始"通道物理信息获取"
        /// </summary>
        private void GetChannelPhysicalInfoStart()
        {
            // Clears the error state for each new channel; failed get replies later overwrite it.
            _exception = null;
            _errorcode = 0;
            if (_channelPhysical == null)
            {
                return;
            }
            
            EventHandler<AsyncEventWithDataArgs<object>> channelphysicalinfogetHandler = null;
            channelphysicalinfogetHandler = (s, e) =>
            {
                // Detaches first so later start replies do not reach this closure.
                _settingViewModel.ChannelPhysicalInfoGetStartUpdate -= channelphysicalinfogetHandler;
                //如果需要发送新的物理频率请求
                if (JudgeNeedToNextRequest())
                {
                    // A newer channel is waiting, so this one is abandoned; the stop reply then
                    // starts the queued channel.
                    ChannelPhysicalInfoGetStop();
                    return;
                }
                ChannelPhysicalInfoGetStartResponse rsp = e.Data as ChannelPhysicalInfoGetStartResponse;
                // A reply that is not of the expected type ends this handler with no further
                // action.
                if (rsp == null)
                {
                    return;
                }
                // A transport error takes precedence over the reply's errorcode. Either one is
                // logged, ends the sequence and is reported through PhysicalInfoGetError.
                if (e.Error != null || rsp.errorcode != 0)
                {
                    if (e.Error != null)
                    {
                        _log.Info("ChannelPhysicalInfoGetStart:e.error=" + e.Error.Message, this);
                        _exception = e.Error;
                    }
                    else if (rsp.errorcode != 0)
                    {
                        _log.Info("ChannelPhysicalInfoGetStart:e.errorcode=" + rsp.errorcode.ToString(), this);
                        _errorcode = rsp.errorcode;
                    }

                    ChannelPhysicalInfoGetStop(_exception, _errorcode);
                    return;
                }
                // Start succeeded, so the first reading of the reception level follows.
                GetChannelPhysicalInfo();
            };
            _settingViewModel.ChannelPhysicalInfoGetStartUpdate += channelphysicalinfogetHandler;
            
            string Freq = string.Empty;
            string Tp = string.Empty;
            // Start, get and stop all send the same stripped values, so all three name the same
            // channel.
            ReplaceFreqAndTp(out Freq, out Tp);
            // Sends the enum's numeric value as the broadcast type.
            _settingViewModel.ChannelPhysicalInfoGetStart(Convert.ToInt32(_channelPhysical.Channeltype), Freq, Tp);
            

        }
		
		/// <summary>
        /// 根据当前的物理通道处理物理值，干掉两端的-和字母
        /// </summary>
        private void ReplaceFreqAndTp(out string Freq , out string Tp)
        {
            // Values shorter than three characters, including null, pass through unchanged. Longer
            // ones are cut to their last three characters, trimmed and stripped of dashes, so
            // "UHF-62" gives "-62" and then "62".
            Freq = _channelPhysical.ChannelPhysicalFreq;
            if (_channelPhysical.ChannelPhysicalFreq != null && _channelPhysical.ChannelPhysicalFreq.Length >= 3)
            {
                Freq = _channelPhysical.ChannelPhysicalFreq.Substring(_channelPhysical.ChannelPhysicalFreq.Length - 3, 3).Trim();
                Freq = Freq.Replace("-", "");
            }

            Tp = _channelPhysical.ChannelPhysicalTp;
            // Drops "BS" only when present; the dash removal below applies to every Tp, so "BS-1"
            // becomes "-1" and then "1".
            if (!string.IsNullOrEmpty(_channelPhysical.ChannelPhysicalTp) && _channelPhysical.ChannelPhysicalTp.Contains("BS"))
            {
                Tp = _channelPhysical.ChannelPhysicalTp;
                Tp = Tp.Replace("BS", "");
            }
            Tp = Tp.Replace("-", "");
        }

        /// <summary>
        /// Raised with the property name "ChannelReceptionLevel" after each successful reading, so
        /// listeners can reread the current channel's level.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<String>> PropertyChangedEvent;

        /// <summary>
        /// 获取物理通道信息
        /// </summary>
        private void GetChannelPhysicalInfo()
        {

            if (_channelPhysical == null)
            {
                return;
            }

            EventHandler<AsyncEventWithDataArgs<object>> channelphysicalinfogetHandler = null;
            channelphysicalinfogetHandler = (s, e) =>
            {
                // Timer ticks can attach several handlers before earlier replies arrive; each one
                // detaches only itself.
                _settingViewModel.ChannelPhysicalInfoGetUpdate -= channelphysicalinfogetHandler;
                //如果需要发送新的物理频率请求
                if (JudgeNeedToNextRequest())
                {
                    ChannelPhysicalInfoGetStop();
                    return;
                }
                ChannelPhysicalInfoGetResponse rsp = e.Data as ChannelPhysicalInfoGetResponse;
                if (rsp == null)
                {
                    return;
                }
                if (e.Error != null || rsp.errorcode != 0)
                {
                    if (e.Error != null)
                    {
                        _log.Info("ChannelPhysicalInfoGet:e.error=" + e.Error.Message, this);
                        _exception = e.Error;
                    }
                    else if (rsp.errorcode != 0)
                    {
                        _log.Info("ChannelPhysicalInfoGet:e.errorcode=" + rsp.errorcode.ToString(), this);
                        _errorcode = rsp.errorcode;
                    }
                    ChannelPhysicalInfoGetStop(_exception, _errorcode);
                    return;
                }

                _log.Info("ChannelPhysicalInfoGet:antennaLevel=" + rsp.antennaLevel.ToString(), this);
                // Written to the shared ChannelPhysicalInfo instance, so any holder of that object
                // sees the new level.
                _channelPhysical.ChannelReceptionLevel = rsp.antennaLevel;
                if (PropertyChangedEvent != null)
                {
                    PropertyChangedEvent(this, new AsyncEventWithDataArgs<string>("ChannelReceptionLevel"));
                }

                // Level 0 counts as no reading yet, so polling continues through the timer, whose
                // countdown is not reset here. Any nonzero level ends the sequence at once.
                if (_channelPhysical.ChannelReceptionLevel == 0)
                {
                    if (!_timerofgetinfo.IsEnabled)
                    {
                        _timerofgetinfo.Start();
                    }
                    return;
                }

                ChannelPhysicalInfoGetStop();
            };
            _settingViewModel.ChannelPhysicalInfoGetUpdate += channelphysicalinfogetHandler;
            string Freq = string.Empty;
            string Tp = string.Empty;
            ReplaceFreqAndTp(out Freq, out Tp);
            _settingViewModel.ChannelPhysicalInfoGet(Convert.ToInt32(_channelPhysical.Channeltype), Freq, Tp);
        }

        /// <summary>
        /// 终止"通道物理信息获取"
        /// </summary>
        public void ChannelPhysicalInfoGetStop(Exception exception = null, int errorcode = 0)
        {
            // The timer stops first so no tick can send a get request after the stop.
            _timerofgetinfo.Stop();
            // When idle there is nothing to stop, and no error event is raised even if an error
            // was passed in.
            if (_channelPhysical == null)
            {
                return;
            }


            EventHandler<AsyncEventWithDataArgs<ChannelPhysicalInfoGetStopResponse>> channelphysicalinfostopHandler = null;
            channelphysicalinfostopHandler = (s, e) =>
            {
                _log.Info("ChannelPhysicalInfoGetStop Back", this);
                _settingViewModel.ChannelPhysicalInfoGetStopUpdate -= channelphysicalinfostopHandler;

                // Stop is confirmed: the queued channel is promoted and restarted with a fresh
                // countdown, or the wrapper goes idle. Until this reply arrives, _channelPhysical
                // stays set, so new requests are queued rather than started.
                if (null != _nextPhysical)
                {
                    _channelPhysical = _nextPhysical;
                    _nextPhysical = null;
                    BeginGetChannelPhysicalInfo();

                    return;
                }
                _channelPhysical = null;
            };

            _settingViewModel.ChannelPhysicalInfoGetStopUpdate += channelphysicalinfostopHandler;
            string Freq = string.Empty;
            string Tp = string.Empty;
            ReplaceFreqAndTp(out Freq, out Tp);
            _settingViewModel.ChannelPhysicalInfoGetStop(Convert.ToInt32(_channelPhysical.Channeltype), Freq, Tp);

            // The error event fires right after the stop request is sent, without waiting for its
            // reply. Its int payload is errorcode, which is 0 when only an exception is present.
            if (null != exception || 0 != errorcode)
            {
                if (null != PhysicalInfoGetError)
                {
                    PhysicalInfoGetError(this, new AsyncEventWithDataArgs<int>(errorcode, exception));
                }
            }
            
        }
        #endregion

        #region 通道物理信息获取错误事件
        /// <summary>
        /// 通道物理信息获取错误事件
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<int>> PhysicalInfoGetError;
        #endregion

        #endregion
    }
}
