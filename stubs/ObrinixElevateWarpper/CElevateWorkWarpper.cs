// Stand-in for ObrinixElevateWarpper (the program's elevation wrapper, not among the files): the work that
// needs administrator rights is handed to an elevated Windows tool (the UAC prompt comes from Windows).
// Only the members the project's files call, written from those callers.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace ObrinixElevateWarpper
{
    public class CElevateWorkWarpper
    {
        /// <summary>
        /// Adds inbound and outbound Windows Firewall rules for the program at exePath, run elevated
        /// (UAC prompt owned by hWnd). Returns the tool's exit code, or a negative value when the
        /// elevation is refused or the tool cannot run.
        /// </summary>
        public long SetUpFirewallRules(IntPtr hWnd, string exePath)
        {
            string name = Path.GetFileNameWithoutExtension(exePath);
            string args = "/c netsh advfirewall firewall add rule name=\"" + name + "\" dir=in action=allow program=\"" + exePath + "\" enable=yes"
                        + " && netsh advfirewall firewall add rule name=\"" + name + "\" dir=out action=allow program=\"" + exePath + "\" enable=yes";
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", args)
            {
                UseShellExecute = true,
                Verb = "runas",
                WindowStyle = ProcessWindowStyle.Hidden,
                ErrorDialog = hWnd != IntPtr.Zero,
                ErrorDialogParentHandle = hWnd,
            };
            try
            {
                using (Process proc = Process.Start(info))
                {
                    proc.WaitForExit();
                    return proc.ExitCode == 0 ? 0 : -proc.ExitCode;
                }
            }
            catch (Win32Exception)
            {
                return -1;
            }
        }
    }
}
