namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Service types a channel's serviceType carries (the broadcast service_type codes): a TV
    /// service, and a data-broadcast service.
    /// </summary>
    internal enum DataServiceType
    {
        SERVICE_VIDEO = 0x01,
        SERVICE_OTHER_DATACAST = 0xC0,
    }
}
