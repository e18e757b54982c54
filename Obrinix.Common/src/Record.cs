/*
 * Holds one recorded program's metadata as a data contract and keeps it in step with a fresher
 * copy through Update. Update copies properties by reflection, skips those marked with the Ignore
 * attribute, and raises PropertyChanged only for properties that carry
 * NotifyPropertyChangedAttribute and whose value differs. Play count, new flag, protect flag and
 * resume position each keep a server value and a local override. Once a local* setter has run, the
 * public getter returns the local value, while the public setter and Update keep writing only the
 * server value. Static helpers classify a record by copy counters, copy control, creator and
 * device for the auto-schedule analysis.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Obrinix.Common
{
	[Serializable]
	[DataContract]
	public class Record : PlayableInformation, INotifyPropertyChanged
	{
	    /// <summary>
	    /// Backing store for thumbnail; its setter compares it by reference.
	    /// </summary>
	    private byte[] _thumnail;
        private long _resumePosition;
        private long _localResumePosition;
        /// <summary>
        /// A nonzero value means localResumePosition has been set. Nothing in this class clears it,
        /// so the override stays for the life of the object.
        /// </summary>
        private long _useLocalResumePosition;
        private int _newFlag;
        private volatile int _localNewFlag;
        private volatile int _useLocalNewFlag;
        private int _playCount;
        private volatile int _localPlayCount;
        private volatile int _useLocalPlayCount;
        private int _protectFlag;
        private volatile int _localProtectFlag;
        private volatile int _useLocalProtectFlag;
        private bool _deleted;

		/// <summary>
		/// Shared instance built by the parameterless constructor. Its properties are settable, so
		/// a write to it is seen by every holder of Empty.
		/// </summary>
		public static readonly Record Empty = new Record();

		/// <summary>
		/// Raised at the end of Update, with duration converted from seconds into a TimeSpan.
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<TimeSpan>> DurationUpadated;

		public Record()
		{
			id = String.Empty;
			title = String.Empty;
			description = String.Empty;
			descriptionLong = String.Empty; 

			// The sortable pattern "s" turns DateTime.MinValue into "0001-01-01T00:00:00".
			LastPlay = DateTime.MinValue.ToString("s");
			IsActive = true;
			deviceType = DeviceType.Null;
		}

		/// <summary>
		/// Genre code pair. Only id feeds the derived ids; type is stored and serialized but not
		/// read in this class.
		/// </summary>
		[DataContract]
		public class Genre
		{
			[DataMember]
			private int id = 0;

			[DataMember]
			private int type = 0;

			public static readonly Genre Empty = new Genre(0, 0);

			public Genre(int id, int type)
			{
				this.id = id;
				this.type = type;
			}

			public bool IsValidGenreId
			{
				get
				{
					var gid = id;
					// A valid code fits in 16 bits. A negative code, or one above 0xFFFF, fails.
					return (gid >= 0x0000 && gid <= 0xFFFF); 
				}
			}

			public int GenreId
			{
				get
				{
					var gid = id;
					if (!IsValidGenreId)
					{
						// An out-of-range code falls back to 0xFE00, which decodes to MainGenreId
						// 15 and SubGenreId 14.
						gid = 0xFE00;
					}
					return gid;
				}
			}

			public int MainGenreId
			{
				// Takes bits 12-15 of the code; for 0x3420 this gives 3.
				get { return ((GenreId >> 12) & 0x0F); }
			}

			public int SubGenreId
			{
				// Takes bits 8-11; for 0x3420 this gives 4. The low byte is not exposed.
				get { return ((GenreId >> 8) & 0x0F); }			
			}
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
		public String conditionId
		{
			get;
			set;
		}

		[DataMember]
		public int quality
		{
			get;
			set;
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

		[DataContract]
		public class AudioInfo
		{
			public static readonly AudioInfo Empty = new AudioInfo(0, 0);

			public AudioInfo(int componentTag, int pid)
			{
				this.componentTag = componentTag;
				this.pid = pid;
			}

			[DataMember]
			public int componentTag
			{
				get;
				set;
			}

			[DataMember]
			public int pid
			{
				get;
				set;
			}
		}

        [DataMember]
        public int protectFlag
        {
            // The getter reports the local override once localProtectFlag has been set, but the
            // setter writes only the server value. While the override is active, an assignment
            // here, directly or through Update, does not change what the getter returns.
            get { return _useLocalProtectFlag != 0 ? _localProtectFlag : _protectFlag; }
            set { _protectFlag = value; }
        }

        [DataMember]
        public int newFlag
        { 
            // Same override rule as protectFlag; the override is set through localNewFlag.
            get { return _useLocalNewFlag != 0 ? _localNewFlag : _newFlag; }
            set { _newFlag = value; }
        }

        [DataMember]
        public int playCount
        {
            // Same override rule as protectFlag; the override is set through localPlayCount.
            get { return _useLocalPlayCount != 0 ? _localPlayCount : _playCount; }
            set { _playCount = value; }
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
		public int copyControl
		{
			get;
			set;
		}

		[DataMember]
		public int copyCount
		{
			get;
			set;
		}
		
		[DataMember]
		public int parentalRating
		{
			get;
			set;
		}

		[DataMember]
		public long resumePosition
		{
			// The flag here is a long compared with 0L. Unlike the int overrides, setting
			// localResumePosition raises no PropertyChanged.
			get { return _useLocalResumePosition != 0L ? _localResumePosition : _resumePosition; }
			set { _resumePosition = value; }
		}

		[DataContract]
		public class ContainerSize
		{
			public static readonly ContainerSize Empty = new ContainerSize(0, 0, 0);

			public ContainerSize(ulong main, ulong mobile, ulong thumb)
			{
				this.main = main;
				this.mobile = mobile;
				this.thumb = thumb;
			}

			[DataMember]
			public ulong main
			{
				get;
				set;
			}

			[DataMember]
			public ulong mobile
			{
				get;
				set;
			}

			[DataMember]
			public ulong thumb
			{
				get;
				set;
			}
		}

		[DataMember]
		public ContainerSize containerSize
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
		public string resVal
		{
			get;
			set;
		}

		[DataMember]
		public string xsrsId
		{
			get;
			set;
		}

		[DataMember]
		public string bdrChapterPath
		{
			get;
			set;
		}

		/// <summary>
		/// Ignore-marked properties such as this one are skipped by Update and keep this object's
		/// own values.
		/// </summary>
		[DataMember]
		[Obrinix.Common.Setting.Ignore]
		public string LastPlay
		{
			get;
			set;
		}

		[DataMember]
		[Obrinix.Common.Setting.Ignore]
		public bool IsFavorite
		{
			get;
			set;
		}

		[DataMember]
		[Obrinix.Common.Setting.Ignore]
		public bool IsWatchLater
		{
			get;
			set;
		}

		[DataMember]
		[Obrinix.Common.Setting.Ignore]
		public int contentQuality
		{
			get;
			set;
		}

		[DataMember]
		public string refId
		{
			get;
			set;
		}

		[DataMember]
		public string outerStorageName
		{
			get;
			set;
		}

		[Obrinix.Common.Setting.Ignore]
		public string[] genreNameFoRepairLocalVideo
		{
			get;
			set;
		}

		[Obrinix.Common.Setting.Ignore]
		public bool CanMove
		{
		    // False when no PlayObject is attached.
		    get { return PlayObject != null && PlayObject.CanMove; }
		}

        [Obrinix.Common.Setting.Ignore]
        public byte[] thumbnail
        {
            get { return _thumnail; }
            set
            {
                // Reference comparison: assigning a new array with the same bytes still raises
                // PropertyChanged, while changing the bytes of the current array raises nothing.
                if (_thumnail != value)
                {
                    _thumnail = value;
                    NotifyPropertyChanged("thumbnail");
                }
            }
        }
        
        /// <summary>
        /// VOD向け有効期限
        /// </summary>
        public DateTime ValidPeriod { get; set; }

        [Obrinix.Common.Setting.Ignore]
        public long localResumePosition
        {
            // Write-only; the effective value is read back through resumePosition.
            set { _localResumePosition = value; _useLocalResumePosition = 1; }
        }

        [Obrinix.Common.Setting.Ignore]
        public int localNewFlag
        {
            set
            {
                // The effective value is captured first, so "newFlag" is announced only when the
                // override changes what newFlag returns. For example, with server value 1 and no
                // override, setting local 1 raises nothing, while setting local 0 raises the
                // event.
                var before = newFlag;

                _localNewFlag = value; _useLocalNewFlag = 1;

                if (before != newFlag)
                    NotifyPropertyChanged("newFlag");
            }
        }

        [Obrinix.Common.Setting.Ignore]
        public int localPlayCount
        {
            set
            {
                // Same before/after check as localNewFlag, applied to playCount.
                var before = playCount;

                _localPlayCount = value; _useLocalPlayCount = 1;

                if (before != playCount)
                    NotifyPropertyChanged("playCount");
            }
        }

        [Obrinix.Common.Setting.Ignore]
        public int localProtectFlag
        {
            set
            {
                // Same before/after check as localNewFlag, applied to protectFlag.
                var before = protectFlag;

                _localProtectFlag = value; _useLocalProtectFlag = 1;

                if (before != protectFlag)
                    NotifyPropertyChanged("protectFlag");
            }
        }

        [Obrinix.Common.Setting.Ignore]
		public bool deleted
		{
			get { return _deleted; }
			set
			{
				var before = _deleted;

				_deleted = value;

				// Notifies only on a real change of the flag.
				if (before != value) NotifyPropertyChanged("deleted");
			}
		}

        public event PropertyChangedEventHandler PropertyChanged;

        public override void Update(PlayableInformation item)
        {
            // Properties come from the argument's runtime type and are set on this object by name.
            // Every one not marked Ignore must therefore exist with a setter on this instance's
            // type, or InvokeMember throws.
            System.Reflection.PropertyInfo[] pInfos = item.GetType().GetProperties();          
                
            foreach (System.Reflection.PropertyInfo pInfo in pInfos)
            {
                Attribute att = Attribute.GetCustomAttribute(pInfo, typeof(Obrinix.Common.Setting.IgnoreAttribute));
                                                
                if (att == null)
                {
                    // Reading through the getter means an override-aware property such as
                    // playCount delivers item's effective value, which is then stored as this
                    // object's server value.
                    var targetValue = item.GetType().InvokeMember(pInfo.Name, System.Reflection.BindingFlags.GetProperty, null, item, null);
                    var isValueChanged = false;
                    var notifyPropertyChangedAtt = Attribute.GetCustomAttribute(pInfo, typeof(NotifyPropertyChangedAttribute));
                    if (notifyPropertyChangedAtt != null)
                    {
                        var mineValue = GetType().InvokeMember(pInfo.Name, System.Reflection.BindingFlags.GetProperty, null, this, null);
                        // Change test: both null counts as unchanged and exactly one null as
                        // changed. Otherwise Equals decides, which for arrays means reference
                        // identity.
                        if (mineValue != null || targetValue != null)
                        {
                            if ((mineValue != null && targetValue == null) || (mineValue == null && targetValue != null))
                            {
                                isValueChanged = true;
                            }
                            else if (!targetValue.Equals(mineValue))
                            {
                                isValueChanged = true;
                            }
                        }
                    }
                    // The value is written whether or not it changed; only the notification
                    // depends on the comparison.
                    GetType().InvokeMember(pInfo.Name, System.Reflection.BindingFlags.SetProperty, null, this, new object[] { targetValue });
                    if(isValueChanged)
                        NotifyPropertyChanged(pInfo.Name);
                }
            }
            // duration is read after copying, so it holds item's value; for example, 5400 seconds
            // becomes 01:30:00.
            this.FireEvent(DurationUpadated, new AsyncEventWithDataArgs<TimeSpan>(new TimeSpan(0, 0, duration), null, false, null, null));
        }

	    public override void UpdatePlayItem(PlayableInformation item)
	    {
	        // Does nothing unless both item and its PlayObject are non-null, so the current
	        // PlayObject is never replaced by null.
	        if (item != null && item.PlayObject != null)
	        {
	            PlayObject = item.PlayObject;
	            audioComponentTypes = item.audioComponentTypes;
                // A single "PlayObject" notification covers both assignments.
                NotifyPropertyChanged("PlayObject");
	        }
	    }

        /// <summary>
        /// Raises PropertyChanged on this instance; with no subscribers it does nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [Obrinix.Common.Setting.Ignore]
        public bool recordingStopped { get; set; }

        [Obrinix.Common.Setting.Ignore]
        public int xsrsOdekakeFileSize { get; set; }

        #region FORCAST仕組みのための自動予約録画状態分析用メソッド
        public static bool IsContentMoveWhenExport(Record r)
        {
            // True only for copyCount 1 together with copyControl 0, 1 or 2. r is dereferenced
            // directly, so a null r throws NullReferenceException.
            if ((r.copyCount == 1) &&
                ((r.copyControl == 0) ||
                 (r.copyControl == 1) ||
                 (r.copyControl == 2)))
            {
                return true;
            }
            return false;
        }

        public static bool IsForbiddenExport(Record r)
        {
            // Only copyControl 4 counts. A null r throws NullReferenceException.
            if (r.copyControl == 4) return true;
            else return false;
        }

        public static bool IsUnknownCopyCount(Record r)
        {
            // Only the two values -1 and -2 count as unknown.
            if ((r.copyCount == -1) ||
                (r.copyCount == -2))
            {
                return true;
            }
            return false;
        }

        public static bool IsAutoScheduleRecord(Record r)
        {
            // A null record returns false. Otherwise creatorId must be one of the three listed
            // values and deviceType one of the three listed types.
            if (r != null)
            {
                if ((r.creatorId == 1000) ||
                    (r.creatorId == 1100) ||
                    (r.creatorId == 1200))
                {
                    if ((r.deviceType == DeviceType.Bdr) ||
                        (r.deviceType == DeviceType.NonSupportBdr) ||
                        (r.deviceType == DeviceType.NonSupportNetworkDms))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class NotifyPropertyChangedAttribute : Attribute
	{
		public NotifyPropertyChangedAttribute()
		{
		}
	}
}
