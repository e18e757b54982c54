/*
 * Runs EPG database queries and exposes the result rows through an enumerator whose single event
 * object reads values from the live reader. The async path runs the query and a caller-supplied
 * function on a worker task. It then posts the result or exception back to the UI dispatcher and
 * raises ExecutedQuery there, unless the returned cancellation source was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
	class NvrWebEpgQueryAgent : EventRaiserBase
	{
		private IEpgDbManager epgDbManager;
		public NvrWebEpgQueryAgent(IEpgDbManager epgDbManager)
		{
			this.epgDbManager = epgDbManager;
		}
		public event EventHandler<Common.AsyncEventWithDataArgs<object>> ExecutedQuery;
		public object ExecuteQueryAsync(string query, Func<IEnumerator<EpgEvent>, object> func)
		{
			var cancellationTokenSource = new CancellationTokenSource();
			TaskExtension.ExecuteStartNew(Task.Factory, () =>
			{
				OBRINIXUtil.SetCurrentThreadCultureInfo();
				object r = null;
				Exception error = null;
				try
				{
					EpgEventEnumrator enumerator = new EpgEventEnumrator(epgDbManager, query);
					r = func(enumerator);
					enumerator.Dispose();
				}
				catch (Exception ex)
				{
					error = ex;
				}

				TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
				{
					// Cancellation only suppresses this event, because the query and func have
					// already run to completion on the worker task.
					if (!cancellationTokenSource.IsCancellationRequested)
					{
						AsyncEventWithDataArgs<object> args = error == null
							? new AsyncEventWithDataArgs<object>(r, null, false, cancellationTokenSource, null)
							: new AsyncEventWithDataArgs<object>(null, error, false, cancellationTokenSource, null);
						FireEvent<AsyncEventWithDataArgs<object>>(ExecutedQuery, args);
					}
				}, DispatcherPriority.Background);
			});
			return cancellationTokenSource;
		}
		public void CancelExecuteQuery(object handle)
		{
			// The handle must be the CancellationTokenSource returned by ExecuteQueryAsync; any
			// other object leaves cts null.
			CancellationTokenSource cts = handle as CancellationTokenSource;
			cts.Cancel();
		}

		public IEnumerator<EpgEvent> ExecuteQuery(string query)
		{
			using (var method = new MethodInOut("[NvrWebEpgQueryAgent] ExecuteQuery({0})", query))
			{
				IEnumerator<EpgEvent> result = null;
				try
				{
					// The caller owns the returned enumerator and must dispose it so the
					// underlying reader is destroyed.
					result = new EpgEventEnumrator(epgDbManager, query);
				}
				catch (Exception ex)
				{
					method.Error(ex);
					throw;
				}
				method.Result("");
				return result;
			}
		}

		internal class EpgEventImp : EpgEvent
		{
			public EpgEventImp(IEpgInfoReader reader)
			{
				Reader = reader;
			}

			public IEpgInfoReader Reader { get; private set; }
			public override T GetPropertyValue<T>(Obrinix.Common.DBProperty property)
			{
				return Reader.GetPropertyValue<T>(property);
			}
		}

		internal class EpgEventEnumrator : IEnumerator<EpgEvent>
		{
			private IEpgDbManager epgDbManager;
			private IEpgInfoReader epgReader;
			/// <summary>
			/// One shared instance serves every row, and its values follow the reader's current
			/// row, so callers must copy any values they want to keep before the next MoveNext.
			/// </summary>
			private EpgEvent epgEvent;
			public EpgEventEnumrator(IEpgDbManager epgDbManager, string query)
			{
				this.epgDbManager = epgDbManager;
				epgReader = this.epgDbManager.ExecuteQuery(query);
				epgEvent = new EpgEventImp(epgReader);
			}

			public EpgEvent Current
			{
				get { return epgEvent; }
			}

			object System.Collections.IEnumerator.Current
			{
				get { return epgEvent; }
			}

			/// <summary>
			/// The null check makes a second Dispose a no-op.
			/// </summary>
			public void Dispose()
			{
				if (epgReader != null)
				{
					epgReader.Destroy();
					epgReader = null;
				}
			}

			public bool MoveNext()
			{
				return epgReader.Read();
			}

			public void Reset()
			{
				throw new NotSupportedException();
			}
		}
	}
}
