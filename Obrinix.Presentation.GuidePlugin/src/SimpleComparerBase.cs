/*
 * Base for chained sort comparers. A subclass supplies the primary ordering in CompareInner, and
 * Compare applies the sort direction, then falls back to another comparer on ties.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrinix.Presentation.GuidePlugin
{
    public abstract class SimpleComparerBase<T> : IComparer<T>
    {

        private System.Collections.Generic.IComparer<T> _Component;
        private System.ComponentModel.ListSortDirection _Direction;
        protected abstract int CompareInner(T simpleItem1, T simpleItem2);
        protected SimpleComparerBase(System.Collections.Generic.IComparer<T> component, System.ComponentModel.ListSortDirection direction)
        {
            _Component = component;
            _Direction = direction;
        }

        public int Compare(T simpleItem1, T simpleItem2)
        {
            int result = 0;
            result = CompareInner(simpleItem1, simpleItem2);
            if (_Direction == ListSortDirection.Descending)
            {
                result = -result;
            }
            // Ties go to the component comparer, which applies its own direction. With a null
            // component, ties stay 0.
            if (result == 0 && _Component != null)
            {
                result = _Component.Compare(simpleItem1, simpleItem2);
            }
            return result;
        }
    }
}
