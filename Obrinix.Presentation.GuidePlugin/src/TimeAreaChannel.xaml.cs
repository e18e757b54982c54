/*
 * Backs a date cell for the guide header: the DateTime constructor stores the day of the month and
 * the abbreviated weekday as strings. Both properties raise PropertyChanged on every set so that
 * XAML bindings to them refresh.
 */
using System;
using System.ComponentModel;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// TimeAreaChannel.xaml 的交互逻辑
    /// </summary>
    public partial class TimeAreaChannel : INotifyPropertyChanged
    {
        /// <summary>
        /// 用于显示的时间
        /// </summary>
        private string _showDate;
        /// <summary>
        /// 用于显示的星期
        /// </summary>
        private string _showWeek;
        /// <summary>
        /// 用于显示的时间属性，可以修改
        /// </summary>
        public string ShowDate
        {
            get
            {
                return _showDate;
            }
            set
            {
                this._showDate = value;
                OnPropertyChanged("ShowDate");
            }
        }
        /// <summary>
        /// 用于显示的星期属性，可以修改
        /// </summary>
        public string ShowWeek
        {
            get
            {
                return _showWeek;
            }
            set
            {
                this._showWeek = value;
                OnPropertyChanged("ShowWeek");
            }
        }        
        /// <summary>
        /// TimeAreaChannel的初始化
        /// </summary>
        public TimeAreaChannel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// TimeAreaChannel的初始化
        /// </summary>
        public TimeAreaChannel(DateTime dateTime)
            : this()
        {
            // Day of month without padding, so the 5th gives the text 5.
            ShowDate = dateTime.Day.ToString();
            // "ddd" gives the abbreviated day name in OBRINIXUtil.CultureInfoJaJp.
            ShowWeek = dateTime.ToString("ddd", OBRINIXUtil.CultureInfoJaJp);
        }
        /// <summary>
        /// 属性改变时间的触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性改变触发的事件
        /// </summary>
        /// <param name="property"></param>
        public void OnPropertyChanged(string property)
        {
            // With no subscribers, the call does nothing.
            if (PropertyChanged != null)
            {
                // Raised on every assignment, including when the new value equals the old one.
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
