// Stand-in for ObrinixElevateWarpper (the program's elevation wrapper, not among the files): the work that
// needs administrator rights is handed to an elevated Windows tool (the UAC prompt comes from Windows).
// Only the members the project's files call, written from those callers. Where the tool can't run (not
// Windows) or the elevation is refused, the answer is negative and nothing is changed.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace ObrinixElevateWarpper
{
    public class CElevateWorkWarpper
    {
        /// <summary>
        /// The scheduled task that starts the program at sign-in.
        /// </summary>
        private const string AutoStartTaskName = "Obrinix";

        /// <summary>
        /// Adds inbound and outbound Windows Firewall rules for the program at exePath, run elevated
        /// (UAC prompt owned by hWnd). Returns the tool's exit code, or a negative value when the
        /// elevation is refused or the tool cannot run.
        /// </summary>
        public long SetUpFirewallRules(IntPtr hWnd, string exePath)
        {
            string name = Path.GetFileNameWithoutExtension(exePath);
            return RunElevated(hWnd, "/c netsh advfirewall firewall add rule name=\"" + name + "\" dir=in action=allow program=\"" + exePath + "\" enable=yes"
                        + " && netsh advfirewall firewall add rule name=\"" + name + "\" dir=out action=allow program=\"" + exePath + "\" enable=yes");
        }

        /// <summary>
        /// Registers exePath with arguments to start at sign-in after delay, run elevated. The delay
        /// comes as the task's XML holds it (PT1M), which IsAutoStartRegistered reads back; schtasks
        /// takes it as mmmm:ss (0001:00).
        /// </summary>
        public long SetUpAutoStart(IntPtr hWnd, string title, string exePath, string arguments, string delay)
        {
            string schtasksDelay = string.Empty;
            if (!string.IsNullOrEmpty(delay))
            {
                TimeSpan span = XmlConvert.ToTimeSpan(delay);
                schtasksDelay = " /delay " + string.Format("{0:0000}:{1:00}", (int)span.TotalMinutes, span.Seconds);
            }
            return RunElevated(hWnd, "/c schtasks /create /f /rl highest /sc onlogon /tn " + AutoStartTaskName
                + " /tr \"\\\"" + exePath + "\\\"" + arguments + "\"" + schtasksDelay);
        }

        /// <summary>
        /// Removes the sign-in registration, run elevated.
        /// </summary>
        public long RemoveAutoStart(IntPtr hWnd, string title)
        {
            return RunElevated(hWnd, "/c schtasks /delete /f /tn " + AutoStartTaskName);
        }

        /// <summary>
        /// Whether the sign-in registration exists; delay is set to its delay only when it does.
        /// </summary>
        public bool IsAutoStartRegistered(ref string delay)
        {
            ProcessStartInfo info = new ProcessStartInfo("schtasks.exe", "/query /xml /tn " + AutoStartTaskName)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            };
            try
            {
                using (Process proc = Process.Start(info))
                {
                    string xml = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();
                    if (proc.ExitCode != 0)
                    {
                        return false;
                    }
                    Match m = Regex.Match(xml, "<Delay>([^<]*)</Delay>");
                    delay = m.Success ? m.Groups[1].Value : string.Empty;
                    return true;
                }
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        private static long RunElevated(IntPtr hWnd, string cmdArguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", cmdArguments)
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
