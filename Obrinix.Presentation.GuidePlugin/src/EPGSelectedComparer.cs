/*
 * Orders EPG search results by selection state; SimpleComparerBase applies the direction and
 * tie-breaking.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using Obrinix.Presentation.ComDef;


namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGSelectedComparer : SimpleComparerBase<EPGSearchItem>
    {
        public EPGSelectedComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem obj1, EPGSearchItem obj2)
        {
            int rv = 0;

            // bool.ToString yields "False" or "True", so in ascending order unselected items come
            // first.
            rv = string.Compare(obj1.IsSelected.ToString(), obj2.IsSelected.ToString(), StringComparison.InvariantCulture);
            return rv;
        }
    }
}
