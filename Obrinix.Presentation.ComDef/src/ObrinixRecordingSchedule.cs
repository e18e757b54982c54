/*
 * View model for one recording-schedule row in a WPF list: it wraps a RecordingSchedule and
 * exposes display values, images and brushes that raise PropertyChanged when set. Two groups of
 * derived values rebuild themselves. Setting the conflict, disk-size or next-program flags
 * rebuilds the warning tooltip and warning icon visibility. Setting the set-top-box sync status or
 * error reason rebuilds the information tooltip and icon. The device and title getters read the
 * wrapped schedule and the shared device manager on each call, so RecordingSchedule must be set
 * before UIDeviceName, DeviceIndex or ScheduleTitleToolTipVisablity are read.
 */
using System;
using Obrinix.Common;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Threading;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
	public class ObrinixRecordingSchedule : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private bool _IsSelected;

		public bool IsSelected
		{
			set
			{
				_IsSelected = value;
				NotifyPropertyChanged("IsSelected");
			}
			get
			{
				return _IsSelected;
			}
		}

		/// <summary>
		/// Also serves as an input flag: updateWarningImageAndToolTip treats Visible as a schedule
		/// conflict. Its setter raises no PropertyChanged for itself; only the derived warning
		/// properties notify.
		/// </summary>
		private Visibility _ConflictWarningImageVisiblity = Visibility.Collapsed;

		public Visibility ConflictWarningImageVisiblity
		{
			set
			{
				_ConflictWarningImageVisiblity = value;
				this.updateWarningImageAndToolTip();
			}
			get
			{
				return _ConflictWarningImageVisiblity;
			}
		}

		private bool _IsNextProgramNotFound;

		public bool IsNextProgramNotFound
		{
			set
			{
				_IsNextProgramNotFound = value;
				this.updateWarningImageAndToolTip();
			}
			get
			{
				return _IsNextProgramNotFound;
			}
		}

		private bool _IsWarningHddSize;

		public bool IsWarningHddSize
		{
			set
			{
				_IsWarningHddSize = value;
				this.updateWarningImageAndToolTip();
			}
			get
			{
				return _IsWarningHddSize;
			}
		}

		private int _stbSyncStatus;

		public int StbSyncStatus
		{
			set
			{
				_stbSyncStatus = value;
				this.updateInformationImageAndToolTip();
			}
			get
			{
				return _stbSyncStatus;
			}
		}

		private string _stbSyncErrorReason;

		public string StbSyncErrorReason
		{
			set
			{
				_stbSyncErrorReason = value;
				this.updateInformationImageAndToolTip();
			}
			get
			{
				return _stbSyncErrorReason;
			}
		}

		/// <summary>
		/// The message depends only on StbSyncStatus; setting StbSyncErrorReason just reruns this
		/// check.
		/// </summary>
		private void updateInformationImageAndToolTip()
		{
			string message = string.Empty;

			// Only status values 1 and 2 show the information icon. The resource text is used as a
			// format string, with the line break passed as its {0} argument.
			if (StbSyncStatus == 1 || StbSyncStatus == 2)
			{
				message = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_040"), "\r\n");
			}
			InformationToolTipText = message;
			InformationImageVisiblity = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
		}


		private Visibility _InformationImageVisiblity = Visibility.Collapsed;

		public Visibility InformationImageVisiblity
		{
			set
			{
				_InformationImageVisiblity = value;
				NotifyPropertyChanged("InformationImageVisiblity");
			}
			get
			{
				return _InformationImageVisiblity;
			}
		}

		private string _InformationToolTipText;

		public string InformationToolTipText
		{
			set
			{
				_InformationToolTipText = value;
				NotifyPropertyChanged("InformationToolTipText");
			}
			get
			{
				return _InformationToolTipText;
			}
		}


		/// <summary>
		/// Joins up to three messages in a fixed order, separated by CRLF: conflict, disk size,
		/// then next program not found. Example: with the conflict and not-found flags set and disk
		/// size clear, the text is the conflict message, a line break, then the not-found message,
		/// and the warning icon becomes Visible. With all three clear, the text is empty and the
		/// icon collapses.
		/// </summary>
		private void updateWarningImageAndToolTip()
		{
			string message = string.Empty;

			if (ConflictWarningImageVisiblity == Visibility.Visible)
			{
				message = (string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_218");
			}
			if (IsWarningHddSize)
			{
				// A separator is added only after earlier text, so the tooltip never starts with a
				// line break.
				if (!string.IsNullOrEmpty(message))
				{
					message += "\r\n";
				}
				message += (string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_219");
			}
			if (IsNextProgramNotFound)
			{
				if (!string.IsNullOrEmpty(message))
				{
					message += "\r\n";
				}
				message += (string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_217");
			}
			WarningToolTipText = message;
			WarningImageVisiblity = string.IsNullOrEmpty(message) ? Visibility.Collapsed : Visibility.Visible;
		}


		private Visibility _WarningImageVisiblity = Visibility.Collapsed;

		public Visibility WarningImageVisiblity
		{
			set
			{
				_WarningImageVisiblity = value;
				NotifyPropertyChanged("WarningImageVisiblity");
			}
			get
			{
				return _WarningImageVisiblity;
			}
		}

		private string _WarningToolTipText;

		public string WarningToolTipText
		{
			set
			{
				_WarningToolTipText = value;
				NotifyPropertyChanged("WarningToolTipText");
			}
			get
			{
				return _WarningToolTipText;
			}
		}
		public Visibility ScheduleTitleToolTipVisablity
		{
			get
			{
				// A whitespace-only description counts as empty. Hidden keeps the tooltip's layout
				// space, where Collapsed would not. Requires RecordingSchedule to be non-null.
				if (string.IsNullOrEmpty(RecordingSchedule.description) || RecordingSchedule.description.Trim() == string.Empty)
					return Visibility.Hidden;
				else
					return Visibility.Visible;
			}
		}
		private BitmapSource _channelLogo;

		public BitmapSource ChannelLogo
		{
			set
			{
				_channelLogo = value;
				NotifyPropertyChanged("ChannelLogo");
			}
			get
			{
				return _channelLogo;
			}
		}

		private string _channelNumber;

		public string ChannelNumber
		{
			set
			{
				_channelNumber = value;
				NotifyPropertyChanged("ChannelNumber");
			}
			get
			{
				return _channelNumber;
			}
		}

		private string _startDateTime;

		public string StartDateTime
		{
			set
			{
				_startDateTime = value;
				NotifyPropertyChanged("StartDateTime");
			}
			get
			{
				return _startDateTime;
			}
		}

		private BitmapSource _ConditionImage;

		public BitmapSource ConditionImage
		{
			set
			{
				_ConditionImage = value;
				NotifyPropertyChanged("ConditionImage");
			}
			get
			{
				return _ConditionImage;
			}
		}

		private string _duration;

		public string Duration
		{
			set
			{
				_duration = value;
				NotifyPropertyChanged("Duration");
			}
			get
			{
				return _duration;
			}
		}

		private string _containerSize;

		public string ContainerSize
		{
			set
			{
				_containerSize = value;
				NotifyPropertyChanged("ContainerSize");
			}
			get
			{
				return _containerSize;
			}
		}

		private BitmapSource _qualityImage;

		public BitmapSource QualityImage
		{
			set
			{
				_qualityImage = value;
				NotifyPropertyChanged("QualityImage");
			}
			get
			{
				return _qualityImage;
			}
		}

		private BitmapSource _storageIdImage;

		public BitmapSource StorageIdImage
		{
			set
			{
				_storageIdImage = value;
				NotifyPropertyChanged("StorageIdImage");
			}
			get
			{
				return _storageIdImage;
			}
		}

		private DeviceService _CurrentDevice;

		private string _storageIdTooltipContent = string.Empty;
		public string StorageIdTooltipContent
		{
			get
			{
				return _storageIdTooltipContent;
			}
			set
			{
				_storageIdTooltipContent = value;
				NotifyPropertyChanged("StorageIdTooltipContent");
			}
		}

		/// <summary>
		/// Notifies the computed UIDeviceName and DeviceIndex so bindings re-read them, but raises
		/// no change for CurrentDevice itself.
		/// </summary>
		public DeviceService CurrentDevice
		{
			get
			{
				return _CurrentDevice;
			}
			set
			{
				_CurrentDevice = value;
				NotifyPropertyChanged("UIDeviceName");
				NotifyPropertyChanged("DeviceIndex");
			}
		}

		public string UIDeviceName
		{
			get
			{
				// With a device, the name is resolved from the schedule's storage id. Without one,
				// "PC" is returned only when the schedule has no device id; otherwise the result
				// is null.
				string name = null;
				if (_CurrentDevice != null)
				{
					name = DeviceServiceWithHddInfo.GetInstance().StorageIdToName(_CurrentDevice, RecordingSchedule.storageId, true, null);
				}
				else
				{
					if (RecordingSchedule.DeviceId == null)
					{
						name = "PC";
					}
				}
				return name;
			}
		}

		/// <summary>
		/// One-based position of the schedule's device in the manager's collection, found by a
		/// linear scan comparing Properties.Id with RecordingSchedule.DeviceId. Example: a match at
		/// the third entry stops with i at 2 and returns 3. No manager, an empty collection or no
		/// match all fall back to 1, the same result as a match at the first entry.
		/// </summary>
		public int DeviceIndex
		{
			get
			{
				IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

				if (deviceManager != null)
				{
					if (deviceManager.AllDeviceCollection != null && deviceManager.AllDeviceCollection.Count > 0)
					{
						int i = 0;

						foreach (DeviceService tempDevice in deviceManager.AllDeviceCollection)
						{
							if (tempDevice.Properties.Id == RecordingSchedule.DeviceId)
							{
								break;
							}
							i++;
						}

						// i equals Count only when the loop ran to the end without a match.
						if (i < deviceManager.AllDeviceCollection.Count)
						{
							return (i + 1);
						}
					}
				}

				return 1;
			}
		}

		private DataSource _dataType;

		public DataSource DataType
		{
			set
			{
				_dataType = value;
				NotifyPropertyChanged("DataType");
			}
			get
			{
				return _dataType;
			}
		}

		private Obrinix.Common.RecordingSchedule _RecordingSchedule;

		public Obrinix.Common.RecordingSchedule RecordingSchedule
		{
			set
			{
				_RecordingSchedule = value;
				NotifyPropertyChanged("RecordingSchedule");
			}
			get
			{
				return _RecordingSchedule;
			}
		}

		private double _scheduleOpacity = 0.9;

		public double ScheduleOpacity
		{
			set
			{
				_scheduleOpacity = value;
				NotifyPropertyChanged("ScheduleOpacity");
			}
			get
			{
				return _scheduleOpacity;
			}
		}

		/// <summary>
		/// Both genre brushes start as Transparent until a caller sets them.
		/// </summary>
		private System.Windows.Media.Brush _genreColor = Brushes.Transparent;

		public System.Windows.Media.Brush GenreColor
		{
			set
			{
				_genreColor = value;
				NotifyPropertyChanged("GenreColor");
			}
			get
			{
				return _genreColor;
			}
		}

		private System.Windows.Media.Brush _genreHoverColor = Brushes.Transparent;
		public System.Windows.Media.Brush GenreHoverColor
		{
			set
			{
				_genreHoverColor = value;
				NotifyPropertyChanged("GenreHoverColor");
			}
			get
			{
				return _genreHoverColor;
			}
		}

		/// <summary>
		/// Always returns DependencyProperty.UnsetValue rather than an opacity number.
		/// </summary>
		public object VideoOpacity
		{
			get
			{
				return DependencyProperty.UnsetValue;
			}

		}


		/// <summary>
		/// The constructors assign through the property setters, so they go through the same
		/// notification path as later updates.
		/// </summary>
		public ObrinixRecordingSchedule()
		{
			this.IsSelected = false;
			this.RecordingSchedule = null;
		}

		public ObrinixRecordingSchedule(bool isSelected)
		{
			this.IsSelected = isSelected;
			this.RecordingSchedule = null;
		}

		/// <summary>
		/// Only this constructor sets DataType; the others leave it at its default value.
		/// </summary>
		public ObrinixRecordingSchedule(Obrinix.Common.RecordingSchedule recordingSchedule, DataSource dataType = DataSource.DataSource_None)
		{
			this.IsSelected = false;
			this.DataType = dataType;
			this.RecordingSchedule = recordingSchedule;
		}

		public ObrinixRecordingSchedule(bool isSelected, Obrinix.Common.RecordingSchedule recordingSchedule)
		{
			this.IsSelected = isSelected;
			this.RecordingSchedule = recordingSchedule;
		}

		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Returns an empty string whatever schedule is wrapped.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}
	}
}
