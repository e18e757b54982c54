using System;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// Asks a recorder for the area it is set up for. Completed carries the area code, or the error
    /// and 0 when the recorder could not be asked. It is raised on the context that made the
    /// object.
    /// </summary>
    public class AreaInfo : EventRaiserBase
    {
        private DeviceService _device;

        public event EventHandler<AsyncEventWithDataArgs<int>> Completed;

        public AreaInfo(DeviceService device)
        {
            _device = device;
        }

        public void GetAreaInfo()
        {
            Task.Factory.StartNew(() =>
            {
                AsyncEventWithDataArgs<int> result;
                try
                {
                    IPassThroughAccess service = _device.CreateConfigService();
                    AsyncEventWithDataArgs<object> e = (AsyncEventWithDataArgs<object>)service.Process(new AreaInfoGetRequest(), null);
                    AreaInfoGetResponse response = e.Data as AreaInfoGetResponse;
                    result = (e.Error == null && response != null)
                        ? new AsyncEventWithDataArgs<int>(response.areaIdentifierCode)
                        : new AsyncEventWithDataArgs<int>(0, e.Error);
                }
                catch (Exception ex)
                {
                    result = new AsyncEventWithDataArgs<int>(0, ex);
                }
                FireEventOnUIContext(Completed, result);
            });
        }
    }
}
