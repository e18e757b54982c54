/*
 * Fetches a device's failed-recording list and deletes entries through two pass-through agents,
 * turning their completion events into Updated, Completed and Deleted events. Handlers are
 * attached once in the constructor. getHandle tracks the single outstanding list request, so a
 * second GetAsync is ignored until a response arrives or the request is cancelled. For PxPvr
 * devices the list request carries a token read from the first line of a per-device file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
	sealed class NvrWebFailRecordingAgent : EventRaiserBase, IFailRecordingAgent
	{
		const string tokenFileName = "t.dat";
		private object tokenFileLockObj = new object();

		private ILogger logger;

		#region Private Member Variables

		private IPassThroughAccess getAgent = default(IPassThroughAccess);
		private IPassThroughAccess deleteAgent = default(IPassThroughAccess);
		private ICacheAgent<FailRecord> cacheAgent = default(ICacheAgent<FailRecord>);
		/// <summary>
		/// Non-null only while a list request is outstanding; it is cleared on response or cancel.
		/// </summary>
		private object getHandle = default(object);
		private string deviceUdn = default(string);
		private IDevice iDevice = default(IDevice);
		private IPxDevice device = default(IPxDevice);
		#endregion

		public NvrWebFailRecordingAgent(IDevice iDevice, IPxDevice device, IPassThroughAccess getAgent, IPassThroughAccess deleteAgent, ICacheAgent<FailRecord> cacheAgent, string deviceUdn)
		{
			logger = LoggerManager.Create(LoggerConfig.Title);

			this.iDevice = iDevice;
			this.device = device;
			this.getAgent = getAgent;
			this.deleteAgent = deleteAgent;
			this.cacheAgent = cacheAgent;
			this.deviceUdn = deviceUdn;
			// Handlers must be attached before any request is issued, or that request's completion
			// would be missed.
			Setup();
		}

		#region Public Events

		public event EventHandler<AsyncEventWithDataArgs<IList<FailRecord>>> Updated;
		public event EventHandler<AsyncEventWithNoDataArgs> Completed;
		public event EventHandler<AsyncEventWithDataArgs<RecNgListDeleteResponse>> Deleted;

		#endregion

		#region Public Properties

		public ICacheAgent<FailRecord> CacheAgent
		{
			get
			{
				return cacheAgent;
			}
		}

		public bool IsGetting
		{
			get
			{
				return getHandle != null;
			}
		}

		#endregion

		#region Public Methods
		public void GetAsync()
		{
			logger.Info("GetAsync");
			if (!IsGetting)
			{
				string token = null;
				// Other device types send a null token, and getToken also yields null when the
				// file is missing or empty.
				if (iDevice.Properties.DeviceType == DeviceType.PxPvr)
				{
					token = getToken();
				}

				getHandle = getAgent.ProcessAsync(new RecNgListGetRequest(token), null);
			}
		}

		public void CancelGetAsync()
		{
			if (IsGetting)
			{
				AbortGetAsync();
			}
		}

		public object DeleteAsync(RecNgListDeleteRequest request)
		{
			logger.Info("DeleteAync");
			// The request id travels as app data and is copied back onto the response when Deleted
			// fires.
			return deleteAgent.ProcessAsync(request, request.id);
		}

		public void CancelDeleteAsync(object handle)
		{
			logger.Info("CancelDeleteAsync");
			deleteAgent.Cancel(handle);
		}
		#endregion

		#region Private Methods

		private void Setup()
		{
			getAgent.Completed += (s, e) =>
			{
				ProcessReservedListGetResponse(e);
			};

			deleteAgent.Completed += (s, e) =>
			{
				ProcessReservedInfoDeleteResponse(e);
			};
		}

		private void ProcessReservedInfoDeleteResponse(AsyncEventWithDataArgs<object> e)
		{
			if (e.Error == null)
			{
				// The exact-type check rejects subclasses as well as other types, and both end up
				// in the error branch.
				if (e.Data != null && e.Data.GetType() == typeof(RecNgListDeleteResponse))
				{
					var response = e.Data as RecNgListDeleteResponse;
					logger.Info("ReservedInfoDeleteResponse : errorcode = " + (response.errorcode).ToString());

					response.id = (string)e.AppData;
					FireEvent<AsyncEventWithDataArgs<RecNgListDeleteResponse>>(
						Deleted, new AsyncEventWithDataArgs<RecNgListDeleteResponse>(response, null, false, e.UserState, null));
				}
				else
				{
					FireEvent<AsyncEventWithDataArgs<RecNgListDeleteResponse>>(
						Deleted, new AsyncEventWithDataArgs<RecNgListDeleteResponse>(
							null, new InvalidOperationException("Do not come here!"), false, e.UserState, null));
				}
			}
			else
			{
				FireEvent<AsyncEventWithDataArgs<RecNgListDeleteResponse>>(
					Deleted, new AsyncEventWithDataArgs<RecNgListDeleteResponse>(null, e.Error, false, e.UserState, null));
			}
		}

		private void ProcessReservedListGetResponse(AsyncEventWithDataArgs<object> e)
		{
			// Cleared first so that IsGetting turns false on every outcome, errors included.
			getHandle = null;
			if (e.Error == null)
			{
				if (e.Data != null && e.Data.GetType() == typeof(RecNgListGetResponse))
				{
					logger.Info("ReservedListGetResponse : numberReturned = " + (((RecNgListGetResponse)e.Data).number).ToString());
					var response = e.Data as RecNgListGetResponse;

					if (response.item != null)
					{
						// Each record is marked active and tagged with this agent's device UDN
						// before Updated fires, and Completed always follows Updated on this path.
						response.item.ExecuteForEach(t =>
						{
							t.IsActive = true;
							t.DeviceId = deviceUdn;
						});

						FireEvent<AsyncEventWithDataArgs<IList<FailRecord>>>(
							Updated, new AsyncEventWithDataArgs<IList<FailRecord>>(response.item.ToList(), e.Error, e.Cancelled, e.UserState, null));
					}
					else
					{
						// A response with no items still reports an empty list rather than null.
						FireEvent<AsyncEventWithDataArgs<IList<FailRecord>>>(
							Updated, new AsyncEventWithDataArgs<IList<FailRecord>>(
								new List<FailRecord>(), e.Error, e.Cancelled, e.UserState, null));
					}
					FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs(
						e.Error, e.Cancelled, e.UserState));
				}
				else
				{
					// An unexpected payload raises only Completed, carrying an
					// InvalidOperationException, with no Updated event.
					FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs(
						new InvalidOperationException("Do not come here!"), false, e.UserState));
				}
			}
			else
			{
				FireEvent<AsyncEventWithNoDataArgs>(Completed, new AsyncEventWithNoDataArgs(
				e.Error, false, e.UserState));
			}
		}

		private void AbortGetAsync()
		{
			if (getHandle != null)
			{
				getAgent.Cancel(getHandle);
				getHandle = null;
			}
		}

		private string tokenFilePath
		{
			get
			{
				// For example, a device whose Udn is X gives DataDirectoryPath\Devices\X\t.dat;
				// this path uses device.Udn, not the deviceUdn field.
				return ApplicationInformation.DataDirectoryPath + "\\Devices\\" + device.Udn + "\\" + tokenFileName;
			}
		}

		private string getToken()
		{
			using (var method = new MethodInOut("[{0}][NvrWebFailRecordingAgent] getToken()", device.FriendlyName))
			{
				string result = null;
				lock (tokenFileLockObj)
				{
					try
					{
						// Only the first line is used as the token, and any read failure is logged
						// and leaves the result null.
						var lines = System.IO.File.ReadAllLines(tokenFilePath);
						if (lines != null && 0 < lines.Length)
							result = lines[0];
					}
					catch (Exception ex)
					{
						method.Error(ex);
					}
				}
				method.Result("");
				return result;
			}
		}
		#endregion
	}
}
