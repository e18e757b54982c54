/*
 * A Menu subclass that adds one bool dependency property, IsNormalState, which styles, triggers or
 * bindings can read and set through the plain CLR wrapper below.
 */
using System.Windows.Controls;
using System.Windows;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 控制面板屏幕显示菜单
    /// </summary>
    public  class ObrinixSettingMenu: Menu
    {
        /// <summary>
        /// Registered with ObrinixSettingMenu as owner and a metadata default of true, so the
        /// property reads true until something sets it, and clearing a local value returns it to
        /// true.
        /// </summary>
        public static DependencyProperty IsNormalStateProperty = DependencyProperty.Register("IsNormalState", typeof(bool), typeof(ObrinixSettingMenu), new FrameworkPropertyMetadata(true));

        public bool IsNormalState
        {
            get
            {
                return (bool)GetValue(IsNormalStateProperty); ;
            }
            set
            {
                SetValue(IsNormalStateProperty, value);
            }
        }
    }
}
