/*
 * Acts as the channel-logo agent for a device without logo support: each fetch reports completion
 * at once with empty arguments, and nothing is ever pending.
 */
using System.Collections.Generic;
using System.IO;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
	internal sealed class NonSupportChannelLogoAgent : NvrChannelLogoAgentBase
	{
		public NonSupportChannelLogoAgent(IDevice device, IChannelLogoDecoder decoder = null, Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> cacheAgentList = null)
			: base(device, decoder, cacheAgentList)
		{
		}

		/// <summary>
		/// Always false, because GetAsync completes inside its own call.
		/// </summary>
		public override bool IsGetting
		{
			get { return false; }
		}

		public override void GetAsync()
		{
			this.OnCompleted(new AsyncEventWithNoDataArgs(null, false, null));
		}

		public override void CancelGetAsync()
		{
			//Do nothing.
		}
	}
}
