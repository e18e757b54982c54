/*
 * Orders EPG search results by programme title; SimpleComparerBase applies the direction and
 * tie-breaking.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Obrinix.Presentation.ComDef;
using System;


namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGNameComparer : SimpleComparerBase<EPGSearchItem>
    {
        public EPGNameComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem obj1, EPGSearchItem obj2)
        {
            int rv = 0;

            // The invariant-culture comparison is culture-aware and case-sensitive. A null Title
            // sorts before any text, but a null EpgItem throws.
            rv = string.Compare(obj1.EpgItem.Title, obj2.EpgItem.Title, StringComparison.InvariantCulture);
            return rv;
        }
    }
}
