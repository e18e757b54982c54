using System.Collections.Generic;
using System.Linq;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// The program's windows that are open now, by WindowID: windows activate themselves when they
    /// open and deactivate when they close, and other parts ask whether any of a set is open.
    /// </summary>
    public static class ObrinixActiveWnds
    {
        private static readonly HashSet<WindowID> active = new HashSet<WindowID>();

        public static void Activate(WindowID id)
        {
            lock (active)
            {
                active.Add(id);
            }
        }

        public static void Deactivate(WindowID id)
        {
            lock (active)
            {
                active.Remove(id);
            }
        }

        /// <summary>True when any of the given windows is open.</summary>
        public static bool IsActive(params WindowID[] ids)
        {
            lock (active)
            {
                return ids.Any(active.Contains);
            }
        }
    }
}
