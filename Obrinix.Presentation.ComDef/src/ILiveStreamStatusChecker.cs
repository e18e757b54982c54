using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// The poller of the live stream status of the recorder being watched
    /// (LiveStreamStatusChecker.Instance).
    /// </summary>
    public interface ILiveStreamStatusChecker
    {
        VNTERRORCODE GetProperty(DeviceService ds, StatusPropertyType propertyType, out object outVal);
    }
}
