/*
 * Acts as the chapter agent for a device without chapter support. A fetch posts work to the UI
 * context that raises GetChapterCompleted with an empty chapter for the record, while saving and
 * deleting throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;

using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
	internal class NonSupportChapterAgent : EventRaiserBase, IChapterAgent
	{
		IDevice device;

		/// <summary>
		/// Both decoders are accepted but ignored; only the device is kept.
		/// </summary>
		public NonSupportChapterAgent(IDevice device, IThumbnailMapDecoder thumbnialmapDecoder = null, INvrChapterDecoder chpDecoder = null)
		{
			this.device = device;
		}

		public event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;

#pragma warning disable 067
		public event EventHandler<AsyncEventWithNoDataArgs> SaveChapterCompleted;
#pragma warning restore 067

		public void GetChapterAsync(Record record)
		{
			// Raised later on the UI context at background priority, so subscribers see it after
			// this call returns, as with a real device.
			TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
			{
				// An empty read-only item list gives subscribers a usable chapter instead of null.
				Chapter res = new Chapter(record, new ReadOnlyCollection<Chapter.Item>(new List<Chapter.Item>()));

				FireEvent(GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(res, null));
			}, DispatcherPriority.Background);
		}

		/// <summary>
		/// Throws, so SaveChapterCompleted is never raised.
		/// </summary>
		public void SaveChapterAsync(string moveObjId, Chapter chp)
		{
			throw new NotImplementedException();
		}

		public void DeleteChapterAsync(Record record)
		{
			throw new NotImplementedException();
		}
	}
}
