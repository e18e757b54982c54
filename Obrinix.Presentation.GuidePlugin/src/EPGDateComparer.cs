/*
 * Orders EPG search results by their DuringTime text; SimpleComparerBase applies the direction and
 * tie-breaking.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Obrinix.Presentation.ComDef;
using System;

namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGDateComparer : SimpleComparerBase<EPGSearchItem>
    {
        public EPGDateComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem obj1, EPGSearchItem obj2)
        {
            int rv = 0;

            // The ordering is by text, not by a parsed date or time.
            rv = string.Compare(obj1.DuringTime, obj2.DuringTime, StringComparison.InvariantCulture);
            return rv;
        }
    }
}
