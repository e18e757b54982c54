/*
 * Runs a device's first-time setup for a UI. It finds devices on the network, lets one be chosen,
 * and sends that device registration, box name, area, channel scan, channel list and finish-setup
 * requests, turning each reply into a success event or a DeviceSettingError event. Device search
 * goes through the shared device manager, and the handlers are kept in fields so that completion
 * or cancellation can unsubscribe them. Requests to the chosen device go through one config
 * service, which the DeviceConfig getter creates lazily; a single Completed handler routes each
 * reply by its runtime type to the matching ...Back method. Channel scans are started by request
 * and then polled on a 200 ms DispatcherTimer until the device reports completion, cancellation or
 * an error. The remaining methods load and save application settings, record registered devices,
 * and start key downloads through business-layer singletons, forwarding their completion events.
 */
#region using

using System;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common.Move;
using System.Linq.Expressions;

#endregion

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// Class InitializeSettingModel
    /// </summary>
    public class InitializeSettingModel : EventRaiserBase
    {
        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>The log.</value>
        protected PresentationLog LOG
        {
            // Every log line from this model goes to the one logger held by InitializeSettingTool,
            // so all instances write to the same log.
            get { return InitializeSettingTool.LOG; }
        }
        #region 机器探索

        /// <summary>
        /// Occurs when [device update].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> DeviceUpdate;

        /// <summary>
        /// Occurs when [device complete].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> DeviceComplete;

        /// <summary>
        /// Gets the device list.
        /// </summary>
        /// <param name="detailSearch">if set to <c>true</c> [deeply search].</param>
        public void GetDeviceList(bool detailSearch = false)
        {
            // The device manager comes from a process-wide factory. If it is null, nothing is
            // subscribed, no search starts, and neither DeviceUpdate nor DeviceComplete is ever
            // raised.
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dm != null)
            {
                // 更新

                _dsupdatehandler = (s, e) =>
                {
                    using (var methodInOut = new MethodInOut("[221264] InitializeSettingModel.GetDeviceList() - _dsupdatehandler"))
                    {
                        LOG.Info("GetDeviceList Method Back(Result:device is updating)", this);

                        // Each intermediate result from the manager is forwarded unchanged,
                        // including its collection, to this model's own DeviceUpdate subscribers.
                        if (DeviceUpdate != null)
                        {
                            DeviceUpdate(this, e);
                        }
                        methodInOut.Result("");
                    }
                    return;
                };

                dm.DeviceSearchUpdateEvent += _dsupdatehandler;

                // 完成
                _dscompletehandler = (s, e) =>
                {
                    // A completion that carries no device collection is ignored, and both search
                    // handlers stay subscribed in that case, waiting for a later completion or a
                    // cancel.
                    if (e.Data == null)
                    {
                        return;
                    }
                    LOG.Info("GetDeviceList Method Back(Result:device search completed)", this);


                    // Both handlers are detached before DeviceComplete is raised. A subscriber
                    // that starts a new search from inside DeviceComplete then does not also
                    // receive updates through the handlers of the finished search.
                    dm.DeviceSearchUpdateEvent -= _dsupdatehandler;
                    dm.DeviceSearchCompleteEvent -= _dscompletehandler;

                    if (DeviceComplete != null)
                    {
                        DeviceComplete(this, e);
                    }

                    return;
                };

                // The completion handler must be attached before the search starts, or a search
                // that finishes quickly could raise its completion event before anyone is
                // listening.
                dm.DeviceSearchCompleteEvent += _dscompletehandler;
                LOG.Info("Begin SearchDevice", this);
                // A detail search asks the manager to search over all network interfaces; the
                // default path calls SearchDevice. Both calls pass true.
                if (detailSearch == true)
                {
                    dm.SearchDeviceForAllNic(true);
                }
                else
                {
                    dm.SearchDevice(true);
                }
            }
        }


        /// <summary>
        /// Search update handler created by GetDeviceList. It is removed either when the search
        /// completes with data or when a cancel is confirmed.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> _dsupdatehandler;
        /// <summary>
        /// Search completion handler created by GetDeviceList. It unsubscribes itself and the
        /// update handler once data arrives.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<ObservableCollection<DeviceService>>> _dscompletehandler;
        /// <summary>
        /// Cancel-confirmation handler. It is non-null only while a cancel is waiting for the
        /// manager's DeviceSearchCancelEvent, which stops repeated cancels from subscribing more
        /// than once.
        /// </summary>
        private EventHandler<AsyncEventWithNoDataArgs> _dscancelsearchhandler;

        /// <summary>
        /// Occurs when [device search cancel event].
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DeviceSearchCancelEvent;


        /// <summary>
        /// Gets a value indicating whether this instance is searching.
        /// </summary>
        /// <value><c>true</c> if this instance is searching; otherwise, <c>false</c>.</value>
        public bool IsSearching
        {
            get
            {
                // Reads the manager's flag on every access and caches nothing. Unlike
                // GetDeviceList, there is no null check on the manager here.
                return ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsSearching;
            }
        }

        /// <summary>
        /// Cancels the device list get.
        /// </summary>
        public void CancelDeviceListGet()
        {
            // A cancel can be requested many times, but the cancel handler is only created and
            // subscribed when none is pending.
            LOG.Info("Begin CancelDeviceGet", this);
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (_dscancelsearchhandler == null)
            {
                // When the manager confirms the cancel, all three search handlers are removed. The
                // cancel field is then reset to null so the next CancelDeviceListGet subscribes
                // afresh.
                _dscancelsearchhandler = (s, e) =>
                {
                    dm.DeviceSearchUpdateEvent -= _dsupdatehandler;
                    dm.DeviceSearchCompleteEvent -= _dscompletehandler;
                    dm.DeviceSearchCancelEvent -= _dscancelsearchhandler;
                    _dscancelsearchhandler = null;

                    if (DeviceSearchCancelEvent != null)
                    {
                        DeviceSearchCancelEvent(this, e);
                    }

                    return;
                };

                dm.DeviceSearchCancelEvent += _dscancelsearchhandler;
            }

            // The cancel request is sent on every call, even when a handler from an earlier call
            // is still waiting for confirmation.
            dm.CancelDeviceGet(false);
        }


        /// <summary>
        /// Sets the selected device.
        /// </summary>
        /// <param name="devicelist">The devicelist.</param>
        public void SetSelectedDevice(IList<DeviceService> devicelist)
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Only the first device in the list becomes current; an empty list leaves the current
            // device unchanged. A config service already cached in DeviceConfig stays bound to the
            // earlier device until UnSetup clears it.
            if (dm != null && devicelist.Count > 0)
            {
                dm.CurrentDevice = devicelist.First();
            }
        }

        /// <summary>
        /// Gets or sets the device config.
        /// </summary>
        /// <value>The device config.</value>
        private IPassThroughAccess DeviceConfig
        {
            get
            {
                // Setup runs lazily on first access and is retried on every access while no
                // service exists. For example, with no current device, each read calls Setup again
                // and returns null, so every caller checks for null before sending a request.
                if (_deviceConfig == null)
                {
                    Setup();
                }
                return _deviceConfig;
            }
        }

        /// <summary>
        /// Config service of the device that was current when Setup first succeeded. It is shared
        /// by every request method except DeviceBoxNameSet.
        /// </summary>
        private IPassThroughAccess _deviceConfig = null;
        /// <summary>
        /// Channel service taken from the same device as _deviceConfig. GetChannelList uses it to
        /// read channels by broadcasting type.
        /// </summary>
        private IChannelService _deviceChannelService = null;
        /// <summary>
        /// Single routing handler for config-service replies. It is created once and reused when
        /// Setup runs again after UnSetup.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<object>> _confighander;

        /// <summary>
        /// Setups this instance.
        /// </summary>
        private void Setup()
        {
            // The channel service is captured together with the config service. GetChannelList
            // relies on this, so it reads DeviceConfig first to run this setup.
            if (_deviceConfig == null)
            {
                // If there is no current device, or it yields no config service, the method
                // returns early, so no reply handler or timer tick is wired up.
                var ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice;

                if (ds != null)
                {
                    _deviceConfig = ds.CreateConfigService();
                    _deviceChannelService = ds.ChannelService;
                }
                if (_deviceConfig == null)
                {
                    return;
                }
            }

            // The routing handler is built only once, but it is attached to whichever config
            // service is current each time this point is reached.
            if (_confighander == null)
            {
                _confighander = (s, e) =>
                {
                    if (e.Data != null)
                    {
                        // Routing is done by the runtime type of the reply object. The
                        // ResponseAttribute on that type says whether the reply is an error
                        // response.
                        Type type = e.Data.GetType();
                        var at = (ResponseAttribute)Attribute.GetCustomAttribute(type, typeof(ResponseAttribute));

                        if (at.ResponseType != DataType.ERROR)
                        {
                            // 返回DMPRegister
                            if (type == typeof(Obrinix.Common.Setting.WebApi.DMPAutoRegisterInfoGetResponse))
                            {
                                DmpAutoRegisterStatusBack(e);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.DMPRegisterResponse))
                            {
                                DmpRegisterBack(e);
                            }
                            // 返回箱子名字设置
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.BoxNameSetResponse))
                            {
                                DeviceBoxNameSetBack(e);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.ChannelScanStartResponse))
                            {
                                // 返回频道情报自动探索开始请求
                                ChannelScanStartBack(e);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse))
                            {
                                // 返回频道情报自动探索状态
                                ChannelScanProgressBack(e);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.ChannelScanCancelResponse))
                            {
                                // 返回频道情报自动探索取消要求
                                ChannelScanCancelBack(e);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.ChannelListGetResponse))
                            {
                                // The channel list, finish-setup and is-finish-setup callbacks
                                // receive only e.Data, so they judge success by the reply's
                                // errorcode alone and never see e.Error.
                                ChannelListGetBack(e.Data);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.AreaInfoSetResponse))
                            {
                                // 返回地区情报设置请求

                                AreaSetBack(e);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.FinishSetupResponse))
                            {
                                // 返回初始化设置完成请求

                                InitializeFinishSetupBack(e.Data);
                            }
                            else if (type == typeof(Obrinix.Common.Setting.WebApi.IsFinishSetupResponse))
                            {
                                // 返回初始化设置完成状态获取
                                IsDeviceFinishSetupBack(e.Data);
                            }
                        }
                        else
                        {
                            // Replies whose ResponseAttribute marks them as error responses are
                            // only logged here; no DeviceSettingError is raised for them.
                            LOG.Info("UnKnow Type Back:" + type.ToString(), this);
                        }                       
                    }
                };                
            }            
            // Setup is reached only with a non-null _deviceConfig, because the early return above
            // leaves whenever none could be created.
            _deviceConfig.Completed += _confighander;
            // The poll interval is 200 milliseconds (days, hours, minutes, seconds and
            // milliseconds of 0, 0, 0, 0, 200). The tick handler sends one progress request per
            // tick when none is outstanding.
            _dt.Interval = new TimeSpan(0, 0, 0, 0, 200);
            _dt.Tick += new EventHandler(_dt_Tick);
        }

        /// <summary>
        /// Uns the setup.
        /// </summary>
        public void UnSetup()
        {
            // Detaches the routing handler and drops the cached config service, so the next
            // DeviceConfig access runs Setup again against whatever device is current then.
            // _deviceChannelService is overwritten by that Setup only if a current device exists.
            if (_deviceConfig != null)
            {
                _deviceConfig.Completed -= _confighander;
                _deviceConfig = null;
            }

        }

        /// <summary>
        /// Occurs when [device setting error].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingErrorData>> DeviceSettingError;

        /// <summary>
        /// Uns the initlize initialize setting model.
        /// </summary>
        public void UnInitlizeInitializeSettingModel()
        {
            // Teardown consists only of UnSetup. Device search handlers and the scan timer are
            // left as they are.
            UnSetup();
        }

        /// <summary>
        /// 机器注册 - DMPRegister
        /// </summary>


        /// <summary>
        /// Occurs when [device DMP register success].
        /// </summary>
        public event EventHandler DeviceDmpRegisterSuccess;


        /// <summary>
        /// Devices the DMPRegister.
        /// </summary>
        public void DeviceDmpRegister()
        {
            // The MAC starts empty so that, if no adapter qualifies, the length check below takes
            // the error branch.
            string MAC = string.Empty;
            // Uses WMI through System.Management to list network adapter configurations. The
            // ManagementClass is disposed when the using block ends.
            using (ManagementClass mac = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                ManagementObjectCollection moc2 = mac.GetInstances();
                foreach (ManagementObject mo2 in moc2)
                {
                    // Only adapters with IPEnabled set are considered. The loop stops at the first
                    // one whose MAC string is non-empty, so at most one address is sent.
                    if (Convert.ToBoolean(mo2["IPEnabled"]) == true)
                    {
                        MAC += mo2["MacAddress"].ToString();
                        if (MAC.Length > 0)
                        {
                            break;
                        }
                    }
                }

                if (MAC.Length > 0)
                {
                    LOG.Info("Begin DMPRegister. MAC Address:(" + MAC.ToString() + ")", this);

                    // The MAC is passed both as the request payload and as the async user state of
                    // ProcessAsync. The reply comes back through the shared routing handler to
                    // DmpRegisterBack.
                    if (DeviceConfig != null)
                    {
                        DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.DMPRegisterRequest(MAC),
                                                  MAC);
                    }
                }
                else
                {
                    // The empty-MAC error is raised through
                    // Dispatcher.CurrentDispatcher.BeginInvoke, so it fires after this method has
                    // returned. That matches the success path, where the outcome is also only
                    // known later.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        LOG.Info("DMPRegister.back MAC Address: empty", this);

                        if (DeviceSettingError != null)
                        {
                            // The error carries code 0 and a new Exception with no message,
                            // because no device reply exists for this case.
                            Exception ex = new Exception();
                            DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                new InitializeSettingErrorData
                                (InitializeSettingErrorType.IS_ERROR_DMPREGISTERMACEMPTY, 0, ex)));
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Dmps the register back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void DmpRegisterBack(object obj)
        {
            // The routing handler passes the whole event args object; a null or mistyped argument
            // is ignored silently.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.DMPRegisterResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.DMPRegisterResponse;
            if (backdata == null)
            {
                return;
            }

            LOG.Info("DmpRegister Back. Error Code(" + backdata.errorcode.ToString() + ")", this);


            // A transport error and a non-success device code are treated alike. Both raise
            // DeviceSettingError with IS_ERROR_DMPREGISTER and the device code, plus the exception
            // when there is one.
            if (e.Error != null || backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // ERROR
                if (this.DeviceSettingError != null)
                {
                    this.DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                new InitializeSettingErrorData
                                                (InitializeSettingErrorType.IS_ERROR_DMPREGISTER,
                                                 backdata.errorcode, e.Error)));
                }
            }
            else
            {
                // Success
                if (this.DeviceDmpRegisterSuccess != null)
                {
                    // Success is raised with null EventArgs, so subscribers must not read the
                    // args.
                    this.DeviceDmpRegisterSuccess(this, null);
                }
            }
        }


        /// <summary>
        /// Shows the web.
        /// </summary>
        public void ShowWeb()
        {
            DeviceService ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDevice;
            if (ds != null)
            {
                try
                {
                    Process.Start("http://" + ds.Properties.IPAddress);
                }
                catch (Exception ex)
                {
                    // A failure to launch is only logged; callers get no error event and no
                    // exception.
                    LOG.Info(ex.Message, this);
                    return;
                }
            }
        }

        /// <summary>
        /// 自动注册查询 - DMPAutoRegister
        /// </summary>


        /// <summary>
        /// Occurs when [device DMP auto register status].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<int>> DeviceDmpAutoRegisterGetSuccess;


        /// <summary>
        /// Devices the DMP auto register.
        /// </summary>
        public void DeviceDmpAutoRegisterStatus()
        {
            LOG.Info("DeviceDmpAutoRegisterStatus get begin", this);

            if (DeviceConfig != null)
            {
                // No user state is passed. The reply reaches DmpAutoRegisterStatusBack through the
                // shared routing handler.
                DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.DMPAutoRegisterInfoGetRequest(), null);
            }
        }

        /// <summary>
        /// Dmps the auto register status back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void DmpAutoRegisterStatusBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.DMPAutoRegisterInfoGetResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.DMPAutoRegisterInfoGetResponse;
            if (backdata == null)
            {
                return;
            }


            // An HTTP 403 (Forbidden) returned as a protocol error is checked first. It is
            // reported as IS_ERROR_DMPREGISTERMACEMPTY with code 0, and the general error check
            // below is skipped.
            if (e.Error != null && e.Error is WebException && (e.Error as WebException).Status == WebExceptionStatus.ProtocolError && ((e.Error as WebException).Response as HttpWebResponse).StatusCode == HttpStatusCode.Forbidden)
            {
                if (this.DeviceSettingError != null)
                {
                    this.DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                    new InitializeSettingErrorData(InitializeSettingErrorType.IS_ERROR_DMPREGISTERMACEMPTY,
                                                                       0, e.Error)));
                }
                return;
            }

            LOG.Info("DmpAutoRegisterStatus Back. Error Code(" + backdata.errorcode.ToString() + ")", this);


            // Any other transport error, or a device code that differs from IS_ERROR_NOERROR, is
            // reported as IS_ERROR_DMPAUTOREGISTER.
            if (e.Error != null || backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // ERROR
                if (this.DeviceSettingError != null)
                {
                    this.DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                new InitializeSettingErrorData
                                                (InitializeSettingErrorType.IS_ERROR_DMPAUTOREGISTER,
                                                 backdata.errorcode, e.Error)));
                }
            }
            else
            {
                // Success
                if (this.DeviceDmpAutoRegisterGetSuccess != null)
                {
                    // On success the device's autoRegisterInfo integer is passed to subscribers as
                    // it came back.
                    this.DeviceDmpAutoRegisterGetSuccess(this,
                        new AsyncEventWithDataArgs<int>(backdata.autoRegisterInfo));
                }
            }
        }

        /// <summary>
        /// 设置机器名 - BoxNameSet
        /// </summary>
        /// <summary>
        /// Occurs when [device box name set success].
        /// </summary>
        public event EventHandler DeviceBoxNameSetSuccess;
        public event EventHandler<AsyncEventWithDataArgs<object>> DeviceBoxNameSetUpdate;


        /// <summary>
        /// Unlike the other request methods, this one works on any device passed in. It creates a
        /// fresh config service for that device and does not touch the cached DeviceConfig or the
        /// current device.
        /// </summary>
        public void DeviceBoxNameSet(DeviceService ds, string strName)
        {
            // A null device is ignored without an event.
            if (ds == null)
            {
                return;
            }
            LOG.Info("Begin DeviceBox. IP: (" + ds.Properties.IPAddress + ")Set", this);
            var deviceconfig = ds.CreateConfigService();
            if (deviceconfig != null)
            {
                LOG.Info("Begin DeviceBox. Name: (" + strName + ")Set", this);
                EventHandler<AsyncEventWithDataArgs<object>> handler = null;
                // The handler is declared first and assigned next, so the lambda can refer to
                // itself and unsubscribe after the first reply. Each call's service therefore
                // handles exactly one completion.
                handler = (s, e) =>
                {
                    LOG.Info("Begin DeviceBox. Name Set Complete", this);
                    deviceconfig.Completed -= handler;
                    if (e.Data != null)
                    {
                        Type type = e.Data.GetType();
                        var at = (ResponseAttribute)Attribute.GetCustomAttribute(type, typeof(ResponseAttribute));

                        // Only BoxNameSetResponse replies of a non-error response type are
                        // forwarded; anything else ends quietly after the handler has been
                        // removed.
                        if (at.ResponseType != DataType.ERROR)
                        {
                            // 返回箱子名字设置
                            if (type == typeof(Obrinix.Common.Setting.WebApi.BoxNameSetResponse))
                            {
                                DeviceBoxNameSetBack(e);
                            }
                        }
                    }
                    return;
                };

                deviceconfig.Completed += handler;

                deviceconfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.BoxNameSetRequest(strName), null);
            }
        }


        /// <summary>
        /// Devices the box name set back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void DeviceBoxNameSetBack(object obj)
        {

            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.BoxNameSetResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.BoxNameSetResponse;
            if (backdata == null)
            {
                return;
            }

            // Whatever the error code, the raw args are forwarded through DeviceBoxNameSetUpdate;
            // subscribers decide success or failure from the response's errorcode themselves.
            LOG.Info("DeviceBoxNameSet Back. Error Code:(" + backdata.errorcode.ToString() + ")", this);

            if (this.DeviceBoxNameSetUpdate != null)
            {
                this.DeviceBoxNameSetUpdate(this, e);
            }
        }

        /// <summary>
        /// 地区情报设置 - AreaInfoSet
        /// </summary>

        /// <summary>
        /// Occurs when [device area set success].
        /// </summary>

        public event EventHandler DeviceAreaSetSuccess;


        /// <summary>
        /// 设定地区
        /// </summary>
        /// <param name="areaIdentifierCode">The area identifier code.</param>
        /// <param name="pref">The pref.</param>
        /// <param name="zipCode">The zip code.</param>
        public void SetDeviceArea(int areaIdentifierCode, long pref, string zipCode)
        {
            // Without a config service nothing is sent and no event is raised.
            if (DeviceConfig != null)
            {
                LOG.Info("Begin Set DeviceArea." + "areaIdentifierCode:" + areaIdentifierCode.ToString() +
                         ",pref:" + pref.ToString() + ",zipCode:" + zipCode.ToString(), this);

                // The reply goes through the routing handler to AreaSetBack. The three arguments
                // are passed to the request as they were given.
                DeviceConfig.ProcessAsync(
                    new Obrinix.Common.Setting.WebApi.AreaInfoSetRequest(areaIdentifierCode, pref, zipCode), null);
            }
        }

        /// <summary>
        /// Areas the set back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void AreaSetBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.AreaInfoSetResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.AreaInfoSetResponse;
            if (backdata == null)
            {
                return;
            }

            LOG.Info("AreaInfoSet Back. Error Code(" + backdata.errorcode + ")", this);

            // Any transport error or non-success device code becomes IS_ERROR_AREAINFOSET carrying
            // the device's code.
            if (e.Error != null || backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // ERROR
                if (this.DeviceSettingError != null)
                {
                    this.DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                new InitializeSettingErrorData
                                                (InitializeSettingErrorType.IS_ERROR_AREAINFOSET,
                                                 backdata.errorcode, e.Error)));
                }
            }
            else
            {
                // Success
                if (this.DeviceAreaSetSuccess != null)
                {
                    // Success is reported with null EventArgs.
                    this.DeviceAreaSetSuccess(obj, null);
                }
            }
        }


        /// <summary>
        /// Raised by ChannelListGetBack with a flat list copied from a ChannelListGetResponse.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<List<Obrinix.Common.Channel>>> ChannelListGetSuccess;

        /// <summary>
        /// Occurs when [channel list get success ex].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Obrinix.Common.Channel>>>> ChannelListGetSuccessEx;


        /// <summary>
        /// Occurs when [frequency scan progress].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<int>> ChannelScanProgress;

        /// <summary>
        /// Occurs when [channel scan success].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<BroadcastingType>> ChannelScanSuccess;


        public void GetChannelList(BroadcastingType type)
        {
            LOG.Info("GetChannelList Begin " + type.ToString(), this);
            // Reading DeviceConfig first runs Setup, which is what fills _deviceChannelService. If
            // either one is missing, the call returns with no event.
            if (DeviceConfig == null || _deviceChannelService == null)
            {
                return;
            }
            EventHandler<AsyncEventWithNoDataArgs> channelgetCompleteHandler = null;
            // One-shot completion handler for the channel service. It removes itself before
            // anything else, so a later UpdateAsync needs a new subscription.
            channelgetCompleteHandler = (s, e) =>
            {
                LOG.Info("GetChannelList Complete " + type.ToString(), this);

                _deviceChannelService.Completed -= channelgetCompleteHandler;
                // An update failure raises IS_ERROR_CHANNELLISTGET_TD with code 0 and no lists are
                // built.
                if (e.Error != null)
                {
                    InitializeSettingTool.ErrorLog(LOG, "ChannelList Get", 0, e.Error, this);
                    if (DeviceSettingError != null)
                    {
                        DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                     new InitializeSettingErrorData
                                                         (InitializeSettingErrorType.IS_ERROR_CHANNELLISTGET_TD,
                                                          0, e.Error)));
                    }
                    return;
                }
                var bsChannelList = new List<Obrinix.Common.Channel>();
                var csChannelList = new List<Obrinix.Common.Channel>();
                var bcChannelList = new List<Obrinix.Common.Channel>();
                var muxChannelList = new List<Obrinix.Common.Channel>();
                var tdChannelList = new List<Obrinix.Common.Channel>();

                // A fixed dictionary of five entries (BS, CS, BC, MUX and GUIDE) is filled on
                // every success. Subscribers always get all five keys, and a type with no channels
                // maps to an empty list.
                Dictionary<BroadcastingType, List<Obrinix.Common.Channel>> dict =
                                new Dictionary<BroadcastingType, List<Obrinix.Common.Channel>>();
                dict.Add(BroadcastingType.BS, bsChannelList);
                dict.Add(BroadcastingType.CS, csChannelList);
                dict.Add(BroadcastingType.BC, bcChannelList);
                dict.Add(BroadcastingType.MUX, muxChannelList);
                dict.Add(BroadcastingType.GUIDE, tdChannelList);


                foreach (var keyvalue in dict)
                {
                    var channels = _deviceChannelService.Channels(keyvalue.Key);
                    
                    foreach (var ch in channels)
                    {
                        keyvalue.Value.Add(ch);
                    }
                    LOG.Info(
                            string.Format("{0} channelList count={1}", keyvalue.Key,
                                          keyvalue.Value.Count), this);
                    // Each list is sorted by channelNumber in ascending order. For example,
                    // channels numbered 3, 1, 2 come out as 1, 2, 3.
                    keyvalue.Value.Sort((item1, item2) => item1.channelNumber.CompareTo(item2.channelNumber));
                }

                // The filled dictionary goes out through ChannelListGetSuccessEx.
                ChannelListGetBackEx(dict);

                
            };

            _deviceChannelService.Completed += channelgetCompleteHandler;
            // The channel service refreshes asynchronously, and the lists are read in the handler
            // only after it reports completion.
            _deviceChannelService.UpdateAsync(false);
        }

        /// <summary>
        /// Starts the auto scan.
        /// </summary>
        /// <param name="type">The type.</param>
        public void ScanChannelList(BroadcastingType type)
        {
            // While the progress timer is running a scan is being polled, and a new start request
            // is refused without any event.
            if (_dt.IsEnabled == true)
            {
                return;
            }

            if (DeviceConfig != null)
            {
                LOG.Info("Begin ChannelScan" + type.ToString(), this);
                // The broadcasting type is sent as its integer value along with a second argument
                // of 0.
                DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.ChannelScanStartRequest(Convert.ToInt32(type), 0), null);
                // The type is remembered after the request is sent. Polling, cancel and the error
                // mapping all use this type: BS selects the ALL... error codes, and any other type
                // the NICAM... codes.
                _channeltype = type;
            }
        }

        /// <summary>
        /// Broadcasting type of the most recent scan request, starting as BS. It stays set after
        /// the scan ends.
        /// </summary>
        private BroadcastingType _channeltype = BroadcastingType.BS;
        /// <summary>
        /// Progress poll timer. Its interval and Tick handler are set in Setup;
        /// ChannelScanStartBack starts it, and a finished, failed or cancelled scan stops it.
        /// </summary>
        private DispatcherTimer _dt = new DispatcherTimer();
        private void _dt_Tick(object sender, EventArgs e)
        {
            // Only one progress request is in flight at a time. If a reply takes longer than 200
            // ms, the ticks in between send nothing.
            if (isProgressGetting == false)
            {
                isProgressGetting = true;
                // DeviceConfig is read afresh on each tick.
                DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.ChannelScanProgressGetRequest(Convert.ToInt32(_channeltype)), null);
            }
        }

        /// <summary>
        /// 返回开始自动探索
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void ChannelScanStartBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.ChannelScanStartResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.ChannelScanStartResponse;
            if (backdata == null)
            {
                return;
            }

            // If the start request fails, the timer is never started, so no progress polling
            // happens for this scan.
            if (e.Error != null || backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // ERROR
                InitializeSettingTool.ErrorLog(LOG, "Channel Scan back " + _channeltype.ToString(), backdata.errorcode, e.Error, this);
                if (DeviceSettingError != null)
                {
                    // BS maps to IS_ERROR_ALLCHANNELSCANSTART and every other type to
                    // IS_ERROR_NICAMCHANNELSCANSTART.
                    InitializeSettingErrorType err = _channeltype == BroadcastingType.BS ? InitializeSettingErrorType.IS_ERROR_ALLCHANNELSCANSTART : InitializeSettingErrorType.IS_ERROR_NICAMCHANNELSCANSTART;
                    DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                    new InitializeSettingErrorData
                                                    (err,
                                                     backdata.errorcode, e.Error)));
                }
                return;
            }

            LOG.Info("ChannelScan Back." + _channeltype.ToString() + " Error Code(" + backdata.errorcode + ")", this);

            // Polling begins only after the device has accepted the start request.
            _dt.Start();
        }

        /// <summary>
        /// Whether a scan progress request is pending.
        /// </summary>
        private bool isProgressGetting = false;

        /// <summary>
        /// 返回自动探索状态
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void ChannelScanProgressBack(object obj)
        {
            // The pending flag is cleared before any validation, so even a reply that is dropped
            // below lets the next tick send a new request.
            isProgressGetting = false;
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse;
            if (backdata == null)
            {
                return;
            }

            LOG.Info("ChannelScan Progress Get Back." + _channeltype.ToString() + " ErrorCode(" + backdata.errorcode +
                    "),completePercent(" + backdata.completePercent + ")", this);

            // The error type is chosen up front because both the transport error path and the
            // failed-status path below use it.
            InitializeSettingErrorType err = _channeltype == BroadcastingType.BS ? InitializeSettingErrorType.IS_ERROR_ALLCHANNELSCANSTART : InitializeSettingErrorType.IS_ERROR_NICAMCHANNELSCANSTART;
            if (e.Error != null || backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // A transport error or non-success code stops polling before the error is
                // reported, so no further progress requests go out for this scan.
                _dt.Stop();
                // ERROR
                InitializeSettingTool.ErrorLog(LOG, "ChannelScan Progress Get Back" + _channeltype.ToString(), backdata.errorcode, e.Error, this);

                if (DeviceSettingError != null)
                {
                    DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                    new InitializeSettingErrorData
                                                    (err, backdata.errorcode, e.Error)));
                }
                return;
            }

            // The status field decides the outcome. Only complete, cancel and error stop the
            // timer; in-progress and any other value leave polling running.
            switch (backdata.status)
            {
                // On completion a final progress event with the device's completePercent is raised
                // before ChannelScanSuccess, so a progress display sees the last value first.
                case (int)Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse.ScanProgressStatus.ScanComplete:
                    _dt.Stop();
                    // Success
                    if (ChannelScanProgress != null)
                    {
                        ChannelScanProgress(this,
                            new AsyncEventWithDataArgs<int>(backdata.completePercent));
                    }

                    if (ChannelScanSuccess != null)
                    {
                        ChannelScanSuccess(this,
                            new AsyncEventWithDataArgs<BroadcastingType>(_channeltype));
                    }
                    break;
                case (int)Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse.ScanProgressStatus.ScanCancel:
                // Cancel and error statuses share one branch. The status value itself becomes the
                // error code, and the ErrorLog call and the event both happen only when
                // DeviceSettingError has subscribers.
                case (int)Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse.ScanProgressStatus.ScanError:
                    // Failed
                    _dt.Stop();
                    if (DeviceSettingError != null)
                    {
                        InitializeSettingTool.ErrorLog(LOG, "ChannelScan Progress status", backdata.status, e.Error, this);
                        DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                               new InitializeSettingErrorData
                                               (err, backdata.status)));
                    }
                    break;
                case (int)Obrinix.Common.Setting.WebApi.ChannelScanProgressGetResponse.ScanProgressStatus.ScanProgress:
                    // In-progress replies only forward completePercent.
                    if (ChannelScanProgress != null)
                    {
                        ChannelScanProgress(this,
                            new AsyncEventWithDataArgs<int>(backdata.completePercent));
                    }
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Channels the list get back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void ChannelListGetBack(object obj)
        {
            // This callback gets the reply object directly, not the event args.
            Obrinix.Common.Setting.WebApi.ChannelListGetResponse backdata = obj as
                Obrinix.Common.Setting.WebApi.ChannelListGetResponse;
            if (backdata == null)
            {
                return;
            }

            LOG.Info("ChannelList Get Back. Error Code(" + backdata.errorcode + ")", this);

            if (backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // ERROR
                if (DeviceSettingError != null)
                {
                    // BS maps to IS_ERROR_ALLCHANNELLIST and other types to
                    // IS_ERROR_NICAMCHANNELLIST, based on the last scanned type.
                    InitializeSettingErrorType err = _channeltype == BroadcastingType.BS ? InitializeSettingErrorType.IS_ERROR_ALLCHANNELLIST : InitializeSettingErrorType.IS_ERROR_NICAMCHANNELLIST;
                    DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                    new InitializeSettingErrorData
                                                   (err,
                                                    backdata.errorcode)));
                }
            }
            else
            {
                // Success
                if (ChannelListGetSuccess != null)
                {
                    // The reply's channel collection is copied through an ArrayList into a typed
                    // List<Channel>, and each element is cast to Channel. The list is built only
                    // when someone is subscribed.
                    System.Collections.ArrayList arr = new System.Collections.ArrayList(backdata.channel);

                    List<Channel> channellist = new List<Channel>();

                    foreach (Channel item in arr)
                    {
                        channellist.Add(item);
                    }

                    ChannelListGetSuccess(this, new AsyncEventWithDataArgs<List<Obrinix.Common.Channel>>(channellist));
                }
            }
        }

        /// <summary>
        /// Raises ChannelListGetSuccessEx for the dictionary built in GetChannelList; with no
        /// subscribers the dictionary is dropped.
        /// </summary>
        private void ChannelListGetBackEx(Dictionary<BroadcastingType, List<Obrinix.Common.Channel>> dict)
        {
            if (this.ChannelListGetSuccessEx != null)
            {
                this.ChannelListGetSuccessEx(this, new AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>(dict));
            }
        }


        /// <summary>
        /// Occurs when [channel scan canel success].
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> ChannelScanCanelSuccess;


        /// <summary>
        /// Channels the scan cancel back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void ChannelScanCancelBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (e == null)
            {
                return;
            }

            Obrinix.Common.Setting.WebApi.ChannelScanCancelResponse backdata = e.Data as
                Obrinix.Common.Setting.WebApi.ChannelScanCancelResponse;
            if (backdata == null)
            {
                return;
            }

            LOG.Info("ChannelScan Cancel Back. Error Code(" + backdata.errorcode + ")", this);

            // If the device refuses the cancel, the timer that CancelScanChannel stopped is
            // restarted, so polling of the still-running scan resumes.
            if (e.Error != null || backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                _dt.Start();
                // ERROR
                if (DeviceSettingError != null)
                {
                    // BS maps to IS_ERROR_ALLCHANNELSCANCANCEL and other types to
                    // IS_ERROR_NICAMCHANNELSCANCANCEL.
                    InitializeSettingErrorType err = _channeltype == BroadcastingType.BS ? InitializeSettingErrorType.IS_ERROR_ALLCHANNELSCANCANCEL : InitializeSettingErrorType.IS_ERROR_NICAMCHANNELSCANCANCEL;
                    DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                    new InitializeSettingErrorData(
                                                    err,
                                                     backdata.errorcode, e.Error)));
                }
            }
            else
            {
                // Success
                if (ChannelScanCanelSuccess != null)
                {
                    // A confirmed cancel only raises this event. The timer stays stopped, so a new
                    // ScanChannelList is allowed.
                    ChannelScanCanelSuccess(this, new AsyncEventWithNoDataArgs());
                }
            }
        }


        /// <summary>
        /// Cancels the scan channel.
        /// </summary>
        public void CancelScanChannel()
        {
            if (DeviceConfig != null)
            {
                LOG.Info("Begin Cancel ChannelScan", this);
                // Polling stops before the cancel request goes out, so progress replies do not
                // race with the cancel. ChannelScanCancelBack restarts it if the cancel fails.
                if (_dt != null && _dt.IsEnabled == true)
                {
                    _dt.Stop();
                }
                // The cancel names the type of the last scan started through ScanChannelList.
                DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.ChannelScanCancelRequest(Convert.ToInt32(_channeltype)), null);
            }
        }


        /// <summary>
        /// Occurs when [initialize finish setup success].
        /// </summary>
        public event EventHandler InitializeFinishSetupSuccess;


        /// <summary>
        /// Devices the initialize finish setup.
        /// </summary>
        public void DeviceInitializeFinshSetup()
        {
            if (DeviceConfig != null)
            {
                LOG.Info("Begin FinishSetUp", this);
                // The reply reaches InitializeFinishSetupBack through the routing handler.
                DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.FinishSetupRequest(), null);
            }
        }

        /// <summary>
        /// Initializes the finish setup back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void InitializeFinishSetupBack(object obj)
        {
            Obrinix.Common.Setting.WebApi.FinishSetupResponse backdata = obj as
                Obrinix.Common.Setting.WebApi.FinishSetupResponse;
            if (backdata == null)
            {
                return;
            }

            LOG.Info("FinishSetup Response. Error Code(" + backdata.errorcode + ")", this);

            // Only the device's errorcode is checked. A non-success code raises
            // IS_ERROR_FINISHSETUP.
            if (backdata.errorcode != (int)InitializeSettingErrorType.IS_ERROR_NOERROR)
            {
                // ERROR
                if (this.DeviceSettingError != null)
                {
                    this.DeviceSettingError(this, new AsyncEventWithDataArgs<InitializeSettingErrorData>(
                                                new InitializeSettingErrorData
                                                (InitializeSettingErrorType.IS_ERROR_FINISHSETUP,
                                                 backdata.errorcode)));
                }
            }
            else
            {
                // Success
                if (this.InitializeFinishSetupSuccess != null)
                {
                    // Success is reported with null EventArgs.
                    this.InitializeFinishSetupSuccess(this, null);
                }
            }
        }


        /// <summary>
        /// Occurs when [device is finish setup].
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<bool>> DeviceIsFinishSetup;

        /// <summary>
        /// Devices the is finish setup.
        /// </summary>
        public void IsDeviceFinishSetup()
        {
            if (DeviceConfig != null)
            {
                LOG.Info("Begin IsFinishSetUp", this);
                // The reply reaches IsDeviceFinishSetupBack through the routing handler.
                DeviceConfig.ProcessAsync(new Obrinix.Common.Setting.WebApi.IsFinishSetupRequest(), null);
            }
        }

        /// <summary>
        /// Devices the is finish setup back.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void IsDeviceFinishSetupBack(object obj)
        {
            Obrinix.Common.Setting.WebApi.IsFinishSetupResponse backdata = obj as
                Obrinix.Common.Setting.WebApi.IsFinishSetupResponse;
            // A null or mistyped reply raises no event at all, so subscribers waiting on
            // DeviceIsFinishSetup get nothing in that case.
            if (backdata != null)
            {
                LOG.Info("IsFinishSetup Response. Error Code(" + backdata.errorcode + ")", this);

                // The result is true only when the errorcode equals IS_ERROR_NOERROR and
                // finishSetUpFlag equals DeviceFinishFlg.Finish. An error reply is therefore
                // reported as false, not as a DeviceSettingError.
                bool tmpFinshFlag =
                    backdata.errorcode == (int)InitializeSettingErrorType.IS_ERROR_NOERROR &&
                    backdata.finishSetUpFlag == (int)DeviceFinishFlg.Finish
                        ? true
                        : false;

                if (DeviceIsFinishSetup != null)
                {
                    DeviceIsFinishSetup(this, new AsyncEventWithDataArgs<bool>(tmpFinshFlag));
                }
            }
        }


        public bool HasKey()
        {
            bool hasKey = false;
            return hasKey;
        }

        /// <summary>
        /// Occurs when [download key complete].
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DownloadKeyComplete;

        /// <summary>
        /// Downloads the key async.
        /// </summary>
        public void DownloadKeyAsync()
        {
            //开始从网络下载到本地
            if (BusinessFactoryGetter.Instance.PlayerManagement.IsDownloading)
            {
                return;
            }

            // One-shot handler: it unsubscribes itself on the first DownloadCompleted and forwards
            // those args to DownloadKeyComplete.
            EventHandler<AsyncEventWithNoDataArgs> handler = null;
            handler = (s, e) =>
            {
                // Completion always passes through ErrorLog with e.Error, whether or not the
                // download failed.
                InitializeSettingTool.ErrorLog(LOG, "DownloadKeyAsync complete", 0, e.Error, this);
                BusinessFactoryGetter.Instance.PlayerManagement.DownloadCompleted -= handler;
                if (this.DownloadKeyComplete != null)
                {
                    this.DownloadKeyComplete(this, e);
                }
            };
            // The handler is attached before the proxy is set and the download starts, so an early
            // completion is not missed.
            BusinessFactoryGetter.Instance.PlayerManagement.DownloadCompleted += handler;
            //设置网络代理
            BusinessFactoryGetter.Instance.NetworkEnvironment.SetProxy();
            LOG.Info("DownloadKeyAsync begin", this);
            BusinessFactoryGetter.Instance.PlayerManagement.DownloadKeyAsync();
        }

        /// <summary>
        /// 读取Setting的值
        /// </summary>
        /// <returns></returns>
        private Dictionary<Type, object> Load(List<Type> keys)
        {
            // Passes the requested setting types straight to the application-setting store; the
            // result maps each type to its loaded object.
            return BusinessFactoryGetter.Instance.ApplicationSetting.Load(keys);
        }

        /// <summary>
        /// 存储Setting的值
        /// </summary>
        /// <param name="objects"></param>
        private void Save(List<object> objects)
        {
            // The count is read once and logged before and after the save, so the two log lines
            // can be paired.
            string countValue = objects.Count.ToString();
            LOG.Info("Begin Save To DB. List Count : " + countValue, this);
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(objects);
            LOG.Info("End Save To DB.List Count : " + countValue, this);
        }

        /// <summary>
        /// 保存设置参数，传入的参数是object
        /// </summary>
        /// <param name="valueSavedList"></param>
        public void SaveSettings(List<object> valueSavedList)
        {
            // A null list is ignored; an empty list is still passed to the store.
            if (valueSavedList != null)
            {
                Save(valueSavedList);
            }
        }

        /// <summary>
        /// 加载当前设置参数以及UI，在UI加载时调用
        /// </summary>
        public void LoadSettingData()
        {
            // The list of types to load is rebuilt on every call, so repeated calls never add the
            // same types twice.
            _settingLoadList = new List<Type>();

            PrepareLoadList();

            if (_settingLoadList != null)
            {
                Dictionary<Type, object> loaded = Load(_settingLoadList);
                if (loaded != null && loaded.Count > 0)
                {
                    // The loop looks only at the ApplicationSettingInfo entry and stops there. The
                    // area counts as set before only when that object exists and its
                    // BFirstSettingInfo flag is false.
                    foreach (var item in loaded)
                    {
                        if (item.Key == typeof(ApplicationSettingInfo) && item.Value != null)
                        {
                            var info = item.Value as ApplicationSettingInfo;
                            if (info == null || info.BFirstSettingInfo)
                            {
                                break;
                            }
                            // Once set to true the flag stays true for this instance; no code in
                            // this class sets it back to false.
                            _isAreaSetBefore = true;
                            break;
                        }
                    }
                }
                // The loaded dictionary is stored as returned, even when it is null or empty.
                _settingDataDict = loaded;
            }
        }

        /// <summary>
        /// 应用软件是否设置过
        /// </summary>
        /// <returns></returns>
        public bool IsAreaSetBefore()
        {
            // Returns false until LoadSettingData has seen an ApplicationSettingInfo whose
            // BFirstSettingInfo is false.
            return _isAreaSetBefore;
        }

        /// <summary>
        ///  列表列表准备
        /// </summary>
        private void PrepareLoadList()
        {
            // Two setting types are loaded: the device area info and the general application
            // setting info.
            _settingLoadList.Add(typeof(AppDeviceAreaInfo));
            _settingLoadList.Add(typeof(ApplicationSettingInfo));
        }

        /// <summary>
        /// 返回加载的实体设置参数数据列表
        /// </summary>
        /// <returns></returns>
        public Dictionary<Type, object> GetAppSettingLoadedData()
        {
            // Null until LoadSettingData has run; afterwards it is whatever the store returned.
            return _settingDataDict;
        }

        private bool _isAreaSetBefore = false;

        private List<Type> _settingLoadList;

        private Dictionary<Type, object> _settingDataDict; 

        /// <summary>
        /// Occurs when [ac key download completed].
        /// 这里用 Tuple，未来无法拓展。如果拓展，可继续添加事件，或者使用自定义类进行包装
        /// </summary>
        public event System.EventHandler<Obrinix.Common.AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, Obrinix.Common.AsyncEventWithNoDataArgs>>> ACKeyDownloadCompleted;

        /// <summary>
        /// 开始从网络下载AC秘钥到本地
        /// </summary>
        /// <param name="drives"></param>
        /// <param name="needResult"></param>
        public void DownloadAACSKeyAsync(IList<Obrinix.Common.Move.Drive> drives = null, bool needResult = false)
        {
            // One-shot handler on the shared DiscMoveInterface instance. It unsubscribes itself
            // and forwards the same args object to ACKeyDownloadCompleted.
            EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> downloadackeyhandler = null;
            downloadackeyhandler = (s, e) =>
            {
                DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted -= downloadackeyhandler;

                if (ACKeyDownloadCompleted != null)
                {
                    this.ACKeyDownloadCompleted(this, e);
                }
            };

            DiscMoveInterface.instance.ACKeyDetectAndDownloadCompleted += downloadackeyhandler;
            // Drives and needResult pass through unchanged, including the null default for drives.
            DiscMoveInterface.instance.ACKeyDetectAndDownloadAsync(drives, needResult);
        }


        /// <summary>
        /// Static predicate shared by all instances. It matches the settings entry whose key is
        /// AppSettingAllRecordDeviceData.
        /// </summary>
        private static Predicate<KeyValuePair<Type, object>> func =
                    (KeyValuePair<Type, object> t) =>
                    {
                        return t.Key.Equals(typeof(AppSettingAllRecordDeviceData));
                    };


        /// <summary>
        /// 追加录制设备值
        /// </summary>
        public void AddRecordDeviceValue()
        {
            List<Type> objList = new List<Type>();

            objList.Add(typeof(AppSettingAllRecordDeviceData));

            // Only the record-device setting is loaded; if the store returns null, nothing is
            // added or saved.
            Dictionary<Type, object> loaded = BusinessFactoryGetter.Instance.ApplicationSetting.Load(objList);

            if (loaded != null)
            {
                var item = loaded.FindMatched(func);

                // When the lookup yields no AppSettingAllRecordDeviceData value, the as-cast gives
                // null and a new record list is created; otherwise the current device is appended
                // to the stored one.
                AppSettingAllRecordDeviceData oraDeviceValue =
                    item.Value as AppSettingAllRecordDeviceData;


                if (oraDeviceValue == null)
                {
                    AddFirstRecordDevice();
                }
                else
                {
                    UpdateRecordDevice(oraDeviceValue);
                }
            }
        }

        private void AddFirstRecordDevice()
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            if (dm == null)
                return;

            // Requires a current device with a non-empty Id; otherwise nothing is marked or saved.
            if (dm.CurrentDevice == null || dm.CurrentDevice.Properties.Id.Equals(string.Empty) == true)
            {
                return;
            }

            using (var methodInOut = new MethodInOut("[221264][2.1][{0}] AddFirstRecordDevice() IsRegistered = true", dm.CurrentDevice.Properties.Name))
            {
                // The current device is flagged as registered before the record is built and
                // saved.
                dm.CurrentDevice.IsRegistered = true;
                methodInOut.Result("");
            }

            // The new record holds one entry for the current device, which also becomes the
            // selected device ID.
            AppSettingAllRecordDeviceData oraDeviceValue = new AppSettingAllRecordDeviceData();

            oraDeviceValue.AllRecordDeviceData = new List<AppSettingRecordDevice>();

            AppSettingRecordDevice device = new AppSettingRecordDevice();

            device.RDSID = dm.CurrentDevice.Properties.Id;
            device.IRDSID = true;

            oraDeviceValue.AllRecordDeviceData.Add(device);
            oraDeviceValue.CurrentSelectedDeviceID = dm.CurrentDevice.Properties.Id;

            List<object> objList = new List<object>();

            objList.Add(oraDeviceValue);

            // The new record is saved through the application-setting store, the same store that
            // AddRecordDeviceValue loaded it from.
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(objList);
        }

        private void UpdateRecordDevice(AppSettingAllRecordDeviceData oraDeviceValue)
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            if (dm == null)
                return;

            // Same precondition as AddFirstRecordDevice: a current device with a non-empty Id.
            if (dm.CurrentDevice == null || dm.CurrentDevice.Properties.Id.Equals(string.Empty) == true)
            {
                return;
            }

            using (var methodInOut = new MethodInOut("[221264][2.1][{0}] UpdateRecordDevice() IsRegistered = true", dm.CurrentDevice.Properties.Name))
            {
                dm.CurrentDevice.IsRegistered = true;
                methodInOut.Result("");
            }

            AppSettingRecordDevice device = new AppSettingRecordDevice();

            device.RDSID = dm.CurrentDevice.Properties.Id;
            device.IRDSID = true;

            // The entry is appended to the existing list as it is. An Id already in the list gets
            // a second entry, and CurrentSelectedDeviceID is left unchanged.
            oraDeviceValue.AllRecordDeviceData.Add(device);

            List<object> objList = new List<object>();

            objList.Add(oraDeviceValue);

            // The whole updated record object is saved back to the application-setting store.
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(objList);
        }       

    }

    #endregion
}
