using System.ComponentModel;
using System.Collections.Generic;
using System;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGChannelComparer : SimpleComparerBase<EPGSearchItem>
    {
        public EPGChannelComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem obj1, EPGSearchItem obj2)
        {
            int rv = 0;

            // Compared as text: zero-padded numbers such as Obrinix.Data.EITCore and 101 keep numeric order, but
            // unpadded 10 sorts before 9.
            rv = string.Compare(obj1.ChannelNumber, obj2.ChannelNumber, StringComparison.InvariantCulture);
            return rv;
        }
    }
}
