/*
 * Style selector for context menus that gives MenuItem and Separator containers styles looked up
 * by key in a ResourceDictionary loaded from a pack URI in this assembly. Every selector instance
 * shares that one dictionary.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixContextMenuItemStyleSelector : StyleSelector
    {

        /// <summary>
        /// Static and shared across instances, so the style XAML is parsed at most once.
        /// </summary>
        private static ResourceDictionary dic = new ResourceDictionary();

        private static readonly string DICTIONARY_PATH = @"pack://application:,,,/Obrinix.Presentation.UISharedControl;component/ContextMenuStyle.xaml";

        public ObrinixContextMenuItemStyleSelector()

        {

            // Setting Source loads the dictionary, and only the first constructed selector finds
            // it null.
            if (dic.Source == null)
            {
                dic.Source = new Uri(DICTIONARY_PATH);
            }

        }



        /// <summary>
        /// MenuItem containers get "ObrinixMenuItem" and separators get
        /// "ObrinixSeparatorStyleKey". Any other container, or a missing key, returns null so the
        /// default style applies.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (dic.Source != null)
            {
                MenuItem mnuItem = container as MenuItem;

                Separator separator = container as Separator;


                if (mnuItem != null && dic.Contains("ObrinixMenuItem"))
                {

                    return dic["ObrinixMenuItem"] as Style;
                }

                if (separator != null && dic.Contains("ObrinixSeparatorStyleKey"))
                {
                    return dic["ObrinixSeparatorStyleKey"] as Style;
                }
            }

            return null;

        }

    }
}
