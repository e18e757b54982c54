/*
 * Holds a text, a height and a background brush for a time label, and sets itself as its own
 * DataContext so its XAML can bind to those three properties. The properties are plain fields
 * without change notification, so bindings see whatever values the fields hold when they are first
 * read.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// TimeControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimeControl : UserControl
    {
        #region 名称属性
        /// <summary>
        /// 变量_timeText用于保存属性TimeText的值
        /// </summary>
        private string _timeText=string.Empty;
        /// <summary>
        /// 用于显示的文本
        /// </summary>
        public string TimeText
        {
            get
            {
                return _timeText;
            }
            set
            {
                // No change notification is raised, so a bound element already showing the old
                // value is not told about this change.
                _timeText = value;
            }
        }
 
        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        public TimeControl()
        {
            // With this constructor alone, DataContext is not set to the control itself.
            InitializeComponent();            
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="text">要显示的文本内容</param>
        /// <param name="height">高度</param>
        /// <param name="background">背景</param>
        public TimeControl(string text,double height,SolidColorBrush background):this()
        {
            // The fields are filled before DataContext is assigned, so the first binding pass
            // already reads these values.
            _timeText = text;
            _timeHeight = height;
            _timeBackground = background;
            this.DataContext = this;
        }
        /// <summary>
        /// 变量_timeHeight用于保存属性TimeHeight的值
        /// </summary>
        private double _timeHeight;
        /// <summary>
        /// 用于显示的高度
        /// </summary> 
        public double TimeHeight
        {
            get
            {
                return _timeHeight;
            }
            set
            {
                _timeHeight = value;
            }
        }
        /// <summary>
        /// 变量_timeBackground用于保存属性TimeBackground的值
        /// </summary>
        private SolidColorBrush _timeBackground = Brushes.Transparent;
        /// <summary>
        /// 背景
        /// </summary>
        public SolidColorBrush TimeBackground
        {
            get
            {
                return _timeBackground;
            }
            set
            {
                _timeBackground = value;
            }
        }
    }
   
}
