/*
 * Wraps a ChannelItem for display: the channel constructor stores the channel and also makes it
 * the DataContext, so bindings in the XAML resolve against the channel's own members. Setting
 * ShowChannel raises PropertyChanged.
 */
using System.ComponentModel;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// TimeAreaDate.xaml 的交互逻辑
    /// </summary>
    public partial class TimeAreaDate : INotifyPropertyChanged
    {
        /// <summary>
        /// 用于显示的频道
        /// </summary>
        private ChannelItem _showChannel;
        /// <summary>
        /// 用于显示的频道属性，可以修改
        /// </summary>
        public ChannelItem ShowChannel
        {
            get
            {
                return _showChannel;
            }
            set
            {
                this._showChannel = value;
                // The notification carries the name ShowChannelId, so only bindings listening for
                // that name react.
                OnPropertyChanged("ShowChannelId");
                
            }
        }        
        /// <summary>
        /// TimeAreaDate的初始化
        /// </summary>
        public TimeAreaDate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="channel">ChannelItem</param>
        public TimeAreaDate(ChannelItem channel)
            : this()
        {
            ShowChannel = channel;
            // Later assignments to ShowChannel do not change DataContext; it keeps the channel
            // passed here.
            DataContext = ShowChannel;            
        }
        /// <summary>
        /// 触发控件的属性改变事件的触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性改变触发的事件
        /// </summary>
        /// <param name="property">属性</param>
        public void OnPropertyChanged(string property)
        {
            // Without subscribers, no event is raised.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
