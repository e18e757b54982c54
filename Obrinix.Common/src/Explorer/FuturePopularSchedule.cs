/*
 * Mutable record of one upcoming broadcast with its score, exposed as public fields rather than
 * properties.
 */
using System;

namespace Obrinix.Common.Explorer
{
	public class FuturePopularSchedule
	{
		public BroadcastingType BroadcastingType;
		public Int32 ServiceId;
		public DateTime StartDate;
		public DateTime EndDate;
		public Int32 Score;
		public string Title;
		public Int32 ChannelNum;
		public string ChannelName;
	}
}
