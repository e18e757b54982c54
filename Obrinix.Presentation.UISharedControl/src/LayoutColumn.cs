using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Provides a base class for listview layout
    /// </summary>
    public abstract class LayoutColumn
    {
        /// <summary>
        /// Get column wiidth
        /// </summary>
        /// <param name="column">GridViewColumn</param>
        /// <param name="dp">DependencyProperty</param>
        /// <returns>double</returns>
        protected static Nullable<double> GetColumnWidth(GridViewColumn column, DependencyProperty dp)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            // Only a locally set value is returned. With none, the result is
            // DependencyProperty.UnsetValue; a binding gives its expression object.
            object o = column.ReadLocalValue(dp);

            // An exact Double type match is needed. Unset values, expressions and any other type
            // all yield null.
            if (o != null && o.GetType() == typeof(Double))
            {
                return (Double)o;
            }

            return null;
        } 
    } 
}
