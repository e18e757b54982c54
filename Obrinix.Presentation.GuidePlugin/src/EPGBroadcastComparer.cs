/*
 * Orders EPG search results by broadcasting type; SimpleComparerBase applies the sort direction
 * and the tie-breaking comparer.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Obrinix.Presentation.ComDef;
using System;

namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGBroadcastComparer : SimpleComparerBase<EPGSearchItem>
    {
        public EPGBroadcastComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem obj1, EPGSearchItem obj2)
        {
            int rv = 0;

            // The enum's integer values are compared as text, so a value of 10 would sort before
            // 2.
            rv = string.Compare(((int)obj1.EpgItem.BroadcastingType).ToString(), ((int)obj2.EpgItem.BroadcastingType).ToString(), StringComparison.InvariantCulture);
            return rv;
        }
    }
}
