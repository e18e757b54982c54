// Stand-in for the UAC elevation wrapper (a native/mixed-mode library outside the project's files):
// it started an elevated worker that registered the program to start with Windows and opened the
// Windows firewall for it. No elevation and no system change happen here: the stand-in only keeps
// the auto-start registration in this process and answers success (0), so the callers run as written.
using System;

namespace ObrinixElevateWarpper
{
    public class CElevateWorkWarpper
    {
        private static readonly object _lock = new object();
        private static bool _autoStartRegistered;
        private static string _autoStartDelay = string.Empty;

        /// <summary>Registers exePath + arguments to start at sign-in after delay. 0 = done, negative = refused.</summary>
        public long SetUpAutoStart(IntPtr ownerWindow, string title, string exePath, string arguments, string delay)
        {
            lock (_lock)
            {
                _autoStartRegistered = true;
                _autoStartDelay = delay ?? string.Empty;
            }
            return 0;
        }

        /// <summary>Removes the auto-start registration. 0 = done, negative = refused.</summary>
        public long RemoveAutoStart(IntPtr ownerWindow, string title)
        {
            lock (_lock)
            {
                _autoStartRegistered = false;
                _autoStartDelay = string.Empty;
            }
            return 0;
        }

        /// <summary>Whether auto-start is registered; delay is set only when it is.</summary>
        public bool IsAutoStartRegistered(ref string delay)
        {
            lock (_lock)
            {
                if (_autoStartRegistered)
                {
                    delay = _autoStartDelay;
                }
                return _autoStartRegistered;
            }
        }

        /// <summary>Opens the firewall for exePath. 0 = done, negative = refused.</summary>
        public long SetUpFirewallRules(IntPtr ownerWindow, string exePath)
        {
            return 0;
        }
    }
}
