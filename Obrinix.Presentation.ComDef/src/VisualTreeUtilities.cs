using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Searches in the visual tree of a control: parents and children by type, children by name.
    /// </summary>
    public static class VisualTreeUtilities
    {
        /// <summary>
        /// Nearest ancestor of type T, null when there is none.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = (child != null) ? VisualTreeHelper.GetParent(child) : null;
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// First descendant of type T, depth first; null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = (child as T) ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// First descendant whose Name is name, depth first; null when there is none.
        /// </summary>
        public static FrameworkElement FindVisualChildByName(DependencyObject parent, string name)
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                FrameworkElement found = FindVisualChildByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Every descendant of type T, in depth-first order.
        /// </summary>
        public static List<T> GetAllOfChild_T_NodesFromVisualTree<T>(DependencyObject parent) where T : DependencyObject
        {
            var list = new List<T>();
            if (parent == null)
            {
                return list;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T item = child as T;
                if (item != null)
                {
                    list.Add(item);
                }
                list.AddRange(GetAllOfChild_T_NodesFromVisualTree<T>(child));
            }
            return list;
        }

        /// <summary>
        /// Aligns the text of a combo box: the editable text box, or the presenter of the selected
        /// item when the box is not editable.
        /// </summary>
        public static void SetComboBoxTextBoxPresenterChildVerticalAlignment(ComboBox comboBox, VerticalAlignment alignment)
        {
            if (comboBox == null)
            {
                return;
            }
            comboBox.ApplyTemplate();
            FrameworkElement presenter = FindVisualChild<TextBox>(comboBox);
            if (presenter == null)
            {
                presenter = FindVisualChild<ContentPresenter>(comboBox);
            }
            if (presenter != null)
            {
                presenter.VerticalAlignment = alignment;
            }
        }

        /// <summary>
        /// Aligns the first element of type T in the combo box and the element it shows.
        /// </summary>
        public static void SetComboBoxContentPresenterChildVerticalAlignment<T>(ComboBox comboBox, VerticalAlignment alignment) where T : FrameworkElement
        {
            if (comboBox == null)
            {
                return;
            }
            comboBox.ApplyTemplate();
            T presenter = FindVisualChild<T>(comboBox);
            if (presenter == null)
            {
                return;
            }
            presenter.VerticalAlignment = alignment;
            if (VisualTreeHelper.GetChildrenCount(presenter) > 0)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                if (child != null)
                {
                    child.VerticalAlignment = alignment;
                }
            }
        }
    }
}
