namespace Obrinix.Presentation.ComDef
{
    using System;
    using System.Collections.Generic;
    using Obrinix.Business;
    using Obrinix.Common;
    using Obrinix.Common.Utility;

    /// <summary>
    /// 채널 로고 취득자
    /// </summary>
    public class ChannelLogoGetter
    {
        #region private 멤버 변수

        /// <summary>
        /// 이미 갱신 요청한 Device List
        /// </summary>
        private List<string> _updatedDeviceList = new List<string>();
        #endregion

        #region public 멤버 변수

        /// <summary>
        /// 채널 로고 취득 시 (지속) 발생 할 수 있는 이벤트 핸들러
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<System.Collections.Generic.IList<ChannelLogo>>> ChannelLogoGetUpdate;

        /// <summary>
        /// 채널 로고 취득 처리가 끝난 경우 발생하는 이벤트 핸들러
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<DeviceService>> ChannelLogoGetCompleted;
        #endregion

        /// <summary>
        /// 채널로고 처리 - 외부 사용에 대비해 public으로 선언 필요
        /// </summary>
        /// <param name="ds">장치 서비스</param>
        /// <param name="bForceUpdate">true이면 이미 갱신된 Device List에서도 다시 호출함</param>
        public VNTERRORCODE SearchChannelLogo(DeviceService ds, bool bForceUpdate = false)
        {
            // A missing device returns E_FAIL without raising any event.
            if (ds == null)
            {
                return VNTERRORCODE.E_FAIL;
            }

            //한번 갱신 후 갱신 요청 안하도록 수정함
            if (bForceUpdate != true)
            {
                bool bUpdated = false;
                for (int i = 0; i < _updatedDeviceList.Count; i++)
                {
                    // Linear search by Properties.Id; the list only grows, so lookup cost rises
                    // with each distinct device.
                    if (ds.Properties.Id.Equals(_updatedDeviceList[i]))
                    {
                        bUpdated = true;
                        break;
                    }
                }
                // An already requested device still raises ChannelLogoGetCompleted, so callers
                // waiting on the event always get a signal.
                if (bUpdated)
                {
                    if (ChannelLogoGetCompleted != null)
                    {
                        ChannelLogoGetCompleted(this, new AsyncEventWithDataArgs<DeviceService>(ds));
                    }
                    return VNTERRORCODE.S_FALSE;
                }
            }

            IChannelLogoService logoService = ds.ChannelLogoService;

            // Declared as null before the lambda is assigned so the delegate can refer to itself
            // and unsubscribe; each call adds its own one-shot handler.
            EventHandler<AsyncEventWithNoDataArgs> handlerComplete = null;
            handlerComplete = delegate
            {

                logoService.Completed -= handlerComplete;
                if (ChannelLogoGetCompleted != null)
                {
                    using (MethodInOut log = new MethodInOut("[{0}][ChannelLogoGetter] logoService.Completed",
                                                                                  ds.Properties.Name))
                    {
                        ChannelLogoGetCompleted(this, new AsyncEventWithDataArgs<DeviceService>(ds));
                        log.Result("");
                    }
                }
            };

            // Subscribed before UpdateAsync so a completion raised during the call is not missed.
            logoService.Completed += handlerComplete;

            //한번 갱신 후 갱신 요청 안하도록 수정함
            if (bForceUpdate != true)
            {
                // The device is marked as requested before the update finishes, so a second
                // non-forced call during an update only raises ChannelLogoGetCompleted at once and
                // returns S_FALSE. A forced call never adds the Id.
                _updatedDeviceList.Add(ds.Properties.Id);
            }
            logoService.UpdateAsync(false);

            return VNTERRORCODE.S_OK;
        }
    }
}
