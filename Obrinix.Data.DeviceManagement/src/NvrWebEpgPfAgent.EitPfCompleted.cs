using System;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
	partial class NvrWebEpgPfAgent
	{
		/// <summary>
		/// Completion of one EITPFGet request: the present/following sections are handed to the
		/// parser and its result is raised through GetEitPfAsyncCompleted.
		/// </summary>
		private void GetEitPfBackgroundWorker_RunWorkerCompleted(object sender, AsyncEventWithDataArgs<object> e)
		{
			object data = null;
			Exception error = e.Error;
			if (error == null && !e.Cancelled)
			{
				var response = e.Data as EitPfGetResponse;
				if (response != null && response.Data != null)
				{
					try
					{
						data = epgPfParser.Parse(response.Data);
					}
					catch (Exception ex)
					{
						error = ex;
					}
				}
			}
			FireEvent(GetEitPfAsyncCompleted, new AsyncEventWithDataArgs<object>(data, error, e.Cancelled, e.UserState, e.AppData));
		}
	}
}
