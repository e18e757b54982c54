/*
 * Queues Action jobs on a worker; flushDiff defaults to long.MinValue when omitted.
 */
using System;
namespace Obrinix.Data.Agent
{
	interface IPxPlayerControlWorker
	{
		long FlushDiff { get; }
		uint ExecutedJobCounter { get; }

		uint Enqueue(Action job, long flushDiff = long.MinValue);
		void Dispose();
	}
}
