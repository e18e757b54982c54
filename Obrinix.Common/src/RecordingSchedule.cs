/*
 * Describes one recording reservation as a data contract, with nested genre and audio contracts.
 * Update refreshes it from another instance by copying each public property through reflection and
 * raising PropertyChanged for each one. Static helpers derive a branch number and decide whether a
 * reservation counts as a warning; the warning test relies on the not-found check.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Obrinix.Common
{
	[Serializable]
	[DataContract]
	public class RecordingSchedule : ItemBase, INotifyPropertyChanged
	{
        public RecordingSchedule()
        {
            IsActive = true;
        }

		/// <summary>
		/// Unlike Record.Genre, this nested Genre exposes id and type as plain settable properties,
		/// with no range check or derived ids.
		/// </summary>
		[DataContract]
		public class Genre
		{
			[DataMember]
			public int id { get; set; }

			[DataMember]
			public int type { get; set; }
		}

		[DataContract]
		public class AudioInfo
		{
			[DataMember]
			public int componentTag { get; set; }

			[DataMember]
			public int componentType { get; set; }
		}

		[DataMember]
		public string id
		{
			get;
			set;
		}

		[DataMember]
		public string title
		{
			get;
			set;
		}

		[DataMember]
		public string description
		{
			get;
			set;
		}

		[DataMember]
		public string descriptionLong
		{
			get;
			set;
		}

		[DataMember]
		public string startDateTime
		{
			get;
			set;
		}
        
		[DataMember]
		public int duration
		{
			get;
			set;
		}
		
		[DataMember]
		public string conditionId
		{
			get;
			set;
		}

		[DataMember]
		public int estimatedSize
		{
			get;
			set;
		}

		private int _quality;

		[DataMember]
		public int quality
		{
			get { return _quality; }
			// Raises PropertyChanged on every assignment, even when the value is unchanged.
			set { _quality = value; NotifyPropertyChanged("quality"); }
		}

		[DataMember]
		public string channelName
		{
			get;
			set;
		}

		[DataMember]
		public int channelNumber
		{
			get;
			set;
		}

		[DataMember]
		public int broadcastingType
		{
			get;
			set;
		}

		[DataMember]
		public int serviceId
		{
			get;
			set;
		}

		[DataMember]
		public int eventId
		{
			get;
			set;
		}

		[DataMember]
		public Genre[] genre
		{
			get;
			set;
		}

		[DataMember]
		public AudioInfo[] audioInfo
		{
			get;
			set;
		}

		[DataMember]
		public int captionInfo
		{
			get;
			set;
		}

		[DataMember]
		public int componentType
		{
			get;
			set;
		}

		[DataMember]
		public int conflictId
		{
			get;
			set;
		}

		[DataMember]
		public int mediaRemainAlertId
		{
			get;
			set;
		}

		[DataMember]
		public int creatorId
		{
			get;
			set;
		}

		[DataMember]
		public int storageId
		{
			get;
			set;
		}

		[DataMember]
		public int recordingFlag
		{
			get;
			set;
		}

		[DataMember]
		public string priority
		{
			get;
			set;
		}

		[DataMember]
		public string userData
		{
			get;
			set;
		}

		[DataMember]
		public int stbSyncStatus
		{
			get;
			set;
		}

		[DataMember]
		public string stbSyncErrorReason
		{
			get;
			set;
		}

		[DataMember]
		public int parentalRate
		{
			get;
			set;
		}

		/// <summary>
		/// Has no DataMember, so the org* values are not serialized, but Update still copies them
		/// because it walks all public properties.
		/// </summary>
		public string orgTitle
		{
			get;
			set;
		}

		public string orgDescription
		{
			get;
			set;
		}

		public string orgDescriptionLong
		{
			get;
			set;
		}

		public void Update(RecordingSchedule item)
		{
			//プロパティを機械的にコピーする
			System.Reflection.PropertyInfo[] pInfos = item.GetType().GetProperties();

			foreach (System.Reflection.PropertyInfo pInfo in pInfos)
			{

				// Every public property of item's runtime type is copied, including those
				// inherited from ItemBase, with no Ignore filter. Each must be writable on this
				// instance, or InvokeMember throws.
				var value = item.GetType().InvokeMember(pInfo.Name, System.Reflection.BindingFlags.GetProperty, null, item, null);

				GetType().InvokeMember(pInfo.Name, System.Reflection.BindingFlags.SetProperty, null, this, new object[] { value });
				// Notifies unconditionally, so listeners hear about every property even when its
				// value did not change.
				NotifyPropertyChanged(pInfo.Name);

			}
		}

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

        ///<summary>
        /// 予約の末尾３桁を抽出する
        ///</summary>
        public static int ToThreeDigitBranchNumber(RecordingSchedule rs)
        {
            int branchNum = 0;
            if (rs != null)
            {
                // Keeps the remainder after dividing by 10000: 12345 gives 2345. A null schedule
                // gives 0, and a negative channelNumber gives a negative result.
                branchNum = rs.channelNumber % 10000;
            }
            return branchNum;
        }

        public static bool IsWarningSchedule(RecordingSchedule rs)
        {
            // A null schedule is never a warning. Otherwise any one of these is enough: conflictId
            // of 2 or more, a nonzero mediaRemainAlertId, the not-found check, or an stbSyncStatus
            // of SendButListNG or Copy.
            if ((rs != null) &&
                ((rs.conflictId >= 2) ||
                 (rs.mediaRemainAlertId != 0) ||
                 IsNotFoundProgramSchedule(rs) ||
                 (rs.stbSyncStatus == (int)RecordingScheduleEntry.STBSyncStatus.SendButListNG) ||
                 (rs.stbSyncStatus == (int)RecordingScheduleEntry.STBSyncStatus.Copy)))
            {
                return true;
            }
            return false;
        }

        public static bool IsNotFoundProgramSchedule(RecordingSchedule rs)
        {
            // Requires a conditionId other than "1", and null passes that test. Then eventId 65536
            // matches on any device, while eventId 0 matches only for Bdr or NonSupportBdr.
            if ((rs != null) &&
                (rs.conditionId != "1") &&
                ((rs.eventId == 65536) ||
                ((rs.eventId == 0) &&
                  ((rs.deviceType == DeviceType.Bdr) || (rs.deviceType == DeviceType.NonSupportBdr)))))
            {
                return true;
            }
            return false;
        }
	}
}
