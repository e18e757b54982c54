using System;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Sends one reservation made from the guide to its recorder (through ComDef's
    /// ScheduleEditor, which adjusts the quality to the recorder) and reports the recorder's
    /// answer through Created. EPGDeviceManager chains one per request.
    /// </summary>
    public class ScheduleDataMgr
    {
        private readonly DeviceService _deviceService;
        private readonly Obrinix.Presentation.ComDef.ScheduleEditor _editor = new Obrinix.Presentation.ComDef.ScheduleEditor();

        public event EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> Created;

        public ScheduleDataMgr(DeviceService deviceService)
        {
            _deviceService = deviceService;
            _editor.CreateScheduleComepleteEvent += (s, e) =>
            {
                if (Created != null)
                {
                    Created(this, e);
                }
            };
        }

        public void CreateSchedule(ReservedInfoCreateRequest request)
        {
            _editor.CreateSchedule(_deviceService, request);
        }
    }
}
