/*
 * Wraps a ConflictRecordingSchedule for display by copying its base fields in the constructor and
 * adding UI state. The start time is parsed and converted once into JpDateTime. Only IsPrior and
 * JpDateTime raise PropertyChanged, so bindings see changes to those two alone. FreeCAmode,
 * ChannelNumber and DeviceId change silently.
 */
using System;
using System.ComponentModel;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
namespace Obrinix.Presentation.ComDef
{
	public class ObrinixConflictRecordingSchedule : ConflictRecordingSchedule, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private bool _IsPrior;

		/// <summary>
		/// Holds DateTime.Now only until the constructor replaces it with the converted start time.
		/// </summary>
		private DateTime _JpDateTime = DateTime.Now;

		private Int64 _FreeCAmode;

		private int _channelNumber;

		private string _deviceId;

		public bool IsPrior
		{
			get
			{
				return _IsPrior;
			}
			set
			{
				_IsPrior = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("IsPrior"));
				}
			}
		}

		public Int64 FreeCAmode
		{
			get
			{
				return _FreeCAmode;
			}
			set
			{
				_FreeCAmode = value;
			}
		}

		public int ChannelNumber
		{
			get
			{
				return _channelNumber;
			}
			set
			{
				_channelNumber = value;
			}
		}

		public string DeviceId
		{
			get
			{
				return _deviceId;
			}
			set
			{
				_deviceId = value;
			}
		}

		public DateTime JpDateTime
		{
			get
			{
				return _JpDateTime;
			}
			set
			{
				_JpDateTime = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("JpDateTime"));
				}
			}
		}

		public RecordingSchedule recordingSchedule { get; set; }

		public ObrinixConflictRecordingSchedule(ConflictRecordingSchedule conflictitem)
		{
			base.id = conflictitem.id;
			base.eventId = conflictitem.eventId;
			base.serviceId = conflictitem.serviceId;
			base.startDateTime = conflictitem.startDateTime;
			// DateTime.Parse uses the current culture and throws if startDateTime is null or
			// unparseable, so a bad conflict item fails construction.
			DateTime dt = DateTime.Parse(base.startDateTime);
			// Assigning through the property raises PropertyChanged, but no handler can be
			// attached yet while the constructor runs.
			JpDateTime = OBRINIXTool.CoverLocalTimeToJTime(dt);
			base.title = conflictitem.title;
			base.duration = conflictitem.duration;
			base.broadcastingType = conflictitem.broadcastingType;
			// Starts unlinked; callers must assign the matching RecordingSchedule themselves.
			recordingSchedule = null;
		}
	}
}
