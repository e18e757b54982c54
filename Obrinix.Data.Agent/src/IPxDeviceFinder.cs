/*
 * Discovers devices asynchronously on one NIC address or on every NIC, reporting each found or
 * changed device through Updated, lost devices through Removed, and the end of a search through
 * Completed. IsGetting shows whether a search is running, and CancelAsyncFind stops it.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;
namespace Obrinix.Data.Agent
{
	public interface IPxDeviceFinder
	{
		event EventHandler<AsyncEventWithDataArgs<IPxDevice>> Updated;
		event EventHandler<AsyncEventWithDataArgs<IPxDevice>> Removed;
		event EventHandler<AsyncEventWithNoDataArgs> Completed;

		bool IsGetting { get; }
		string NicIpAddress { get; }
		int NumberOfDetectedNetworkDeviceByPx { get; }
		void StartAsyncFind(string nicAddr);
		void StartAsyncFindForAllNic();
		void CancelAsyncFind();
		List<IPxDevice> LoadRegisteredDevices(string mainDeviceId, List<string> registeredDeviceIds);
		IPxDevice CreateLocalDevice();
	}
}
