/*
 * Supplies a date and time for a device. Update takes the PC clock for disconnected devices and
 * for connected non-Timeline devices. For connected Timeline devices it sends a CurrDateGetRequest
 * through the device's config service and takes the time from the reply. Successful paths store
 * the time in nowTime, set isLoad, and raise LoadComplete and then Completed with the time as a
 * string. Failed replies raise Completed with null, and LoadComplete as well except when the reply
 * data is null. The isUpdate flag stops a second request from going out while one is outstanding.
 */
using System;

using System.Diagnostics;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    using System;
    using System.Windows.Controls;
    using System.Diagnostics;
    using System.Windows;
    using System.Management; 
    using System.Xml.Schema;

    using Microsoft.Win32;
    using Obrinix.Common;
    using Obrinix.Common.Setting;
    using Obrinix.Common.Setting.WebApi;
    using Obrinix.Common.Utility;
    using Obrinix.Business;

    using Obrinix.Presentation.ComDef.Utility;
    using System.Windows.Threading;
    using Obrinix.Presentation;
    using Obrinix.Presentation.ComDef;

    /// <summary>
    /// 현재 날짜 및 시간 핸들러
    /// Device 날짜 요청 핸들러임
    /// </summary>
    public class DateTimeMode : EventRaiserBase
    {
        /// <summary>
        /// Device Entry
        /// </summary>
        private DeviceService localds;

        /// <summary>
        /// 업데이트 여부
        /// </summary>
        private bool isUpdate;

        /// <summary>
        /// 날짜 업데이트 여부
        /// </summary>
        private bool isLoad = false;

        /// <summary>
        /// UI Dispatcher
        /// </summary>
        private Dispatcher uidispatcher;

        /// <summary>
        /// 데이터 로드 완료 이벤트
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> LoadComplete;

        /// <summary>
        /// 디바이스 UDN 가져오기
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Read on each call from the DeviceService given to the constructor.
                return localds.Properties.Id;
            }
        }

        /// <summary>
        /// 완료 이벤트
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> Completed;


        /// <summary>
        /// 현재 시간
        /// </summary>
        private DateTime nowTime = DateTime.Now;

        /// <summary>
        /// PreSentation
        /// </summary>
        private PresentationLog log = new PresentationLog(LoggerConfig.Debug);
        

        /// <summary>
        /// 생성자
        /// </summary>
        public DateTimeMode(DeviceService ds)
            : base()
        {
            localds = ds;
            // Captures the dispatcher of the constructing thread; the disconnected path of Update
            // posts its events there, so constructing on the UI thread makes them fire on it.
            uidispatcher = Dispatcher.CurrentDispatcher;
        }

         /// <summary>
        /// 디바이스 타임 가져오기
        /// </summary>
        /// <returns>디바이스의 날짜</returns>
        public DateTime GetDeviceDateTime()
        {
            // Before any Update this converts the time the object was created, because nowTime is
            // initialised then.
            return OBRINIXTool.CovertDateTimeToJDataTime(this.nowTime);
        }

        /// <summary>
        /// 최신 데이터 여부
        /// </summary>
        /// <returns>최신 데이터 여부</returns>
        public bool IsLoad()
        {
            // Becomes true once any Update path stores a time and is never reset to false; a
            // failed device reply leaves it unchanged.
            return isLoad;
        }

        /// <summary>
        /// 디바이스에 시간요청
        /// </summary>
        /// <returns>성공 여부</returns>
        public bool Update()
        {
            bool isSucceed = false;

            // 디바이스 접속 확인
            IDeviceManager manager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Connection state comes from the single shared device manager, not from the
            // DeviceService itself.
            bool bisConnnected = manager.IsConnected(localds);

            // Disconnect 상태인 경우에는 PC에서 보낸 date를 리턴한다.
            if (!bisConnnected)
            {
                this.nowTime = DateTime.Now;
                isLoad = true;

                
                // Events are posted at Background priority, so they fire later on the captured
                // dispatcher rather than inside this call; here Completed carries the converted
                // time, unlike the other paths.
                this.uidispatcher.BeginInvoke(new Action(delegate()
                { 
                    this.FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                    this.FireEvent<AsyncEventWithDataArgs<object>>(Completed, new AsyncEventWithDataArgs<object>(GetDeviceDateTime().ToString(), null));
                }),DispatcherPriority.Background,new object[]{});

                return true;
            }

            // Connected non-Timeline devices also use the PC time, but both events fire
            // synchronously inside this call with the unconverted time.
            if (localds.Properties.DeviceType != Obrinix.Common.DeviceType.Timeline)
            {
                isLoad = true;
                this.nowTime = DateTime.Now;

                this.FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                this.FireEvent<AsyncEventWithDataArgs<object>>(Completed, new AsyncEventWithDataArgs<object>(this.nowTime.ToString(), null));
                isSucceed = true;
            }
            else
            {
                // Config Service 생성
                IPassThroughAccess access = localds.CreateConfigService();
                // Without a config service Update returns false and raises no event.
                if (access != null)
                {
                    EventHandler<AsyncEventWithDataArgs<object>> handle = null;
                    // handle is declared before it is assigned so the delegate can unsubscribe
                    // itself, which means each request is answered at most once.
                    handle = delegate(object s, AsyncEventWithDataArgs<object> e)
                    {
                        // Clearing the flag first lets a later Update send a new request whatever
                        // this reply holds.
                        isUpdate = false;

                        // 날짜 요청 수신 핸들러 제거
                        access.Completed -= handle;

                        // A null reply raises only Completed with null, without LoadComplete, and
                        // leaves nowTime and isLoad as they were.
                        if (e.Data != null)
                        {
                            Type MemberType = e.Data.GetType();

                            // Response Type을 가지고 온다.
                            ResponseAttribute response = (ResponseAttribute)Attribute.GetCustomAttribute(MemberType, typeof(ResponseAttribute));
                            // The attribute is used without a null check, so every reply type
                            // reaching here must carry ResponseAttribute; a non-binary reply of a
                            // type other than CurrDateGetResponse raises no event.
                            if (response.ResponseType != DataType.Binary)
                            {
                                if (MemberType == typeof(CurrDateGetResponse))
                                {
                                    CurrDateGetResponse curdata = e.Data as CurrDateGetResponse;

                                    // Success needs a non-null currDate and errorcode 0; otherwise
                                    // LoadComplete fires and Completed carries null, keeping the
                                    // previous time.
                                    if (curdata != null && curdata.currDate != null && curdata.errorcode == 0)
                                    {
                                        isLoad = true;
                                        this.nowTime = Convert.ToDateTime(curdata.currDate);

                                        this.FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                                        this.FireEvent<AsyncEventWithDataArgs<object>>(Completed, new AsyncEventWithDataArgs<object>(curdata.currDate.ToString(), null));
                                    }
                                    else
                                    {
                                        this.FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                                        this.FireEvent<AsyncEventWithDataArgs<object>>(Completed, new AsyncEventWithDataArgs<object>(null, null));
                                    }

                                    return;
                                }

                                
                            }
                            else
                            {
                                this.FireEvent<AsyncEventWithNoDataArgs>(LoadComplete, new AsyncEventWithNoDataArgs());
                                this.FireEvent<AsyncEventWithDataArgs<object>>(Completed, new AsyncEventWithDataArgs<object>(null, null));

                                return;
                            }
                        }
                        else
                            this.FireEvent<AsyncEventWithDataArgs<object>>(Completed, new AsyncEventWithDataArgs<object>(null, null));
                    };

                    // While a request is outstanding, a further Update sends nothing and
                    // subscribes nothing, yet still returns true.
                    if (!isUpdate)
                    {
                        // 날짜 요청 수신을 위한 핸들러 추가
                        access.Completed += handle;

                        this.isUpdate = true;

                        CurrDateGetRequest curreq = new CurrDateGetRequest();

                        // 날짜 요청 메시지 전송
                        access.ProcessAsync(curreq, null);
                    }
                    isSucceed = true;
                }
            }
            
            return isSucceed;
        }

        /// <summary>
        /// 단말 시간 정보
        /// </summary>
        public class ObrinixDeviceTime
        {
            /// <summary>
            /// Device UDN
            /// </summary>
            private string udnstring; 

            /// <summary>
            /// 현재 시간 
            /// </summary>
            private DateTime nowvalue;

            /// <summary>
            /// 성공 여부
            /// </summary>
            private bool succeed;

            /// <summary>
            /// Device UDN
            /// </summary>
            public string UDN { get { return udnstring; } set { udnstring = value; } }

            /// <summary>
            /// 생성자
            /// </summary>
            /// <param name="id">Device UDN</param>
            /// <param name="current">현재 시간</param>
            /// <param name="flag">성공여부</param>
            public ObrinixDeviceTime(string id, DateTime current, bool flag)
            {
                // The values are stored as given; only UDN has an accessor, so the time and flag
                // cannot be read outside this class.
                this.udnstring = id;
                this.nowvalue = current;
                this.succeed = flag;
            }
        }
    }
}
