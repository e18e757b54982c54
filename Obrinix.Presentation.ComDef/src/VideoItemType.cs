/*
 * Kinds of rows in a video list; Div, GROUP_HEADER and Header all equal GroupHeader (2), and no
 * member has 4 or 5.
 */
using System;

namespace Obrinix.Presentation.ComDef
{
    public enum VideoItemType
    {
        Normal       = 0,
        Single      = 1,
        GroupHeader = 2,
        Child = 3,
        Div = GroupHeader,
        GROUP_HEADER = GroupHeader,
        Header = GroupHeader,
        Scheduled = 6,
    }
}
