/*
 * Sends setting and status requests to one set-top device and turns the device's asynchronous
 * replies into public events that screens subscribe to. Almost every request method logs, builds a
 * request object and hands it to DeviceOperatorModel through DoProcessAsync. ChannelListGet is the
 * exception and calls the model's GetChannelList directly. Replies come back on the model's
 * Completed event to one handler, which Setup installs from the constructor. That handler saves
 * FILE-typed replies to disk and otherwise picks a private Back method by the exact runtime type
 * of the reply data, and each Back method raises its event only if a subscriber exists when the
 * reply arrives. The model, the logger and the last scanned broadcasting type are shared by all
 * methods, and UnSetup detaches the handler so that later replies raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting;
using Obrinix.Business;
using Obrinix.Common.Setting.WebApi;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Serialization;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 端末操作。
    /// </summary>
    public class DeviceOperator
    {

        /// <summary>
        /// 当前服务。
        /// </summary>
        public DeviceService CurrentDeviceService { get; private set; }

        /// <summary>
        /// Request and reply lines from this class go through this one logger, created with the
        /// StbPage setting. Each call passes this as the source.
        /// </summary>
        private PresentationLog _log = new PresentationLog(LoggerConfig.StbPage);

        /// <summary>
        /// 端末操作模型。
        /// </summary>
        DeviceOperatorModel _deviceSettingModel = null;

        /// <summary>
        /// 模型结果返回回调方法。
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<object>> SettingModelCompleted;

        /// <summary>
        /// 构造端末操作者。
        /// </summary>
        /// <param name="ds">端末服务。</param>
        public DeviceOperator(DeviceService ds)
        {
            // The model is built from the same service, so requests and replies for this operator
            // go through that device.
            this.CurrentDeviceService = ds;
            // This is the only place the model is assigned. ChannelListGet and UnSetup call it
            // without a null check and rely on this line having run.
            _deviceSettingModel = new DeviceOperatorModel(ds);

            // Setup must run after the model exists, because it subscribes to the model's
            // Completed event.
            Setup();
        }

        /// <summary>
        /// This holds the broadcasting type of the last started scan, so a cancel can name it. It
        /// stays GROUND until ChannelScanStart is called.
        /// </summary>
        BroadcastingType _channeltype = BroadcastingType.GROUND;


        /// <summary>
        /// 安装处理器。
        /// </summary>
        private void Setup()
        {
            //安装模型的结果返回回调方法
            SettingModelCompleted += new EventHandler<AsyncEventWithDataArgs<object>>((s, e) =>
            {
                // A reply with no data is logged and dropped, and no screen event is raised for
                // it.
                if (e.Data == null)
                {
                    // Err is used here and nowhere else in the class. The line cannot say which
                    // request the empty reply belonged to, because the type is only known from the
                    // data.
                    _log.Err("Completed Event: e.Data=null", this);
                    return;
                }
                
                // Replies are routed by the runtime type of e.Data. A reply type with no branch
                // below raises no event.
                Type t = e.Data.GetType();
                // GetCustomAttribute returns null when the reply type has no ResponseAttribute.
                // Such replies skip the file branch and go on to the exact-type comparisons below.
                ResponseAttribute ra = (ResponseAttribute)Attribute.GetCustomAttribute(t, typeof(ResponseAttribute));
                
                // Reply types marked with a ResponseAttribute of type FILE are saved to disk, and
                // no screen event is raised for them.
                if (ra != null && ra.ResponseType == DataType.FILE) //暂时处理非来自STB返回的文件：商用密钥及公钥
                {
                    // The payload is read through reflection from a property named "Data", which
                    // must hold a MemoryStream.
                    MemoryStream ms = (MemoryStream)e.Data.GetType().InvokeMember(e.Data.GetType().GetProperty("Data").Name,
                              BindingFlags.GetProperty, null, e.Data, null);
                    // ToArray copies the whole buffer whatever the position, so resetting the
                    // position does not change what is written.
                    ms.Position = 0;
                    // The file name is the reply type name plus ".dat", in the current working
                    // directory. FileMode.Create overwrites an earlier file of the same reply
                    // type.
                    FileStream fs = new FileStream(e.Data.GetType().Name + ".dat", FileMode.Create, FileAccess.Write);
                    // Each ToArray call builds a fresh array the length of the whole stream. The
                    // second call only supplies the count, so the written length always equals the
                    // stream length.
                    fs.Write(ms.ToArray(), 0, ms.ToArray().Length);
                    // Close flushes the bytes and releases the file handle before the handler
                    // returns.
                    fs.Close();
                        
                    // Returning here means a FILE reply never also reaches a typed branch, even if
                    // its type is listed below.
                    return;
                }

                // The comparisons use == on Type, so only the exact class matches. A subclass of a
                // listed response type falls through every branch, and no event is raised for it.
                if (t == typeof(BoxNameGetResponse)) //响应 名称取得
                {
                    // The whole args object goes on, not just e.Data, so subscribers see the same
                    // args the model raised, including its state and flag.
                    DeviceNameGetBack(e);
                }
                else if (t == typeof(BoxNameSetResponse))  //响应 名称设定
                {
                    DeviceNameSetBack(e);
                }
                else if (t == typeof(SoftwareVersionGetResponse))//响应 本机ver
                {
                    SoftWareVersionGetBack(e);
                }
                else if (t == typeof(NetworkIfInfoGetResponse))//响应 NetWorkInfoGet
                {
                    // Handler and event names do not always follow the response type names. This
                    // branch routes NetworkIfInfoGetResponse to the NetWorkInfoGetUpdate event.
                    NetWorkInfoGetBack(e);

                }
                else if (t == typeof(NetworkIfInfoSetResponse))//响应 NETworkInfoSet
                {
                    // NetworkIfInfoSetResponse ends up on NetWorkInfoSetUpdate, with a capital W,
                    // through NetworkIfInfoSetBack.
                    NetworkIfInfoSetBack(e);
                }
                else if (t == typeof(InitializeResponse))//响应 相应端末初始化
                {
                    // InitializeResponse raises InitializeDeviceUpdate. The progress reply in the
                    // next branch has its own event.
                    InitializeDeviceBack(e);
                }
                else if (t == typeof(InitializeProgressGetResponse))//响应 取得端末初始化进度
                {
                    // Progress replies for device initialization go to
                    // InitializeDeviceProcessGetUpdate, one event per reply received.
                    InitializeDeviceProcessGetBack(e);
                }
                else if (t == typeof(HDDListGetResponse))//响应 取得HDD名称
                {
                    // The same reply also raises HDDListGetUpdate, even though HDDListGet already
                    // returned the direct result of ProcessAsync to its caller.
                    HDDListGetBack(e);

                }
                else if (t == typeof(HDDInfoGetResponse))//响应 取得HDD信息
                {
                    HDDInfoGetBack(e);
                }
                else if (t == typeof(HDDRegisterResponse))//响应 登录HDD信息
                {
                    // Registration and registration progress are two separate reply types, and
                    // each has its own event.
                    HDDRegisterBack(e);
                }
                else if (t == typeof(HDDRegisterProgressGetResponse))//响应 取得HDD登录进度
                {
                    // HDDRegisterProgressGetBack is public, so outside code can also raise this
                    // event by calling it.
                    HDDRegisterProgressGetBack(e);
                }
                else if (t == typeof(HDDReleaseResponse))//响应 HDD登录解除
                {
                    HDDReleaseBack(e);
                }
                else if (t == typeof(HDDPowerSavingModeGetResponse))//响应 取得HDD电源控制模式
                {
                    HDDPowerSavingModeGetBack(e);
                }
                else if (t == typeof(HDDPowerSavingModeSetResponse))//响应 HDD电源控制模式设定
                {
                    HDDPowerSavingModeSetBack(e);
                }
                else if (t == typeof(InternalHDDInitializeResponse))//响应 内置HDD初始化
                {
                    // InternalHDDInitializeResponse raises InitializeHDDUpdate. The names differ,
                    // but the pair belongs together.
                    InitializeHDDBack(e);

                }
                else if (t == typeof(InternalHDDInitializeProgressGetResponse))//响应 内置HDD初始化进度
                {
                    // Internal HDD initialization progress goes to InitializeHDDProcessGetUpdate.
                    InitializeHDDProcessGetBack(e);
                }
                else if (t == typeof(EventRelayInfoGetResponse))//响应 EventRelay信息取得
                {
                    EventRelayInfoGetBack(e);
                }
                else if (t == typeof(EventRelayInfoSetResponse))//响应 EventRelay信息设定
                {
                    EventRelayInfoSetBack(e);
                }
                else if (t == typeof(DownloadingPermissionGetResponse))//响应 取得显示点滴允许/禁止状态
                {
                    // The permission get and set replies go to DownloadingPermissionGetUpdate and
                    // DownloadingPermissionSetUpdate.
                    DownloadingPermissionGetBack(e);
                }
                else if (t == typeof(DownloadingPermissionSetResponse))//响应 QdData允许/禁止设定
                {
                    DownloadingPermissionSetBack(e);
                }
                else if (t == typeof(BsPowerSupplyGetResponse))//响应 BS电源供给ON/OFF状态取得
                {
                    BSPowerSupplyGetBack(e);
                }
                else if (t == typeof(BsPowerSupplySetResponse))//响应 BS电源供给ON/OFF设定
                {
                    BSPowerSupplySetBack(e);
                }
                else if (t == typeof(BcasInfoGetResponse))//响应 加扰解除
                {
                    // BcasInfoGetResponse goes through BCASInfoGetBack to the BcasInfoGetUpdate
                    // event. The three names differ only in case.
                    BCASInfoGetBack(e);
                }
                else if (t == typeof (BoardListGetStartResponse))//响应 相应开始
                {
                    // The Board* reply types map to the CSBoard* handlers and events. Start, get
                    // and stop for lists and for messages each have their own branch.
                    CSBoardListGetStartBack(e);
                }
                else if (t == typeof(BoardListGetResponse))//响应 公告更新情报取得开始
                {
                    CSBoardListGetBack(e);
                }
                else if (t == typeof(BoardListGetStopResponse))//响应 公告更新情报取得停止
                {
                    CSBoardListGetStopBack(e);
                }
                else if (t == typeof(BoardMessageGetStartResponse))//响应 请求公告信息取得开始
                {
                    CSBoardMessageGetStartBack(e);
                }
                else if (t == typeof(BoardMessageGetResponse))//响应 请求公告信息取得
                {
                    CSBoardMessageGetBack(e);
                }
                else if (t == typeof(BoardMessageGetStopResponse))//响应 请求公告信息取得停止
                {
                    CSBoardMessageGetStopBack(e);
                }
                else if (t == typeof(MailListGetResponse))//响应 邮件一览信息取得
                {
                    MailListGetBack(e);
                }
                else if (t == typeof(MailInfoGetResponse))//响应 邮件信息取得
                {
                    MailInfoGetBack(e);
                }
                else if (t == typeof(MailDeleteResponse))//响应 邮件删除
                {
                    // This handler takes the bare response, not the event args, and builds its own
                    // typed args.
                    MailDeleteBack(e.Data);
                }
                else if (t == typeof(ParentalRatingInfoGetResponse))//响应 家长限制等级信息取得
                {
                    // The parental rating events have all-lowercase names such as
                    // parentalratinginfogetUpdate, and subscribers must use them exactly as
                    // declared.
                    ParentalRatingInfoGetBack(e);
                }
                else if (t == typeof(ParentalRatingInfoSetResponse))//响应 家长限制等级信息设定
                {
                    // ParentalRatingInfoSetBack is public, like HDDRegisterProgressGetBack.
                    ParentalRatingInfoSetBack(e);
                }
                else if (t == typeof(ParentalRatingPasswordGetResponse))//响应 家长限制等级信息密码取得
                {
                    ParentalRatingPasswordGetBack(e);
                }
                else if (t == typeof(ParentalRatingPasswordSetResponse))//响应 家长限制等级信息密码更新
                {
                    ParentalRatingPasswordSetBack(e);
                }
                else if (t == typeof(AreaInfoSetResponse))//响应 地区信息设定
                {
                    // AreaInfoSetResponse raises DeviceAreaSetUpdate.
                    DeviceAreaSetBack(e);
                }
                else if (t == typeof(ChannelScanStartResponse))//响应 频道扫描开始
                {
                    // The start reply of a channel scan raises ChannelScanStartUpdate. Progress
                    // and cancel follow in the next two branches.
                    ChannelScanStartBack(e);
                }
                else if (t == typeof(ChannelScanProgressGetResponse))//响应 频道扫描进度取得
                {
                    // ChannelScanProgressGetResponse raises ChannelScanProgressUpdate.
                    ChannelScanProgressBack(e);
                }
                else if (t == typeof(ChannelScanCancelResponse))//响应 频道扫描取消
                {
                    // Cancel replies raise ChannelScanCanelUpdate, spelled as declared.
                    ChannelScanCancelBack(e);
                }
                else if (t == typeof(Dictionary<BroadcastingType, List<Channel>>)) //响应 频道一览取得
                {
                    // Only the exact closed generic Dictionary<BroadcastingType, List<Channel>>
                    // matches. A channel list in any other collection type raises nothing.
                    ChannelListGetBack(e);
                }               
                else if (t == typeof(ChannelPhysicalInfoGetStartResponse))  //频道物理信息取得
                {
                    // The three channel physical info replies (start, get, stop) are told apart
                    // only by type, so the order of these branches does not matter.
                    ChannelPhysicalInfoGetStartBack(e);
                }
                else if (t == typeof(ChannelPhysicalInfoGetStopResponse))
                {
                    // As with MailDelete, the bare response is passed on and wrapped in typed args
                    // there.
                    ChannelPhysicalInfoGetStopBack(e.Data);
                }
                else if (t == typeof(ChannelPhysicalInfoGetResponse))
                {
                    // ChannelPhysicalInfoGetResponse raises ChannelPhysicalInfoGetUpdate with the
                    // model's args unchanged.
                    ChannelPhysicalInfoGetBack(e);
                }
                else if(t == typeof(UpdateFileDownloadResponse))  //更新文件下载
                {
                    // UpdateFileDownloadResponse raises UpdateFileDownloadUpdate.
                    UpdateFileDownloadBack(e);
                }
                else if (t == typeof(UpdateProgressGetResponse))  //更新文件下载进度
                {
                    // UpdateProgressGetResponse is handled by UpdateFileDownloadProgressBack and
                    // raises UpdateProgressGetUpdate.
                    UpdateFileDownloadProgressBack(e);
                }
                else if (t == typeof(UpdateCheckResponse))
                {
                    // UpdateCheckResponse raises UpdateDeviceCheckUpdate.
                    UpdateDeviceCheckBack(e);
                }
                else if (t == typeof(DMPAutoRegisterInfoGetResponse))       //DMP自动登录信息获取响应
                {
                    // The DMP replies raise events with lowercase dmp prefixes, such as
                    // dmpAutoRegisterInfogetUpdate.
                    DMPAutoRegisterInfoGetBack(e);
                }
                else if (t == typeof(DMPAutoRegisterInfoSetResponse))       //DMP自动登录信息设定响应
                {
                    DMPAutoRegisterInfoSetBack(e);
                }
                else if (t == typeof(DMPListGetResponse))       //DMP一览获取响应
                {
                    DMPListGetBack(e);
                }
                else if (t == typeof(DMPRegisterResponse))       //DMP登录响应
                {
                    DMPRegisterBack(e);
                }
                else if (t == typeof(DMPReleaseResponse))       //DMP解除响应
                {
                    DMPReleaseBack(e);
                }
                else if (t == typeof(RemoteListGetResponse))       //Remote一览获取响应
                {
                    // RemoteListGetResponse raises remotelistGetUpdate. This is the last branch,
                    // and a reply type not listed above ends here without any event.
                    RemoteListGetBack(e);
                }


            });

            // The stored delegate is the instance that UnSetup removes, so it has to stay in this
            // field.
            _deviceSettingModel.Completed += SettingModelCompleted;
        }

        /// <summary>
        /// 取负处理器。
        /// </summary>
        public void UnSetup()
        {
            // After this call, replies from the model reach no screen event. Calling it twice is
            // harmless, because removing a handler that is not attached does nothing.
            _deviceSettingModel.Completed -= SettingModelCompleted;
        }

        /// <summary>
        /// 执行处理动作。
        /// </summary>
        private object DoProcessAsync(object obj)
        {
            // The result is null when there is no model. Otherwise it is whatever ProcessAsync
            // returns, which the HDD and parental getters hand back to their callers.
            object ret = null;
            if (_deviceSettingModel != null)
            {
                // The request goes to the model as a plain object. This method does not look at
                // the reply, which arrives later through the Completed handler set up in Setup.
                ret = _deviceSettingModel.ProcessAsync(obj);
            }
            return ret;
        }

        /// <summary>
        /// 取消已做的处理。
        /// </summary>
        public void CancelDoProcessAsync(object obj)
        {
            // With no model, the cancel does nothing and raises no error.
            if (_deviceSettingModel != null)
            {
                // The argument goes to the model's Cancel unchanged. This class keeps no record of
                // the requests it has sent, so the caller has to supply the object to cancel.
                _deviceSettingModel.Cancel(obj);
            }
        }

        //DeviceNameGet
        /// <summary>
        /// 获取机顶盒名称
        /// </summary>
        public void DeviceNameGet()
        {
            // The log line is written before the request is built and sent, so it appears even if
            // sending fails.
            _log.Info("BoxNameGet begin", this);
            // This request has no arguments, so nothing from the caller is sent.
            BoxNameGetRequest boxNameGetRequest = new BoxNameGetRequest();
            // The return value is ignored, and the name arrives only through DeviceNameGetUpdate.
            DoProcessAsync(boxNameGetRequest);
        }

        /// <summary>
        /// 获取机顶盒名称结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> DeviceNameGetUpdate;
        /// <summary>
        /// Gets the args from the Setup handler typed as object and casts them back.
        /// </summary>
        private void DeviceNameGetBack(object obj)
        {
            // From Setup the value is always the model's AsyncEventWithDataArgs<object>. Any other
            // object would become null through as, and that null would still be passed to
            // subscribers.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            // If no screen has subscribed, the reply is dropped. This holds for every Back method
            // below.
            if (DeviceNameGetUpdate != null)
            {
                _log.Info("DeviceNameGetUpdate", this);
                // The event runs synchronously on the thread that raised the model's Completed
                // event, and each subscriber runs in turn before this method returns.
                DeviceNameGetUpdate(this, e);
            }
        }

        /// <summary>
        /// 设定机顶盒名称
        /// DeviceNameInput
        /// </summary>
        public void DeviceNameSet(string name)
        {
            // The name is logged as given. String concatenation treats a null name as empty, so
            // logging does not throw on null.
            _log.Info("DeviceNameSet:" + name, this);
            // The name goes into the request unchanged. This method checks neither null nor
            // length.
            BoxNameSetRequest request = new BoxNameSetRequest(name);
            // No result is returned. The outcome of the set arrives through DeviceNameSetUpdate.
            DoProcessAsync(request);
        }
        /// <summary>
        /// 设定机顶盒名称结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> DeviceNameSetUpdate;
        private void DeviceNameSetBack(object obj)
        {
            // Same cast as in the other handlers. From Setup this is never null.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            // If no screen listens for DeviceNameSetUpdate, the set result is dropped without a
            // log line.
            if (DeviceNameSetUpdate != null)
            {
                _log.Info("DeviceNameSetUpdate", this);
                DeviceNameSetUpdate(this, e);
            }
        }


        /// <summary>
        /// 获取因特网设置
        /// </summary>
        public void NetWorkInfoGet()
        {
            // Logged before the request for the current network settings is built.
            _log.Info("NetWorkInfoGet begin", this);
            NetworkIfInfoGetRequest request = new NetworkIfInfoGetRequest();
            // The settings come back only through NetWorkInfoGetUpdate.
            DoProcessAsync(request);

        }
        /// <summary>
        /// 获取因特网设置结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> NetWorkInfoGetUpdate;
        private void NetWorkInfoGetBack(object obj)
        {
            // The args keep the model's data, which Setup has already checked for null.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (NetWorkInfoGetUpdate != null)
            {
                _log.Info("NetWorkInfoGetUpdate", this);
                NetWorkInfoGetUpdate(this, e);
            }
        }

        /// <summary>。
        /// 网络设置
        /// </summary>
        /// <param name="enableDHCPFlag"></param>
        /// <param name="ipv4Addr"></param>
        /// <param name="subnetMask"></param>
        /// <param name="primaryDNS"></param>
        /// <param name="secondaryDNS"></param>
        /// <param name="gateway"></param>
        /// <param name="useProxyFlag"></param>
        /// <param name="proxy"></param>
        public void NetWorkInfoSet(
         int enableDHCPFlag
        , string ipv4Addr
        , string subnetMask
        , string primaryDNS
        , string secondaryDNS
        , string gateway
        , int useProxyFlag
        , string proxy)
        {
            // The parts are joined with few separators, so the log shows the values run together
            // with their labels.
            _log.Info("NetWorkInfoSet:enablDHCP=" + enableDHCPFlag.ToString() + 
                "ipv4=" + ipv4Addr + "subnetMask" + subnetMask + "primaryDNS" + primaryDNS +
                "secondaryDNS" + secondaryDNS + "gateway" + gateway + "useProxyFlag" +
                useProxyFlag.ToString() + "proxy" + proxy, this);
            // The eight values go to the request in the order of the parameters. The DHCP and
            // proxy flags stay ints and are not turned into bool.
            NetworkIfInfoSetRequest request = new NetworkIfInfoSetRequest(
                enableDHCPFlag
            , ipv4Addr
            , subnetMask
            , primaryDNS
            , secondaryDNS
            , gateway
            , useProxyFlag
            , proxy
                );
            // Any direct result of ProcessAsync is dropped. The outcome comes back as
            // NetworkIfInfoSetResponse.
            DoProcessAsync(request);
        }
        /// <summary>
        /// 网络设置结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> NetWorkInfoSetUpdate;
        private void NetworkIfInfoSetBack(object obj)
        {
            // The handler is named after the request type, but the event it raises is
            // NetWorkInfoSetUpdate.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (NetWorkInfoSetUpdate != null)
            {
                _log.Info("NetWorkInfoSetUpdate", this);
                NetWorkInfoSetUpdate(this, e);
            }
        }

        /// <summary>
        /// 获取机顶盒
        /// </summary>
        public void SoftWareVersionGet()
        {
            // The log text names the software version, which is the request this method sends.
            _log.Info("SoftWareVersionGet begin", this);
            SoftwareVersionGetRequest request = new SoftwareVersionGetRequest();
            // The version arrives later through SoftWareVersionGetUpdate.
            DoProcessAsync(request);
        }
        /// <summary>
        /// 获取机顶盒结果
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<object>> SoftWareVersionGetUpdate;
        /// <summary>
        /// SoftWareVersionGetUpdate is declared without the event keyword, so it is a public
        /// delegate field. Outside code can invoke it or replace its subscribers with =, and this
        /// method reads it like the events.
        /// </summary>
        private void SoftWareVersionGetBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (SoftWareVersionGetUpdate != null)
            {
                _log.Info("SoftWareVersionGetUpdate", this);
                SoftWareVersionGetUpdate(this, e);
            }

        }

        /// <summary>
        /// 更新文件下载
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> UpdateFileDownloadUpdate;
        /// <summary>
        /// 更新文件下载
        /// </summary>
        /// <param name="fileURL">文件地址</param>
        /// <param name="forcedUpdate">强制更新标志</param>
        public void UpdateFileDownload(string fileURL, int forcedUpdate)
        {
            // The URL and flag are written into the log in full.
            _log.Info("UpdateFileDownload:fileURL="+fileURL+" forcedUpdate=" 
                + forcedUpdate.ToString(), this);
            // forcedUpdate is passed through as an int flag, with no check here.
            UpdateFileDownloadRequest request = new UpdateFileDownloadRequest(
                fileURL, forcedUpdate);
            // The download outcome comes through UpdateFileDownloadUpdate. Progress is a separate
            // request, sent with UpdateFileDownloadProcessGet.
            DoProcessAsync(request);
        }
        /// <summary>
        /// Unlike most handlers in the class, this one writes no log line, whether or not anyone
        /// subscribes.
        /// </summary>
        private void UpdateFileDownloadBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (UpdateFileDownloadUpdate != null)
            {
                // Subscribers get the model's args unchanged.
                UpdateFileDownloadUpdate(this, e);
            }

        }

        /// <summary>
        /// 获取下载进度
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> UpdateProgressGetUpdate;
        /// <summary>
        /// 获取下载进度
        /// </summary>
        public void UpdateFileDownloadProcessGet()
        {
            // The log text uses the request name UpdateProgressGet, not the method name.
            _log.Info("UpdateProgressGet", this);
            UpdateProgressGetRequest updateprogressgetRequest = new UpdateProgressGetRequest();
            // Each call sends one progress request. Any polling is up to the caller, and each
            // reply raises UpdateProgressGetUpdate once.
            DoProcessAsync(updateprogressgetRequest);
        }
        /// <summary>
        /// Writes no log line, like UpdateFileDownloadBack.
        /// </summary>
        private void UpdateFileDownloadProgressBack(object obj)
        {
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (UpdateProgressGetUpdate != null)
            {
                UpdateProgressGetUpdate(this, e);
            }

        }

        /// <summary>
        /// 更新检查
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> UpdateDeviceCheckUpdate;

        //更新检查
        public void UpdateDeviceCheck()
        {
            // Logged before the update check request is built.
            _log.Info("UpdateDeviceCheck begin", this);
            UpdateCheckRequest updatecheckRequest = new UpdateCheckRequest();
            DoProcessAsync(updatecheckRequest);
        }
        /// <summary>
        /// This handler logs before it checks for subscribers, so the back line appears even when
        /// no one listens.
        /// </summary>
        private void UpdateDeviceCheckBack(object obj)
        {
            _log.Info("UpdateDeviceCheck back", this);
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (UpdateDeviceCheckUpdate != null)
            {
                // Subscribers get the check result in the model's args.
                UpdateDeviceCheckUpdate(this, e);
            }

        }

        /// <summary>
        /// 端末初始化
        /// </summary>
        public void InitializeDevice()
        {
            // The log line is written before the request is built and sent.
            _log.Info("InitializeDevice", this);
            // The local variable has the same name as its type. C# resolves the new expression to
            // the type, so the request is built normally.
            InitializeRequest InitializeRequest = new InitializeRequest();
            // The start of initialization is sent here. Its progress has to be asked for
            // separately with InitializeDeviceProcessGet.
            DoProcessAsync(InitializeRequest);
        }
        /// <summary>
        /// 端末初始化结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> InitializeDeviceUpdate;
        private void InitializeDeviceBack(object obj)
        {
            // The cast gives back the model's args.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (InitializeDeviceUpdate != null)
            {
                _log.Info("InitializeDeviceUpdate", this);
                // Raised once per InitializeResponse, and only if a subscriber exists at that
                // moment.
                InitializeDeviceUpdate(this, e);
            }
        }

        /// <summary>
        /// 取得端末初始化进度。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> InitializeDeviceProcessGetUpdate;

        /// <summary>
        /// 取得端末初始化进度。
        /// </summary>
        public void InitializeDeviceProcessGet()
        {
            // Logged on each progress request, so repeated polling adds one line per call.
            _log.Info("InitializeDeviceProcessGet", this);
            // As in InitializeDevice, the local has the same name as its type.
            InitializeProgressGetRequest InitializeProgressGetRequest = new InitializeProgressGetRequest();
            // Each call sends one request, and each reply raises InitializeDeviceProcessGetUpdate.
            DoProcessAsync(InitializeProgressGetRequest);
        }
        /// <summary>
        /// 取得端末初始化进度结果。
        /// </summary>
        private void InitializeDeviceProcessGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (InitializeDeviceProcessGetUpdate != null)
            {
                _log.Info("InitializeDeviceProcessGetUpdate", this);
                InitializeDeviceProcessGetUpdate(this, e);
            }
        }
        /// <summary>
        /// 取消取得端末初始化进度
        /// </summary>
        public void CancelInitializeDeviceProcessGet()
        {
        }


        /// <summary>
        /// 获取登陆到本机的硬盘名称
        /// </summary>
        /// <returns></returns>
        public object HDDListGet()
        {
            // Logged before the list request is built.
            _log.Info("HDDListGet begin", this);
            // The list request has no arguments.
            HDDListGetRequest hddlistgetRequest = new HDDListGetRequest();
            // The caller gets the direct result of ProcessAsync, which may be null. The reply also
            // arrives later through HDDListGetUpdate.
            return DoProcessAsync(hddlistgetRequest);
        }
        /// <summary>
        /// 获取登陆到本机的硬盘名称结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDListGetUpdate;
        private void HDDListGetBack(object obj)
        {
            // The cast gives back the model's args.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDListGetUpdate != null)
            {
                _log.Info("HDDListGetUpdate", this);
                // Raised for every HDDListGetResponse, in addition to the value HDDListGet already
                // returned.
                HDDListGetUpdate(this, e);
            }
        }



        /// <summary>
        /// 获取硬盘信息
        /// </summary>
        /// <param name="id"></param>
        public object HDDInfoGet(int id)
        {
            // The id is logged as a number and sent without a range check.
            _log.Info("HDDInfoGet: id=" + id.ToString(), this);
            // The id goes into the request unchanged.
            HDDInfoGetRequest hddinfoGetRequest = new HDDInfoGetRequest(
                id);
            // The caller gets the direct result as well as the later HDDInfoGetUpdate event.
            return DoProcessAsync(hddinfoGetRequest);
        }
        /// <summary>
        /// 获取硬盘信息结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDInfoGetUpdate;
        private void HDDInfoGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDInfoGetUpdate != null)
            {
                _log.Info("HDDInfoGetUpdate", this);
                // Subscribers receive the HDD information in the model's args.
                HDDInfoGetUpdate(this, e);
            }
        }

        //HDDRegister
        /// <summary>
        /// 硬盘登录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public void HDDRegister(int id, string name, int forceflag = 0)
        {
            // forceflag does not appear in this log line. Only id and name do.
            _log.Info("HDDRegister: id=" + id.ToString() + " name=" + name, this);
            // forceflag defaults to 0 when the caller leaves it out.
            HDDRegisterRequest hddregisterRequest =
                new HDDRegisterRequest(id, name, forceflag);
            // The flag is also given to the constructor. Setting the field afterwards makes the
            // sent value forceflag in either case.
            hddregisterRequest.forceFlag = forceflag;
            // The registration result comes through HDDRegisterUpdate. Progress is asked for with
            // HDDRegisterProgressGet.
            DoProcessAsync(hddregisterRequest);
        }
        /// <summary>
        /// 硬盘登录结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDRegisterUpdate;
        private void HDDRegisterBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDRegisterUpdate != null)
            {
                _log.Info("HDDRegisterUpdate", this);
                HDDRegisterUpdate(this, e);
            }
        }

        /// <summary>
        /// 取得硬盘登录进度
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDRegisterProgressGetUpdate;

        /// <summary>
        /// 取得硬盘登录进度
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public void HDDRegisterProgressGet(int id = 1)
        {
            // The id is not logged. When the caller leaves it out, it is 1.
            _log.Info("HDDRegisterProgress", this);
            // The request carries only the id of the disk whose registration progress is asked
            // for.
            HDDRegisterProgressGetRequest hddregisterprogressgetRequest = new HDDRegisterProgressGetRequest(
                id);
            // Each call sends one request, and its reply raises HDDRegisterProgressGetUpdate.
            DoProcessAsync(hddregisterprogressgetRequest);
        }
        /// <summary>
        /// 取得硬盘登录进度结果
        /// </summary>
        public void HDDRegisterProgressGetBack(object obj)
        {
            // The method is public, so outside callers can raise HDDRegisterProgressGetUpdate with
            // any object. An object that is not the args type becomes null here.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDRegisterProgressGetUpdate != null)
            {
                _log.Info("HDDRegisterProgressGet back", this);
                HDDRegisterProgressGetUpdate(this, e);
            }
        }

        //HDDRelease
        /// <summary>
        /// 解除HDD登录。
        /// </summary>
        public void HDDRelease(int id)
        {
            // The id is logged before the release request is sent.
            _log.Info("HDDRelease: id=" + id.ToString(), this);
            HDDReleaseRequest hddreleaseRequest = new HDDReleaseRequest(
                id);
            // The release result comes back through HDDReleaseUpdate.
            DoProcessAsync(hddreleaseRequest);
        }
        /// <summary>
        /// 取消硬盘登录解除结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDReleaseUpdate;
        private void HDDReleaseBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDReleaseUpdate != null)
            {
                _log.Info("HDDReleaseUpdate", this);
                HDDReleaseUpdate(this, e);
            }
        }

        /// <summary>
        /// 获取硬盘电源控制模式
        /// </summary>
        public void HDDPowerSavingModeGet()
        {
            // Logged before the power saving mode is read.
            _log.Info("HDDPowerSavingModeGet begin", this);
            HDDPowerSavingModeGetRequest hddpowersavingmodegetRequest = new HDDPowerSavingModeGetRequest();
            // The mode comes back through HDDPowerSavingModeGetUpdate.
            DoProcessAsync(hddpowersavingmodegetRequest);
        }
        /// <summary>
        /// 获取硬盘电源控制模式结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDPowerSavingModeGetUpdate;
        private void HDDPowerSavingModeGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDPowerSavingModeGetUpdate != null)
            {
                _log.Info("HDDPowerSavingModeGetUpdate", this);
                HDDPowerSavingModeGetUpdate(this, e);
            }
        }

        /// <summary>
        /// 设定硬盘电源控制模式
        /// </summary>
        /// <param name="mode"></param>
        public void HDDPowerSavingModeSet(int mode)
        {
            // The mode is logged as a number.
            _log.Info("HDDPowerSavingModeSet:mode=" + mode.ToString(), this);
            HDDPowerSavingModeSetRequest hddpowersavingmodesetRequest
                = new HDDPowerSavingModeSetRequest(mode);
            DoProcessAsync(hddpowersavingmodesetRequest);
        }
        /// <summary>
        /// 设定硬盘电源控制模式结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> HDDPowerSavingModeSetUpdate;
        private void HDDPowerSavingModeSetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (HDDPowerSavingModeSetUpdate != null)
            {
                _log.Info("HDDPowerSavingModeSetUpdate", this);
                HDDPowerSavingModeSetUpdate(this, e);
            }
        }   

        /// <summary>
        /// 内置硬盘初始化
        /// </summary>
        public void InitializeHDD()
        {
            // The log text uses the request name InternalHDDInitialize, not the method name.
            _log.Info("InternalHDDInitialize begin", this);
            InternalHDDInitializeRequest internalhddinitializeRequest = new InternalHDDInitializeRequest();
            // Initialization starts here. Its progress is read with InitializeHDDProcessGet.
            DoProcessAsync(internalhddinitializeRequest);
        }
        /// <summary>
        /// 内置硬盘初始化结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> InitializeHDDUpdate;
        private void InitializeHDDBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (InitializeHDDUpdate != null)
            {
                _log.Info("InitializeHDDUpdate", this);
                InitializeHDDUpdate(this, e);
            }
        }

        /// <summary>
        /// 取消内置硬盘初始化进度取得
        /// </summary>
        public void InitializeHDDCancel()
        {
        }        

        /// <summary>
        /// 内置硬盘初始化进度取得
        /// </summary>
        public void InitializeHDDProcessGet()
        {
            // Logged on every progress request.
            _log.Info("InternalHDDInitializeProgress get", this);
            InternalHDDInitializeProgressGetRequest internalhddinitializeprogressgetRequest = new InternalHDDInitializeProgressGetRequest();
            // Each reply raises InitializeHDDProcessGetUpdate once.
            DoProcessAsync(internalhddinitializeprogressgetRequest);
        }
        /// <summary>
        /// 内置硬盘初始化进度取得结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> InitializeHDDProcessGetUpdate;
        private void InitializeHDDProcessGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (InitializeHDDProcessGetUpdate != null)
            {
                _log.Info("InitializeHDDProcessGetUpdate", this);
                InitializeHDDProcessGetUpdate(this, e);
            }
        }

        /// <summary>
        /// 地区信息设定
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> DeviceAreaSetUpdate;

        /// <summary>
        /// 地区信息设定
        /// </summary>
        public void DeviceAreaSet(int areaIdentifierCode, long pref, string zipCode)
        {
            // The labels pref and zipCode are written without = before their values.
            _log.Info("DeviceAreaSet:areaIdentifierCode=" + areaIdentifierCode.ToString() + "pref" + pref.ToString() + "zipCode" + zipCode, this);
            // pref is a long, while the area code is an int. zipCode is passed as a string, so any
            // leading zeros are kept.
            AreaInfoSetRequest areainfosetRequest = new AreaInfoSetRequest(areaIdentifierCode, pref, zipCode);
            // The result comes back as AreaInfoSetResponse and raises DeviceAreaSetUpdate.
            DoProcessAsync(areainfosetRequest);
        }
        private void DeviceAreaSetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (DeviceAreaSetUpdate != null)
            {
                _log.Info("DeviceAreaSetUpdate", this);
                DeviceAreaSetUpdate(this, e);
            }
        }


        //频道一览取得
        public event EventHandler<AsyncEventWithDataArgs<object>> ChannelListGetUpdate;

        //频道扫描开始
        public event EventHandler<AsyncEventWithDataArgs<object>> ChannelScanStartUpdate;

        //频道扫描进度取得
        public event EventHandler<AsyncEventWithDataArgs<object>> ChannelScanProgressUpdate;

        /// <summary>
        /// Call only after construction. The list arrives through ChannelListGetUpdate, and
        /// isRefreshData defaults to false.
        /// </summary>
        public void ChannelListGet(bool isRefreshData = false)
        {
            _log.Info("ChannelListGet begin", this);
            // This path does not use DoProcessAsync. isRefreshData is passed on to the model, and
            // the reply comes back as the dictionary type handled in Setup.
            _deviceSettingModel.GetChannelList(isRefreshData);
        }

        /// <summary>
        /// Starts a scan of one broadcasting type and records that type for CancelScanChannel.
        /// </summary>
        public void ChannelScanStart(BroadcastingType type)
        {
            _log.Info("ChannelScanStart:type=" + type.ToString() + " scanType=0", this);
            // Convert.ToInt32 sends the enum's underlying number. The second argument fixes the
            // scan type at 0, as the log line states.
            DoProcessAsync(new ChannelScanStartRequest(Convert.ToInt32(type), 0));
            // The type is stored only after the request is handed off. A cancel sent before that
            // line uses the previous type.
            _channeltype = type;
        }
        /// <summary>
        /// The type is passed explicitly rather than read from _channeltype, so progress can be
        /// asked for any type, not only the one last started.
        /// </summary>
        public void ChannelScanProgressGet(BroadcastingType type)
        {
            _log.Info("ChannelScanProgressGet:type=" + type.ToString(), this);
            // As with the start request, the enum's underlying number is sent.
            DoProcessAsync(new ChannelScanProgressGetRequest(Convert.ToInt32(type)));
        }

        /// <summary>
        /// Reached only for ChannelScanStartResponse.
        /// </summary>
        private void ChannelScanStartBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (ChannelScanStartUpdate != null)
            {
                _log.Info("ChannelScanStartUpdate", this);
                ChannelScanStartUpdate(this, e);
            }

        }
        private void ChannelScanProgressBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (ChannelScanProgressUpdate != null)
            {
                _log.Info("ChannelScanProgressUpdate", this);
                // Raised once per progress reply. Polling is up to the caller.
                ChannelScanProgressUpdate(this, e);
            }

        }

        /// <summary>
        /// The reply data is the channel dictionary, delivered inside the model's args.
        /// </summary>
        private void ChannelListGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (ChannelListGetUpdate != null)
            {
                _log.Info("ChannelListGetUpdate", this);
                ChannelListGetUpdate(this, e);
            }
        }
        //频道扫描取消
        /// <summary>
        /// 结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> ChannelScanCanelUpdate;
        /// <summary>
        /// Raises ChannelScanCanelUpdate, spelled as declared, so subscribers must use that exact
        /// name.
        /// </summary>
        private void ChannelScanCancelBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (ChannelScanCanelUpdate != null)
            {
                _log.Info("ChannelScanCanelUpdate", this);
                ChannelScanCanelUpdate(this, e);
            }
        }

        /// <summary>
        /// 取消扫描
        /// </summary>
        public void CancelScanChannel()
        {
            // The label and value in this log line run together without =.
            _log.Info("CancelScanChannel:_channeltype" + _channeltype.ToString(), this);
            // The cancel names the most recently started scan type, or GROUND if none has been
            // started on this operator.
            DoProcessAsync(new ChannelScanCancelRequest(Convert.ToInt32(_channeltype)));
        }

        //频道移动
        public event EventHandler<AsyncEventWithDataArgs<object>> ChannelPhysicalInfoGetStartUpdate;
        /// <summary>
        /// 频道移动取得开始
        /// </summary>
        public void ChannelPhysicalInfoGetStart(int broadcastingType, string freqChannelNo, string tp)
        {
            // The frequency channel number and tp are strings and are logged as given.
            _log.Info("ChannelPhysicalInfoGetStart begin:broadcastingType=" + broadcastingType.ToString()
                + " freqChannelNo=" + freqChannelNo + " tp=" + tp, this);
            // The three values go to the request in parameter order. The type is an int here, not
            // a BroadcastingType.
            ChannelPhysicalInfoGetStartRequest reques = new ChannelPhysicalInfoGetStartRequest(broadcastingType, freqChannelNo, tp);
            // The start reply arrives as ChannelPhysicalInfoGetStartResponse.
            DoProcessAsync(reques);
        }
        private void ChannelPhysicalInfoGetStartBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (ChannelPhysicalInfoGetStartUpdate != null)
            {
                _log.Info("ChannelPhysicalInfoGetStart back", this);
                ChannelPhysicalInfoGetStartUpdate(this, e);
            }

        }

        //频道移动确认
        public event EventHandler<AsyncEventWithDataArgs<object>> ChannelPhysicalInfoGetUpdate;

        /// <summary>
        /// 频道移动确认
        /// </summary>
        public void ChannelPhysicalInfoGet(int broadcastingType, string freqChannelNo, string tp)
        {
            // Logged with the same three values as the start and stop requests.
            _log.Info("ChannelPhysicalInfoGet:broadcastingType=" + broadcastingType.ToString()
                + " freqChannelNo=" + freqChannelNo + " tp=" + tp, this);
            // Takes the same arguments as the start request, in the same order.
            ChannelPhysicalInfoGetRequest reques = new ChannelPhysicalInfoGetRequest(broadcastingType, freqChannelNo, tp);
            // The confirmation comes back through ChannelPhysicalInfoGetUpdate.
            DoProcessAsync(reques);
           
        }

        private void ChannelPhysicalInfoGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (ChannelPhysicalInfoGetUpdate != null)
            {
                _log.Info("ChannelPhysicalInfoGet back", this);
                ChannelPhysicalInfoGetUpdate(this, e);
            }

        }

        //频道移动取得取消

        public event EventHandler<AsyncEventWithDataArgs<ChannelPhysicalInfoGetStopResponse>> ChannelPhysicalInfoGetStopUpdate;

        /// <summary>
        /// 频道移动取得停止
        /// </summary>
        /// <param name="broadcastingType"></param>
        /// <param name="freqChannelNo"></param>
        /// <param name="tp"></param>
        public void ChannelPhysicalInfoGetStop(int broadcastingType, string freqChannelNo, string tp)
        {
            // Logged with the same three values as the start and get requests.
            _log.Info("ChannelPhysicalInfoGetStop:broadcastingType=" + broadcastingType.ToString()
                + " freqChannelNo=" + freqChannelNo + " tp=" + tp, this);
            // Takes the same arguments as the start request, so a stop can name the same channel.
            ChannelPhysicalInfoGetStopRequest reques = new ChannelPhysicalInfoGetStopRequest(broadcastingType, freqChannelNo, tp);
            // The reply reaches ChannelPhysicalInfoGetStopBack as the bare response object.
            DoProcessAsync(reques);
        }
        private void ChannelPhysicalInfoGetStopBack(object obj)
        {
            // The argument here is the response itself. If it is of another type, the cast gives
            // null and subscribers receive args with null data.
            ChannelPhysicalInfoGetStopResponse e = obj as ChannelPhysicalInfoGetStopResponse;
            // If no one subscribes, the stop reply is dropped without a log line.
            if (ChannelPhysicalInfoGetStopUpdate != null)
            {
                _log.Info("ChannelPhysicalInfoGetStopUpdate", this);
                // The args are built with no state object and a false flag, unlike the
                // pass-through handlers.
                ChannelPhysicalInfoGetStopUpdate(this, new AsyncEventWithDataArgs<ChannelPhysicalInfoGetStopResponse>(e, null, false));
            }
        }

        /// <summary>
        /// Raised by EventRelayInfoGetBack with the model's args unchanged.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> EventRelayInfoGetUpdate;

        /// <summary>
        /// 取得EventRelay信息
        /// </summary>
        public void EventRelayInfoGet()
        {
            // Logged before the request is built.
            _log.Info("EventRelayInfoGet begin", this);
            EventRelayInfoGetRequest eventrelayinfogetRequest = new EventRelayInfoGetRequest();
            // The value comes back through EventRelayInfoGetUpdate.
            DoProcessAsync(eventrelayinfogetRequest);
        }

        private void EventRelayInfoGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (EventRelayInfoGetUpdate != null)
            {
                _log.Info("EventRelayInfoGetUpdate", this);
                EventRelayInfoGetUpdate(this, e);
            }

        }


        /// <summary>
        /// Raised by EventRelayInfoSetBack once the set reply arrives.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> EventRelayInfoSetUpdate;

        /// <summary>
        /// 设定EventRelay信息
        /// </summary>
        /// <param name="eventRelayInfo">eventRelayInfo值</param>
        public void EventRelayInfoSet(int eventRelayInfo)
        {
            // The value is logged as a number.
            _log.Info("EventRelayInfoSet:eventRelayInfo=" + eventRelayInfo.ToString(), this);
            // The int is passed to the request as given.
            EventRelayInfoSetRequest eventrelayinfosetRequest = new EventRelayInfoSetRequest(eventRelayInfo);
            DoProcessAsync(eventrelayinfosetRequest);
        }
        private void EventRelayInfoSetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (EventRelayInfoSetUpdate != null)
            {
                _log.Info("EventRelayInfoSetUpdate", this);
                EventRelayInfoSetUpdate(this, e);
            }
        }
        
        /// <summary>
        /// Raised by DownloadingPermissionGetBack with the model's args.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> DownloadingPermissionGetUpdate;
        
        /// <summary>
        /// 取得允许/禁止显示QdData。
        /// </summary>
        public void DownloadingPermissionGet()
        {
            // Logged before the request is built.
            _log.Info("DownloadingPermissionGet begin", this);
            DownloadingPermissionGetRequest downloadingpermissiongetRequest = new DownloadingPermissionGetRequest();
            // The permission state comes back through DownloadingPermissionGetUpdate.
            DoProcessAsync(downloadingpermissiongetRequest);
        }
        private void DownloadingPermissionGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (DownloadingPermissionGetUpdate != null)
            {
                _log.Info("DownloadingPermissionGetUpdate", this);
                DownloadingPermissionGetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by DownloadingPermissionSetBack when the set reply arrives.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> DownloadingPermissionSetUpdate;   
        
        /// <summary>
        /// 设定允许/禁止显示QdData。
        /// </summary>
        /// <param name="permission">0：禁止显示 1：允许显示</param>
        public void DownloadingPermissionSet(int permission)
        {
            // The permission value is logged as a number.
            _log.Info("DownloadingPermissionSet:permission=" + permission.ToString(), this);
            // The value is not limited to 0 or 1 here and is passed on as given.
            DownloadingPermissionSetRequest downloadingpermissionsetRequest = new DownloadingPermissionSetRequest(permission);
            DoProcessAsync(downloadingpermissionsetRequest);
        }
        private void DownloadingPermissionSetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (DownloadingPermissionSetUpdate != null)
            {
                _log.Info("DownloadingPermissionSetUpdate", this);
                DownloadingPermissionSetUpdate(this, e);
            }
        }     
         
        /// <summary>
        /// Raised by BSPowerSupplyGetBack with the model's args.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> BSPowerSupplyGetUpdate;

        /// <summary>
        /// 取得BS电源供给ON/OFF状态
        /// </summary>
        public void BSPowerSupplyGet()
        {
            // Logged before the request is built.
            _log.Info("BSPowerSupplyGet begin", this);
            BsPowerSupplyGetRequest bspowersupplygetRequest = new BsPowerSupplyGetRequest();
            // The ON/OFF state comes back through BSPowerSupplyGetUpdate.
            DoProcessAsync(bspowersupplygetRequest);
        }
        private void BSPowerSupplyGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (BSPowerSupplyGetUpdate != null)
            {
                _log.Info("BSPowerSupplyGetUpdate", this);
                BSPowerSupplyGetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by BSPowerSupplySetBack when the set reply arrives.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> BSPowerSupplySetUpdate;

        /// <summary>
        /// BS电源供给ON/OFF设定
        /// </summary>
        /// <param name="enable">0:OFF 1:ON</param>
        public void BSPowerSupplySet(string enable)
        {
            // The string is logged as given. A null enable adds nothing to the text.
            _log.Info("BSPowerSupplySet: enable=" + enable, this);
            // enable is sent as a string, "0" or "1" according to the doc comment.
            BsPowerSupplySetRequest bspowersupplysetRequest = new BsPowerSupplySetRequest(enable);
            // The outcome comes back as BsPowerSupplySetResponse.
            DoProcessAsync(bspowersupplysetRequest);
        }
        private void BSPowerSupplySetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (BSPowerSupplySetUpdate != null)
            {
                _log.Info("BSPowerSupplySetUpdate", this);
                BSPowerSupplySetUpdate(this, e);
            }
        }


        /// <summary>
        /// The event name is all lowercase, and subscribers must use it as declared.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> parentalratinginfogetUpdate;


        /// <summary>
        /// 家长限制等级信息取得
        /// </summary>
        public object ParentalRatingInfoGet()
        {
            // Logged before the request is built.
            _log.Info("ParentalRatingInfoGet begin", this);
            ParentalRatingInfoGetRequest request = new ParentalRatingInfoGetRequest();
            // The direct result of ProcessAsync is returned as well as the later
            // parentalratinginfogetUpdate event.
            return DoProcessAsync(request);
        }
        private void ParentalRatingInfoGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (parentalratinginfogetUpdate != null)
            {
                _log.Info("parentalratinginfogetUpdate", this);
                parentalratinginfogetUpdate(this, e);
            }
        }

        /// <summary>
        /// The lowercase name matches the other parental rating events.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> parentalratinginfosetUpdate;
        /// <summary>
        /// 家长限制等级信息设定
        /// </summary>
        public void ParentalRatingInfoSet(int parentratinginfo)
        {
            // The rating is logged as a number.
            _log.Info("ParentalRatingInfoSet:parentratinginfo=" + parentratinginfo.ToString(), this);
            // The rating int is passed to the request as given.
            ParentalRatingInfoSetRequest request = new ParentalRatingInfoSetRequest(parentratinginfo);
            DoProcessAsync(request);
        }
        /// <summary>
        /// This handler is public, so outside code can raise parentalratinginfosetUpdate through
        /// it.
        /// </summary>
        public void ParentalRatingInfoSetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (parentalratinginfosetUpdate != null)
            {
                _log.Info("parentalratinginfosetUpdate", this);
                parentalratinginfosetUpdate(this, e);
            }
        }
  
        /// <summary>
        /// Raised by ParentalRatingPasswordSetBack when the update reply arrives.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> parentalratingpasswordsetUpdate;
        /// <summary>
        /// 家长限制等级信息密码更新
        /// </summary>
        public void ParentalRatingPasswordSet(string oldpassword, string newpassword)
        {
            // Only the method name is logged, so neither password is written to the log.
            _log.Info("ParentalRatingPasswordSet", this);
            // The old and new passwords go into the request in that order.
            ParentalRatingPasswordSetRequest request = new ParentalRatingPasswordSetRequest(oldpassword, newpassword);
            // The outcome comes back through parentalratingpasswordsetUpdate.
            DoProcessAsync(request);
        }
        private void ParentalRatingPasswordSetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (parentalratingpasswordsetUpdate != null)
            {
                _log.Info("parentalratingpasswordsetUpdate", this);
                parentalratingpasswordsetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by ParentalRatingPasswordGetBack with the model's args.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> parentalratingpasswordgetUpdate;
        /// <summary>
        /// 家长限制等级信息密码取得
        /// </summary>
        public void ParentalRatingPasswordGet()
        {
            // This request method writes no log line before sending.
            ParentalRatingPasswordGetRequest request = new ParentalRatingPasswordGetRequest();
            // The result comes back only through parentalratingpasswordgetUpdate.
            DoProcessAsync(request);
        }
        private void ParentalRatingPasswordGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (parentalratingpasswordgetUpdate != null)
            {
                _log.Info("parentalratingpasswordgetUpdate", this);
                parentalratingpasswordgetUpdate(this, e);
            }
        }

        /// <summary>
        /// 加扰解除
        /// </summary>
        public void BCASInfoGet()
        {
            // Sent with no arguments and no log line.
            BcasInfoGetRequest request = new BcasInfoGetRequest();
            // The reply comes back as BcasInfoGetResponse.
            DoProcessAsync(request);
        }

        /// <summary>
        /// The event is declared after the method that triggers it. Declaration order does not
        /// matter in C#.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> BcasInfoGetUpdate;
        private void BCASInfoGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (BcasInfoGetUpdate != null)
            {
                _log.Info("BcasInfoGetUpdate", this);
                BcasInfoGetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by CSBoardListGetStartBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> CSBoardListGetStartUpdate;

        /// <summary>
        /// 公告更新情报取得开始
        /// </summary>
        public void CSBoardListGetStart(int networkId)
        {
            // The label and value in this log line run together without =.
            _log.Info("CSBoardListGetStart: networkId" + networkId.ToString(), this);
            // The network id goes into the request unchanged.
            BoardListGetStartRequest request = new BoardListGetStartRequest(networkId);
            DoProcessAsync(request);
        }
        private void CSBoardListGetStartBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (CSBoardListGetStartUpdate != null)
            {
                _log.Info("CSBoardListGetStartUpdate", this);
                CSBoardListGetStartUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by CSBoardListGetStopBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> CSBoardListGetStopUpdate;

        /// <summary>
        /// 公告更新情报取得停止
        /// </summary>
        public void CSBoardListGetStop(int networdId)
        {
            // The parameter is spelled networdId, but it is logged under the label networkId.
            _log.Info("CSBoardListGetStop networkId=" + networdId.ToString(),this);
            // The stop request takes the same id as the start request.
            BoardListGetStopRequest request = new BoardListGetStopRequest(networdId);
            DoProcessAsync(request);
        }
        private void CSBoardListGetStopBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (CSBoardListGetStopUpdate != null)
            {
                _log.Info("CSBoardListGetStopUpdate", this);
                CSBoardListGetStopUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by CSBoardListGetBack with the list reply.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> CSBoardListGetUpdate;

        /// <summary>
        /// 公告更新情报取得
        /// </summary>
        /// <param name="networkId"></param>
        public void CSBoardListGet(int networkId)
        {
            // Logged with the network id before sending.
            _log.Info("CSBoardListGet: networkId=" + networkId.ToString(), this);
            BoardListGetRequest request = new BoardListGetRequest(networkId);
            // The list comes back as BoardListGetResponse.
            DoProcessAsync(request);
        }
        private void CSBoardListGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (CSBoardListGetUpdate != null)
            {
                _log.Info("CSBoardListGetUpdate", this);
                CSBoardListGetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by CSBoardMessageGetStartBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> CSBoardMessageGetStartUpdate;

        /// <summary>
        /// 请求公告取得开始
        /// </summary>
        public void CSBoardMessageGetStart(int networkId)
        {
            // Logged with the network id before sending.
            _log.Info("CSBoardMessageGetStart: networkId=" + networkId.ToString(), this);
            BoardMessageGetStartRequest request = new BoardMessageGetStartRequest(networkId);
            DoProcessAsync(request);
        }
        private void CSBoardMessageGetStartBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (CSBoardMessageGetStartUpdate != null)
            {
                _log.Info("CSBoardMessageGetStartUpdate", this);
                CSBoardMessageGetStartUpdate(this, e);
            }
        }



        /// <summary>
        /// Raised by CSBoardMessageGetStopBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> CSBoardMessageGetStopUpdate;

        /// <summary>
        /// 请求公告取得停止
        /// </summary>
        public void CSBoardMessageGetStop(int networkId)
        {
            // Logged with the network id before sending.
            _log.Info("CSBoardMessageGetStop:networkId=" + networkId.ToString(), this);
            BoardMessageGetStopRequest request = new BoardMessageGetStopRequest(networkId);
            DoProcessAsync(request);
        }
        private void CSBoardMessageGetStopBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (CSBoardMessageGetStopUpdate != null)
            {
                _log.Info("CSBoardMessageGetStopUpdate", this);
                CSBoardMessageGetStopUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by CSBoardMessageGetBack with the message reply.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> CSBoardMessageGetUpdate;

        /// <summary>
        /// 请求CS通知信息取得
        /// </summary>..
        public void CSBoardMessageGet(int networkid, int informationid)
        {
            // Both ids are logged. The second label is followed by a colon instead of =.
            _log.Info("CSBoardMessageGet: networkId=" + networkid.ToString()
                + " informationid:" + informationid.ToString(), this);
            // The network id comes first in the request, then the information id.
            BoardMessageGetRequest request = new BoardMessageGetRequest(networkid, informationid);
            DoProcessAsync(request);
        }
        private void CSBoardMessageGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (CSBoardMessageGetUpdate != null)
            {
                _log.Info("CSBoardMessageGetUpdate", this);
                CSBoardMessageGetUpdate(this, e);
            }
        }

        /// <summary>
        /// 邮件一览信息取得
        /// </summary>
        public void MailListGet()
        {
            // Sent with no arguments and no log line.
            MailListGetRequest request = new MailListGetRequest();
            DoProcessAsync(request);

        }
        /// <summary>
        /// Raised by MailListGetBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> MailListGetUpdate;
        private void MailListGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (MailListGetUpdate != null)
            {
                _log.Info("MailListGetUpdate", this);
                MailListGetUpdate(this, e);
            }
        }



        /// <summary>
        /// Raised by MailInfoGetBack, which writes no log line.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> MailInfoGetUpdate;

        /// <summary>
        /// 邮件信息取得
        /// </summary>
        public void MailInfoGet(int cardId, int caBroadcasterGroupId, int messageId)
        {
            // The three ids are logged. The messageId label has no separator before its value.
            _log.Info("MailInfoGet: cardId=" + cardId.ToString()
                + " caBroadcasterGroupId:" + caBroadcasterGroupId.ToString()
                + " messageId" + messageId.ToString(), this);

            // The ids go into the request in the order card, broadcaster group, message.
            MailInfoGetRequest request = new MailInfoGetRequest(cardId, caBroadcasterGroupId, messageId);
            DoProcessAsync(request);
        }
        private void MailInfoGetBack(object obj)
        {
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (MailInfoGetUpdate != null)
            {
                MailInfoGetUpdate(this, e);
            }
        }

        /// <summary>
        /// 邮件删除
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<MailDeleteResponse>> MailDeleteUpdate;
        /// <summary>
        /// Takes the same three ids as MailInfoGet, in the same order.
        /// </summary>
        public void MailDelete(int cardId, int caBroadcasterGroupId, int messageId)
        {
            _log.Info("MailDelete: cardId=" + cardId.ToString()
                + " caBroadcasterGroupId:" + caBroadcasterGroupId.ToString()
                + " messageId" + messageId.ToString(), this);

            // The delete request is built from the same id triple that MailInfoGet uses.
            MailDeleteRequest request = new MailDeleteRequest(cardId, caBroadcasterGroupId, messageId);
            // The reply reaches MailDeleteBack as the bare response, not as args.
            DoProcessAsync(request);
        }
        private void MailDeleteBack(object obj)
        {
            // MailDelete replies reach here as bare response objects. A value of another type
            // becomes null in the args.
            MailDeleteResponse e = obj as MailDeleteResponse;
            // If no one subscribes, the delete result is dropped without a log line.
            if (MailDeleteUpdate != null)
            {
                _log.Info("MailDeleteUpdate", this);
                // New args are built around the typed response, so subscribers get
                // MailDeleteResponse without a cast.
                MailDeleteUpdate(this, new AsyncEventWithDataArgs<MailDeleteResponse>(e, null, false));
            }
        }

        //DMP
        public event EventHandler<AsyncEventWithDataArgs<object>> dmpAutoRegisterInfogetUpdate;
        /// <summary>
        /// 自动登录信息获取
        /// </summary>
        /// 
        public void DMPAutoRegisterInfoGet()
        {
            // Logged before the request is built.
            _log.Info("DMPAutoRegisterInfoGet begin", this);
            DMPAutoRegisterInfoGetRequest request = new DMPAutoRegisterInfoGetRequest();
            DoProcessAsync(request);
        }

        /// <summary>
        /// Logs before the subscriber check, like the other DMP and remote handlers.
        /// </summary>
        private void DMPAutoRegisterInfoGetBack(object obj)
        {
            _log.Info("DMPAutoRegisterInfoGet back", this);
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (dmpAutoRegisterInfogetUpdate != null)
            {
                dmpAutoRegisterInfogetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by DMPAutoRegisterInfoSetBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> dmpAutoRegisterInfosetUpdate;
        /// <summary>
        /// 自动登录信息设定
        /// </summary>
        /// <param name="autoregister"></param>
        public void DMPAutoRegisterInfoSet(int autoregister)
        {
            // The value follows the label directly, with no separator.
            _log.Info("DMPAutoRegisterInfoset" + autoregister.ToString(), this);
            // The request takes the setting as a string, so the int is converted with ToString.
            DMPAutoRegisterInfoSetRequest request = new DMPAutoRegisterInfoSetRequest(autoregister.ToString());
            // The reply comes back as DMPAutoRegisterInfoSetResponse.
            DoProcessAsync(request);
        }
        private void DMPAutoRegisterInfoSetBack(object obj)
        {
            _log.Info("DMPAutoRegisterInfoset back", this);
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (dmpAutoRegisterInfosetUpdate != null)
            {
                dmpAutoRegisterInfosetUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by DMPListGetBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> dmpListGetUpdate;
        /// <summary>
        /// DMP登录硬件获取
        /// </summary>
        /// 
        public void DMPListGet()
        {
            // Logged before the request is built.
            _log.Info("DMPListGet begin", this);
            DMPListGetRequest request = new DMPListGetRequest();
            // The list comes back through dmpListGetUpdate.
            DoProcessAsync(request);
        }

        private void DMPListGetBack(object obj)
        {
            _log.Info("DMPListGet back", this);
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (dmpListGetUpdate != null)
            {
                dmpListGetUpdate(this, e);
            }
        }

        /// <summary>
        /// The event name is spelled dmpRegsiterUpdate, and subscribers must use that spelling.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> dmpRegsiterUpdate;
        /// <summary>
        /// DMP登录
        /// </summary>
        /// 
        public void DMPRegister(string macAddr)
        {
            // Only the start is logged here. The MAC address is not written, unlike in DMPRelease.
            _log.Info("DMPRegister begin", this);
            // The MAC string goes into the request unchanged.
            DMPRegisterRequest request = new DMPRegisterRequest(macAddr);
            DoProcessAsync(request);
        }

        private void DMPRegisterBack(object obj)
        {
            _log.Info("DMPRegister back", this);
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (dmpRegsiterUpdate != null)
            {
                dmpRegsiterUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by DMPReleaseBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> dmpReleaseUpdate;
        /// <summary>
        /// DMP解除
        /// </summary>
        public void DMPRelease(string macAddr)
        {
            // The MAC address is written into the log line.
            _log.Info("DMPRelease begin-" + macAddr, this);
            // The same MAC string that was logged goes into the request.
            DMPReleaseRequest request = new DMPReleaseRequest(macAddr);
            DoProcessAsync(request);
        }

        private void DMPReleaseBack(object obj)
        {
            _log.Info("DMPRelease back", this);
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (dmpReleaseUpdate != null)
            {
                dmpReleaseUpdate(this, e);
            }
        }

        /// <summary>
        /// Raised by RemoteListGetBack.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> remotelistGetUpdate;
        /// <summary>
        /// Remote登录硬件获取
        /// </summary>
        /// 
        public void RemoteListGet()
        {
            // Logged before the request is built.
            _log.Info("RemoteListGet begin-", this);
            RemoteListGetRequest request = new RemoteListGetRequest();
            // The list comes back through remotelistGetUpdate.
            DoProcessAsync(request);
        }

        private void RemoteListGetBack(object obj)
        {
            _log.Info("RemoteListGet back", this);
            // Args from the model, passed through unchanged.
            AsyncEventWithDataArgs<object> e = obj as AsyncEventWithDataArgs<object>;
            if (remotelistGetUpdate != null)
            {
                remotelistGetUpdate(this, e);
            }
        }

        /// <summary>
        /// Unlike the request methods, this one sends no request object and has no matching event.
        /// </summary>
        public void ShowWeb()
        {
            // When there is no model, ShowWeb does nothing.
            if (_deviceSettingModel != null)
                try
                {
                    // The call goes straight to the model, not through DoProcessAsync, so nothing
                    // comes back through the Completed handler for it.
                    _deviceSettingModel.ShowWeb();
                }
                catch (Exception ex)
                {
                    // Any exception from ShowWeb is caught, logged at Info level by message only,
                    // and not rethrown.
                    _log.Info(ex.Message, this);
                }
        }

    }

}
