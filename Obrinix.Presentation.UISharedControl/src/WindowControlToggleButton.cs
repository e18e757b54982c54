/*
 * A ToggleButton subclass that adds an IsNormalState bool dependency property, registered under
 * its own owner type with a default of true, in the same way as the menu and button controls.
 */
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 窗口右上角操作按钮控件
    /// </summary>
    public class WindowControlToggleButton : ToggleButton
    {
        public static DependencyProperty IsNormalStateProperty = DependencyProperty.Register("IsNormalState", typeof(bool), typeof(WindowControlToggleButton), new FrameworkPropertyMetadata(true));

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
