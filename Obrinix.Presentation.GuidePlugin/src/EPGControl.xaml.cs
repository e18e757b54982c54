using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// The programme grid of the guide: one column per channel (channel mode) or per day (date
    /// mode), each holding its programme cells (EPGUIItem.SubUIItems) one under the other. A
    /// cell's height is its share of the column's time span (OriginalHeight, from
    /// EPGHeightCalculator) times the span's height at the current zoom.
    /// </summary>
    public partial class EPGControl : UserControl, INotifyPropertyChanged
    {
        public EPGControl()
        {
            // 1分＝5px at zoom 1; a column is as wide as the headers above it.
            EPGUICommon.TimeHeight = 5;
            EPGUICommon.EachGridWidth = ColumnWidth;
            InitializeComponent();
            this.OnDirectionKeyEventFunc = this.OnDirectionKey;
            this.Loaded += (s, e) => this.ZoomBindingSlider.Value = EPGUICommon.CurrentZoom.ZoomToHeight;
        }

        #region Properties

        /// <summary>Width of a channel or day column (the headers' width in the XAML).</summary>
        public const double ColumnWidth = 160;

        /// <summary>The broadcast kinds this grid shows.</summary>
        public BroadcastingType UserControlBroadcastingType { get; set; }

        /// <summary>The channel shown in date mode, for each broadcast kind.</summary>
        public Dictionary<GuideBroadcastingType, ChannelItem> CurrentChannelItemDictionary
        {
            get { return _currentChannelItemDictionary; }
        }
        private readonly Dictionary<GuideBroadcastingType, ChannelItem> _currentChannelItemDictionary = CreateChannelItemDictionary();

        private static Dictionary<GuideBroadcastingType, ChannelItem> CreateChannelItemDictionary()
        {
            var dic = new Dictionary<GuideBroadcastingType, ChannelItem>();
            foreach (GuideBroadcastingType type in Enum.GetValues(typeof(GuideBroadcastingType)))
            {
                dic[type] = null;
            }
            return dic;
        }

        /// <summary>Service id of the channel the grid is on.</summary>
        public int CurrentChannelServiceId { get; set; }

        /// <summary>The dates the date combo box offers.</summary>
        public EPGDateItemList EPGDataItemList { get; set; }

        /// <summary>The columns shown.</summary>
        public EPGUIItemList EPGItemDataSource
        {
            get { return _epgItemDataSource; }
            set
            {
                _epgItemDataSource = value;
                ApplyZoom();
                OnPropertyChanged("EPGItemDataSource");
            }
        }
        private EPGUIItemList _epgItemDataSource;

        /// <summary>The scroll viewer of the programme area.</summary>
        public object ProgramScrollViewer
        {
            get { return this.ProgramScroll; }
        }

        /// <summary>Arrow keys on the grid.</summary>
        public Action<KeyEventArgs> OnDirectionKeyEventFunc { get; set; }

        /// <summary>Channel mode ⇔ date mode was asked for from the navigation.</summary>
        public event Action<EPGMode> EPGModeChanged;

        /// <summary>Height of the whole time span of a column at the current zoom.</summary>
        public double ColumnHeight
        {
            get { return _columnHeight; }
            private set { _columnHeight = value; OnPropertyChanged("ColumnHeight"); }
        }
        private double _columnHeight;

        #endregion

        #region Layout

        /// <summary>
        /// Minutes one column spans: the rest of the guide's days from the current hour in
        /// channel mode, one broadcast day in date mode.
        /// </summary>
        private double ColumnMinutes()
        {
            if (EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                return 24 * 60;
            }
            return (24 * EPGUICommon.AllDays - EPGUICommon.StartHour) * 60;
        }

        private void ApplyZoom()
        {
            EPGUICommon.ZoomRate = EPGUICommon.CurrentZoom.ZoomToHeight;
            double height = ColumnMinutes() * EPGUICommon.TimeHeight * EPGUICommon.ZoomRate;
            ColumnHeight = height;
            if (_epgItemDataSource == null)
            {
                return;
            }
            foreach (EPGUIItem column in _epgItemDataSource)
            {
                column.Height = height;
                if (column.SubUIItems == null)
                {
                    continue;
                }
                foreach (EPGUIItem cell in column.SubUIItems)
                {
                    cell.Top = cell.OriginalTop * height;
                    cell.Height = cell.OriginalHeight * height;
                }
            }
        }

        public void ZoomSelectionChanged()
        {
            double rate = (this.ProgramScroll.ExtentHeight > 0) ? this.ProgramScroll.VerticalOffset / this.ProgramScroll.ExtentHeight : 0;
            ApplyZoom();
            InitializeTimeArea();
            this.ProgramScroll.UpdateLayout();
            this.ProgramScroll.ScrollToVerticalOffset(rate * this.ProgramScroll.ExtentHeight);
        }

        /// <summary>The time column on the left: from the current hour, or from the 05:00 that opens each day (date mode).</summary>
        public void InitializeTimeArea()
        {
            this.TimeList.Items.Clear();
            int firstHour = (EPGUICommon.EPGMode == EPGMode.DateMode) ? 5 : EPGUICommon.StartHour;
            int hours = (int)(ColumnMinutes() / 60);
            for (int i = 0; i < hours; i++)
            {
                int hour = (firstHour + i) % 24;
                this.TimeList.Items.Add(new TextBlock
                {
                    Text = hour.ToString(),
                    Height = 60 * EPGUICommon.TimeHeight * EPGUICommon.ZoomRate,
                });
            }
        }

        /// <summary>The headers above the columns: channels (channel mode) or days (date mode).</summary>
        public void InitializeTimeAreaEPGMode()
        {
            this.HeaderList.Items.Clear();
            if (_epgItemDataSource == null)
            {
                return;
            }
            foreach (EPGUIItem column in _epgItemDataSource)
            {
                if (EPGUICommon.EPGMode == EPGMode.DateMode)
                {
                    this.HeaderList.Items.Add(new TimeAreaChannel(column.StartTime));
                }
                else
                {
                    this.HeaderList.Items.Add(new TextBlock { Text = column.ServiceName });
                }
            }
        }

        /// <summary>The channel headers are built again, so logos loaded since show.</summary>
        public void LoadChannelLogo()
        {
            InitializeTimeAreaEPGMode();
        }

        /// <summary>Fades the grid out (true) before the data changes and in (false) after.</summary>
        public void DoAnimationFade(bool fadeOut)
        {
            var animation = new DoubleAnimation(fadeOut ? 0.3 : 1.0, TimeSpan.FromMilliseconds(200));
            this.ProgramScroll.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        #endregion

        #region Moving in the grid

        /// <summary>Scrolls to the column of the current channel.</summary>
        public void ChannelSelectionChanged()
        {
            if (_epgItemDataSource == null || EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                return;
            }
            double left = 0;
            foreach (EPGUIItem column in _epgItemDataSource)
            {
                if (column.DateOrServiceId == CurrentChannelServiceId)
                {
                    this.ProgramScroll.ScrollToHorizontalOffset(left);
                    return;
                }
                left += (column.Width > 0) ? column.Width : EPGUICommon.EachGridWidth;
            }
        }

        /// <summary>Scrolls to the current date and hour (channel mode) or the current day (date mode).</summary>
        public void DateSelectionChanged(bool isFromWheel)
        {
            DateTime begin = new DateTime(EPGUICommon.NowDay.Year, EPGUICommon.NowDay.Month, EPGUICommon.NowDay.Day, EPGUICommon.StartHour, 0, 0);
            if (EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                double left = (EPGUICommon.CurrentDateTime.Date - begin.Date).TotalDays * EPGUICommon.EachGridWidth;
                this.ProgramScroll.ScrollToHorizontalOffset(Math.Max(0, left));
                return;
            }
            double minutes = (EPGUICommon.CurrentDateTime - begin).TotalMinutes;
            this.ProgramScroll.ScrollToVerticalOffset(Math.Max(0, minutes * EPGUICommon.TimeHeight * EPGUICommon.ZoomRate));
        }

        /// <summary>The navigation asks for the other mode.</summary>
        public void SwitchEPGModeFromNavi(EPGMode mode, bool isFromTV)
        {
            if (EPGUICommon.EPGMode == mode && !isFromTV)
            {
                return;
            }
            EPGUICommon.EPGMode = mode;
            if (EPGModeChanged != null)
            {
                EPGModeChanged(mode);
            }
        }

        /// <summary>Shows the programme of a reservation: its channel at its start.</summary>
        public void ScheduleListConnection(RecordingSchedule recordingSchedule)
        {
            CurrentChannelServiceId = recordingSchedule.serviceId;
            DateTime start;
            if (DateTime.TryParse(recordingSchedule.startDateTime, out start))
            {
                EPGUICommon.CurrentDateTime = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0);
            }
            ChannelSelectionChanged();
            DateSelectionChanged(false);
        }

        private double _lastHorizontalOffset;
        private double _lastVerticalOffset;

        /// <summary>Keeps the scroll position, which giving the grid the focus may move.</summary>
        public void GetLastScrollViewer()
        {
            _lastHorizontalOffset = this.ProgramScroll.HorizontalOffset;
            _lastVerticalOffset = this.ProgramScroll.VerticalOffset;
        }

        public void SetLastScrollViewer()
        {
            this.ProgramScroll.ScrollToHorizontalOffset(_lastHorizontalOffset);
            this.ProgramScroll.ScrollToVerticalOffset(_lastVerticalOffset);
        }

        /// <summary>Puts the keyboard on the cell last focused for the current broadcast kind.</summary>
        public void KeyboardFocusCurrentEPG()
        {
            EPGUIItem item;
            if (EPGUICommon.CurrentEPGUIItemFouce.TryGetValue(EPGUICommon.CurrentBroadcastingType, out item) && item != null)
            {
                item.IsSelected = true;
            }
            GetLastScrollViewer();
            Keyboard.Focus(this.EPGTreeView);
            SetLastScrollViewer();
        }

        private void OnDirectionKey(KeyEventArgs e)
        {
            double step = 60 * EPGUICommon.TimeHeight * EPGUICommon.ZoomRate;
            switch (e.Key)
            {
                case Key.Up: this.ProgramScroll.ScrollToVerticalOffset(this.ProgramScroll.VerticalOffset - step); break;
                case Key.Down: this.ProgramScroll.ScrollToVerticalOffset(this.ProgramScroll.VerticalOffset + step); break;
                case Key.Left: this.ProgramScroll.ScrollToHorizontalOffset(this.ProgramScroll.HorizontalOffset - EPGUICommon.EachGridWidth); break;
                case Key.Right: this.ProgramScroll.ScrollToHorizontalOffset(this.ProgramScroll.HorizontalOffset + EPGUICommon.EachGridWidth); break;
                default: return;
            }
            e.Handled = true;
        }

        private void EPGTreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            OnDirectionKey(e);
        }

        private void ZoomLeftRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            this.ZoomBindingSlider.Value = Math.Max(this.ZoomBindingSlider.Minimum, this.ZoomBindingSlider.Value - this.ZoomBindingSlider.SmallChange);
        }

        private void ZoomRightRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            this.ZoomBindingSlider.Value = Math.Min(this.ZoomBindingSlider.Maximum, this.ZoomBindingSlider.Value + this.ZoomBindingSlider.SmallChange);
        }

        private void ZoomBindingSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The XAML's initial value is not a user's choice; the zoom the top bar restored stays.
            if (!this.IsLoaded)
            {
                return;
            }
            EPGUICommon.PreviewZoom.ZoomToHeight = EPGUICommon.CurrentZoom.ZoomToHeight;
            EPGUICommon.CurrentZoom.ZoomToHeight = e.NewValue;
            if (this.ProgramScroll != null)
            {
                ZoomSelectionChanged();
            }
        }

        private void ProgramScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.HeaderScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
            this.TimeScroll.ScrollToVerticalOffset(e.VerticalOffset);
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
    }
}
