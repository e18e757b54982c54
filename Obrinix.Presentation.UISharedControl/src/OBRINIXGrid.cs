/*
 * Adds a bindable IsSelected flag to a WPF Grid, stored as a dependency property that defaults to
 * false so styles, triggers and bindings can set or react to it.
 */
using System.Windows;

namespace Obrinix.Presentation.UISharedControl
{
    public class OBRINIXGrid : System.Windows.Controls.Grid
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(OBRINIXGrid));
        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(IsSelectedProperty);
            }
            set
            {
                this.SetValue(IsSelectedProperty, value);
            }
        }
    }
}
