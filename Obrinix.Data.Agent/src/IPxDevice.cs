/*
 * Describes a recording device, either local or on the network, exposing its identity, capability
 * flags and operations on its recorded titles. Title and channel lists are read with a loadCache
 * flag, and some overloads hand the list to a callback instead of returning it. Long-running work
 * such as deleting, updating a valid period or creating thumbnails is started by an Async method
 * that returns an object handle, which the matching Cancel method takes, while completion and
 * progress arrive through the supplied actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
namespace Obrinix.Data.Agent
{
	/// <summary>
	/// Distinguishes a device on this machine from one reached over the network.
	/// </summary>
	public enum PxDeviceType
	{
		Local,
		Network
	}
	public interface IPxDevice : IPcMoveAgent
	{
		string FriendlyName { get; }
		bool IsDMR { get; }
		bool IsDMS { get; }
		bool IsRegistered { get; set; }
		bool IsSonyHomeNetworkCompliantDevice { get; }
		string Manufacturer { get; }
		string ModelName { get; }
		string ModelDescription { get; }
		DeviceType ObrinixDeviceType { get; }
		string Udn { get; }
		string IPAddress { get; set; }
		string MacAddress { get; set; }
		PxDeviceType DeviceType { get; }
		string LocalStorageDir { get; }
		ulong OccupiedSize { get; }
		string IconUrl { get; }
		int PrivateVideoInfo { get; set; }
		int ThresholdPrivateVideoNum { get; set; }

		List<Record> GetTitleList(bool loadCache);
		/// <summary>
		/// The list goes to updatedAction because this overload returns void.
		/// </summary>
		void GetTitleList(bool loadCache, Action<List<Record>> updatedAction);
		/// <summary>
		/// Takes an extra list of record strings, passed as noCdsRecords.
		/// </summary>
		void GetTitleListEx(bool loadCache, List<string> noCdsRecords, Action<List<Record>> updatedAction);
		List<Channel> GetChannelList(bool loadCache, BroadcastingType bct);

		void ModifySync(TitleModifyRequest request);
		/// <summary>
		/// Both actions default to null, so callers may leave them out.
		/// </summary>
		object DeleteAsync(Record record, Common.Proxy proxy, Action<AsyncEventWithDataArgs<TitleDeleteResponse>> completedAction = null, Action<ProgressChangedEventArgs> progressAction = null);
		void CancelDeleteAsync(object handle);
		object UpdateValidPeriodAsync(Record record, Common.Proxy proxy, Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction);
		/// <summary>
		/// Same as the Record overload but takes an untyped object, matching the untyped items that
		/// GetNearEexpirationContents returns.
		/// </summary>
		object UpdateValidPeriodAsync(object obj, Common.Proxy proxy, Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction);
		Collection<object> GetNearEexpirationContents(TimeSpan life);
		void CancelUpdateValidPeriodAsync(object handle);
		DateTime GetValidPeriod(Record record);
		bool HasThumbnail(Record record);
		/// <summary>
		/// Thumbnails are addressed by index, so GetThumbnailCount bounds the indices a caller can
		/// pass.
		/// </summary>
		Stream GetThumbnail(Record record, int index);
		double GetThumbnailTotalMilliseconds(Record record, int index);
		object CreateThumbnailsAsync(Record record, int intervalSec, Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction);
		void CancelCreateThumbnailsAsync(object handle);
		int GetThumbnailCount(Record record);

		string PxIPAddress { get; }
		bool IsLiveSupport { get; set; }
		bool IsUpdateTitleSupport { get; set; }
		bool IsScheduleSupport { get; set; }
		bool IsMediaInfoSupport { get; set; }
		bool IsThumbnailSupport { get; set; }
		bool IsChapterSupport { get; set; }
		bool IsMoveSupport { get; set; }
		bool IsEpgSupport { get; set; }
		int BdrGenerations { get; }
		bool IsExistsChPathFile { get; }

		int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2);
		DeviceTypeFlags DeviceTypeFlags { get; }

		/// <summary>
		/// Refreshes the device's properties from a DeviceInformation value.
		/// </summary>
		void UpdateProperties(DeviceInformation deviceInformation);
	}
}
