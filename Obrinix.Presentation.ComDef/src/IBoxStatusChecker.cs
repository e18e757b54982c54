using System;
using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// The poller of the recorders' box status (BoxStatusChecker.Instance).
    /// </summary>
    public interface IBoxStatusChecker
    {
        IUIPluginMgr PluginMgr { get; set; }

        /// <summary>
        /// Results come through BoxStatusCheckCompleted: a list of UPDATESERVICE for each device.
        /// </summary>
        VNTERRORCODE StartBoxStatusCheck(List<DeviceService> deviceList);

        event EventHandler<AsyncEventWithDataArgs<Dictionary<DeviceService, List<UPDATESERVICE>>>> BoxStatusCheckCompleted;

        bool CanDoPolling { get; }

        VNTERRORCODE GetProperty(DeviceService ds, StatusPropertyType propertyType, out object outVal);
    }
}
