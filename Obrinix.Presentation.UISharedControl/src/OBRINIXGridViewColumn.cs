/*
 * Adds two bindable bool flags to a GridViewColumn: IsSelected, which defaults to false, and
 * IsWidthChangedToParent, which OBRINIXListView checks on each arrange pass to pick the column it
 * stretches to fill the list.
 */
using System.Windows;

namespace Obrinix.Presentation.UISharedControl
{
    public class OBRINIXGridViewColumn : System.Windows.Controls.GridViewColumn
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(OBRINIXGridViewColumn),
            new FrameworkPropertyMetadata(false));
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

        /// <summary>
        /// Registered without metadata, so it defaults to false; when several columns set it,
        /// OBRINIXListView stretches only the last one and leaves every flagged column out of its
        /// fixed-width total.
        /// </summary>
        public static readonly DependencyProperty IsWidthChangedToParentProperty =
            DependencyProperty.Register("IsWidthChangedToParent", typeof(bool), typeof(OBRINIXGridViewColumn));
        public bool IsWidthChangedToParent
        {
            get
            {
                return (bool)this.GetValue(IsWidthChangedToParentProperty);
            }
            set
            {
                this.SetValue(IsWidthChangedToParentProperty, value);
            }
        }
    }
}
