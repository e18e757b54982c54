/*
 * A WPF user control that holds one EPGDateItem and raises PropertyChanged whenever that item is
 * replaced. The two-argument constructor fills the existing item with a date string and a
 * DateTime, then makes it the data context of ChannelDateText so that element's bindings read from
 * it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPG底部菜单控件
    /// </summary>
    public partial class ChannelDateControl : UserControl, INotifyPropertyChanged
    {
        #region 变量
        /// <summary>
        /// Created up front so the second constructor can set its properties without a null check.
        /// </summary>
        private EPGDateItem _showDate = new EPGDateItem();
        #endregion

        #region 属性
        public EPGDateItem ShowDate
        {
            get { return _showDate; }
            set
            {
                _showDate = value;

                // Raised on every assignment, even when the same item is assigned again.
                OnPropertyChanged("ShowDate");
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChannelDateControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dateTimeStr">日期字符串</param>
        /// <param name="currentTime">日期</param>
        public ChannelDateControl(string dateTimeStr, DateTime currentTime) : this()
        {
            // The chained parameterless constructor has already run InitializeComponent, so
            // ChannelDateText exists by the time it is used below.
            ShowDate.ItemDateTimeString = dateTimeStr;
            ShowDate.ItemDateTime = currentTime;
            ChannelDateText.DataContext = ShowDate;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 当属性值改变时主动通知 控件刷新绑定的属性值
        /// </summary>
        /// <param name="name"></param>
        public void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// 接口事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
