/*
 * Wraps one program-guide entry (BaseItem) for display, exposing bound text, brushes, icons and
 * visibility values and raising PropertyChanged so a WPF view can react. Title and time text are
 * built from BaseItem on first read and cached per instance, while brushes and icon images are
 * static, created once and shared by every instance. ItemStatus drives the colour properties: its
 * setter raises change notices for each brush property so bindings re-read them. Icon visibility
 * combines a per-item flag with an application setting that is read on every get.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using Obrinix.Presentation.ComDef;
using System.Windows;
using System.Windows.Media.Imaging;
using Obrinix.Presentation.GuidePlugin;

namespace Obrinix.UITopWindow
{
	public class CurrentEPGItem : INotifyPropertyChanged
	{
		#region class member
		/// <summary>
		/// Icon images are static and created on their first read, so all items share one instance
		/// of each.
		/// </summary>
		private static object _IsMysearchImage = null;
		private static object _IsNetEPGImage = null;

		/// <summary>
		/// Shared status brushes; the two gradients start null and are built by InitializeBrushes,
		/// which the constructor calls.
		/// </summary>
		private static SolidColorBrush _reservedLowPriotyBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xaa, 0xaa, 0xaa));
		private static LinearGradientBrush _playingBrush = null;
		private static LinearGradientBrush _reservedBrush = null;

		/// <summary>
		/// Mouse-over brushes are built on the first ItemMouseOverColor read and then kept for the
		/// life of the process.
		/// </summary>
		private static Brush _itemmouseOverColor_black = null;
		private static Brush _itemmouseOverColor = null;

		#endregion

		public EPGItem BaseItem { get; set; }


		private string _EpgItemTitle = null;
		public string EpgItemTitle
		{
			get
			{
				// Once cached, the title is never rebuilt, so changes to BaseItem after the first
				// read are not reflected.
				if (_EpgItemTitle == null)
				{
					// Returning empty without caching lets the title be built on a later read,
					// once BaseItem is set.
					if (BaseItem == null)
						return string.Empty;
					// A prefix is added when Free_CA_mode is positive, and a rating label when
					// Parental_rating is 0 to 20, used as an index, so ParentalRatingList must
					// hold at least 21 entries; a rating of 3 takes ParentalRatingList[3].
					_EpgItemTitle = (BaseItem.Free_CA_mode > 0 ? "【有料】" : string.Empty) + (0 <= BaseItem.Parental_rating && BaseItem.Parental_rating <= 20 ? EPGUICommon.ParentalRatingList[(int)BaseItem.Parental_rating] : string.Empty) + BaseItem.Title;
				}

				return _EpgItemTitle;
			}
		}

		public ChannelItem ChannelInfo { get; set; }

		private string _dateTimeString = null;
		public string DateTimeString
		{
			get
			{
				if (_dateTimeString == null)
				{
					if (BaseItem == null)
						return string.Empty;
					// An EventId of 0 yields an empty time range, which is cached like any other.
					if (BaseItem.EventId == 0)
					{
						_dateTimeString = string.Empty;
					}
					else
					{
						// A start of 21:00 and an end of 21:54 give "21:00 - 21:54"; only hours
						// and minutes are shown, so the date is dropped.
						_dateTimeString = string.Format("{0} - {1}", BaseItem.StartDate.ToString("HH:mm"), BaseItem.EndDate.ToString("HH:mm"));
					}
				}
				return _dateTimeString;
			}
		}


		private bool _isCurrentEPGItem;
		public bool IsCurrentEPGItem
		{
			get { return _isCurrentEPGItem; }
			set
			{
				_isCurrentEPGItem = value;
				OnPropertyChanged("IsCurrentEPGItem");
			}
		}



		public System.Windows.Media.Brush CurrentEpgColor
		{
			get
			{
				// The brush is chosen from ItemStatus on each read: recording, reserved and
				// low-priority reserved get fixed shared brushes, and any other status falls back
				// to GenreColor.
				switch (ItemStatus)
				{
					case EpgItemStatus.Recording:
						_curretEpgColor = _playingBrush;
						break;
					case EpgItemStatus.Reserved:
						_curretEpgColor = _reservedBrush;
						break;
					case EpgItemStatus.ReservedLowPriority:
						_curretEpgColor = _reservedLowPriotyBrush;
						break;
					default:
						_curretEpgColor = _genreColor;
						break;
				}
				
				return _curretEpgColor;
			}
			set
			{
				_curretEpgColor = value;
				OnPropertyChanged("CurrentEpgColor");
			}
		}
		
		private Brush _curretEpgColor = Brushes.White;

		private Brush _genreColor = Brushes.White;
		public Brush GenreColor
		{
			get
			{
				return _genreColor;
			}
			set
			{
				_genreColor = value;
				OnPropertyChanged("GenreColor");
			}
		}

		private Brush _genreHoverColor = Brushes.White;
		public Brush GenreHoverColor
		{
			get
			{
				return _genreHoverColor;
			}
			set
			{
				_genreHoverColor = value;
				OnPropertyChanged("GenreHoverColor");
			}
		}


		public EpgItemStatus ItemStatus
		{
			get { return _itemStatus; }
			// The brush properties are raised as well because CurrentEpgColor and
			// ItemMouseOverColor are computed from the status, so bindings must re-read them.
			set
			{
				_itemStatus = value;
				OnPropertyChanged("ItemStatus");
				OnPropertyChanged("GenreColor");
				OnPropertyChanged("CurrentEpgColor");
				OnPropertyChanged("GenreHoverColor");
				OnPropertyChanged("ItemMouseOverColor");
			}
		}
		private EpgItemStatus _itemStatus;

		public int PlayingPercent
		{
			get { return _playingPercent; }
			set
			{
				_playingPercent = value;
				OnPropertyChanged("PlayingPercent");
			}
		}
		private int _playingPercent;
		public bool IsMySearch
		{
			get
			{
				return _isMySearch;

			}
			set
			{
				_isMySearch = value;
				OnPropertyChanged("IsMySearchImageVisibility");
			}
		}
		private bool _isMySearch;

		public Visibility IsMySearchImageVisibility
		{
			get
			{
				bool isMySearchEpgMark = true;
				// The setting is read on every get; the out call overwrites the initial true.
				AppSettingMgr.GetInstance().GetAppSettingGetMySearchEPGMark(out isMySearchEpgMark);
				// Visible only when the setting allows the mark and this item is flagged;
				// otherwise Collapsed.
				if (isMySearchEpgMark)
				{
					if (IsMySearch)
					{
						return Visibility.Visible;
					}
					else
					{
						return Visibility.Collapsed;
					}
				}
				else
					return Visibility.Collapsed;
			}
		}


		public object IsMysearchImage
		{
			get
			{
				if (_IsMysearchImage == null)
				{
					// A relative pack URI pointing at a resource in another assembly.
					_IsMysearchImage = createBitmapImage("/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/HomePlugin/icon_mysearch.png");
				}

				return _IsMysearchImage;
			}
		}

		public bool IsNetEPG
		{
			get { return _isNetEPG; }
			set
			{
				_isNetEPG = value;
				OnPropertyChanged("IsNetEPG");
				OnPropertyChanged("IsNetEPGImageVisibility");
			}
		}
		private bool _isNetEPG;

		public object IsNetEPGImage
		{
			get
			{
				if (_IsNetEPGImage == null)
				{
					_IsNetEPGImage = createBitmapImage("/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/GuidePlugin/icon_recommend.png");
				}

				return _IsNetEPGImage;
			}
		}

		static BitmapImage createBitmapImage(string uriString)
		{
			BitmapImage img = new BitmapImage();

			// Properties set between BeginInit and EndInit are applied together at EndInit.
			img.BeginInit();
			img.UriSource = new Uri(uriString, UriKind.RelativeOrAbsolute);
			img.EndInit();
			return img;
		}


		public Visibility IsNetEPGImageVisibility
		{
			get
			{
				bool is_NetEpgMark=true;
				// Same rule as IsMySearchImageVisibility, using the interested-EPG mark setting
				// and IsNetEPG.
				AppSettingMgr.GetInstance().GetAppSettingGetInterestedEPGMark(out is_NetEpgMark);
				if (is_NetEpgMark) {
					if (IsNetEPG)
					{
						return Visibility.Visible;
					}
					else
					{
						return Visibility.Collapsed;
					}
				}else
				{
					return Visibility.Collapsed;
				}
			}
		}


		public CurrentEPGItem()
		{
			// Makes sure the shared gradient brushes exist before CurrentEpgColor can return them;
			// only the first instance builds them.
			InitializeBrushes();
		}

		#region INotifyPropertyChanged メンバ

		public System.Windows.Media.Brush ItemMouseOverColor
		{
			get
			{
				if (_itemmouseOverColor_black == null)
				{
					_itemmouseOverColor_black = new SolidColorBrush(Colors.Black);
				}

				if (_itemmouseOverColor == null)
				{
					// The theme is read only once, when this brush is first built: a light theme
					// gives black at alpha 0xcc, and any other theme gives white.
					_itemmouseOverColor = new SolidColorBrush(ApplicationThemeMode.Light == AppSettingMgr.GetInstance().GetApplicationThemeMode() ? (Color.FromArgb(0xcc, 0x00, 0x00, 0x00)) : (Colors.White));
				}

				// Recording and reserved items use plain black on mouse-over, while other statuses
				// use the theme brush.
				if (ItemStatus == EpgItemStatus.Recording || ItemStatus == EpgItemStatus.Reserved || ItemStatus == EpgItemStatus.ReservedLowPriority)
				{
					return _itemmouseOverColor_black;
				}
				else
				{
					return _itemmouseOverColor;
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyname)
		{
			// Without subscribers no event is raised.
			if (PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
		}

		private void InitializeBrushes()
		{
			if (_playingBrush == null)
			{
				// A vertical gradient running from top centre (0.5, 0) to bottom centre (0.5, 1),
				// from the offset-0 colour to the offset-1 colour.
				_playingBrush = new LinearGradientBrush();
				_playingBrush.StartPoint = new System.Windows.Point(0.5, 0);
				_playingBrush.EndPoint = new System.Windows.Point(0.5, 1);
				_playingBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(0xff, 0x45, 0x65), 0));
				_playingBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(0xd0, 0x00, 0x0c), 1));
			}

			if (_reservedBrush == null)
			{
				_reservedBrush = new LinearGradientBrush();
				_reservedBrush.StartPoint = new System.Windows.Point(0.5, 0);
				_reservedBrush.EndPoint = new System.Windows.Point(0.5, 1);
				_reservedBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Brushes.Orange.Color, 0));
				_reservedBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(0xff, 0x6f, 0x00), 1));
			}
		}
		#endregion
	}
}
