/*
 * Sends a request built from a channel's network, transport stream and service ids through a fresh
 * pass-through agent from the device, and returns a handle that pairs that agent with its request
 * handle so the request can be cancelled later.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
	partial class NvrWebEpgPfAgent : EventRaiserBase
	{
		private IDevice device;
		private EpgPfParser epgPfParser;
		public NvrWebEpgPfAgent(IDevice device)
		{
			this.device = device;
			this.epgPfParser = new EpgPfParser();
		}

		public event EventHandler<Common.AsyncEventWithDataArgs<object>> GetEitPfAsyncCompleted;
		public object GetEitPfAsync(Channel channel)
		{
			int onid = channel.networkId;
			int tsid = channel.transportStreamId;
			int sid = channel.serviceId;

			var agent = device.CreatePassThroughAgent();
			agent.Completed += GetEitPfBackgroundWorker_RunWorkerCompleted;

			EitPfGetRequest request = new EitPfGetRequest(onid, tsid, sid);

			var handle = agent.ProcessAsync(request, null);
			List<object> result = new List<object>()
			{
				agent,
				handle
			};
			return result;
		}

		public void CancelGetEitPfAsync(object handle)
		{
			// Expects exactly the list returned by GetEitPfAsync, with the agent at index 0 and
			// the request handle at index 1.
			var list = (List<object>)handle;
			var agent = (IPassThroughAccess)list[0];
			var passThroughHandle = list[1];
			agent.Cancel(passThroughHandle);
		}
	}
}
