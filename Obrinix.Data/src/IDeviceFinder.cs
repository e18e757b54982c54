/*
 * Device discovery agent. Its inherited Updated event carries one IDevice at a time and Removed
 * carries a string. GetAsync can be limited to one NIC address or run across all NICs.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Data
{
    public interface IDeviceFinder : IAgent<IDevice>
    {
        event System.EventHandler<AsyncEventWithDataArgs<string>> Removed;
        string NicIpAddress { get; }
        void GetAsync(string nicIpAddr);
        void GetAsyncForAllNic();
        int NumberOfDetectedNetworkDeviceByPx { get; }
        List<IDevice> LoadRegisteredDevices(string mainDeviceId, List<string> registeredDeviceIds);
        IDevice CreateLocalDevice();
    }
}
