using System;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Flags backed by uint so the values can be OR-ed together, for example Small | Handle gives
    /// 0x101.
    /// </summary>
    [Flags]
    public enum StockIconOptions : uint
    {
        /// <summary>Get icon small in size (16x16)</summary>
        Small = 0x000000001,
        /// <summary>Get shell-sized icon</summary>
        ShellSize = 0x000000004,
        /// <summary>Get a handle to the large icon</summary>
        Handle = 0x000000100,
        /// <summary>Retrieves the index of the icon within the system image list</summary>
        SystemIndex = 0x000004000,
        /// <summary>Put a link overlay on icon</summary>
        LinkOverlay = 0x000008000,
        /// <summary>Show icon in selected state</summary>
        Selected = 0x000010000,
        Default = 0,
        SmallIcon = Small,
    }
}
