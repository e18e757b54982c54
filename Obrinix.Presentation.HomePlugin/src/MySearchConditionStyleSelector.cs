/*
 * Chooses a WPF style for each item by type and content: empty or non-string items get WordStyle,
 * and any non-empty string gets ItemStyle.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.HomePlugin
{
    public class MySearchConditionStyleSelector : StyleSelector
    {
       

        public Style WordStyle { get; set; }
        public Style ItemStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style s = null;
            string str = item as string;

            // A non-string item casts to null, so an int item gets WordStyle, as does "", while
            // "abc" gets ItemStyle.
            if (string.IsNullOrEmpty(str))
            {
                s = WordStyle;
            }
            else 
            {
                s = ItemStyle;
            }

            return s;
        }

    }
}
