/*
 * Declares one event that raises SDK notifications carrying DtvEventArgs data.
 */
using System;
using Obrinix.Common;
using Pixela.DMx;
namespace Obrinix.Data.Agent
{
	interface IFireEvent
	{ 
		event EventHandler<AsyncEventWithDataArgs<DtvEventArgs>> SdkEvent;
	}
}
