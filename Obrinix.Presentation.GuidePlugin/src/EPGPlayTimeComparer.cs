/*
 * Orders EPG search results by their PlayTime text; SimpleComparerBase applies the direction and
 * tie-breaking.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Obrinix.Presentation.ComDef;
using System;

namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGPlayTimeComparer : SimpleComparerBase<EPGSearchItem>
    {
        public EPGPlayTimeComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem obj1, EPGSearchItem obj2)
        {
            int rv = 0;

            // PlayTime is compared as text, not as a parsed duration.
            rv = string.Compare(obj1.PlayTime, obj2.PlayTime, StringComparison.InvariantCulture);
            return rv;
        }
    }
}
