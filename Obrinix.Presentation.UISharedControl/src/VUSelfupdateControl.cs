using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// The VU5 self-update tool behind OBRINIXSelfupdate. It reads the update list of the newest
    /// version from the update server, lists its files in Vu5DownLoadDlg, and on OK downloads them
    /// to a work folder and starts the first one (the installer).
    /// The server's host (and port) is the registry value UpdateServiceHost under the
    /// application's key; it defaults to this machine, 127.0.0.1:64250.
    /// The list is text, one "Key=Value" a line: Version=x.x.x.x, Label1=, Label2=, Label3=,
    /// HomePage=url, and File=name|size|url for each file.
    /// </summary>
    public class VUSelfupdateControl
    {
        public const string UpdateServiceHostKey = "UpdateServiceHost";

        private static string UpdateListUrl
        {
            get { return "http://" + RegistryUtility.ReadValueString(UpdateServiceHostKey, "127.0.0.1:64250") + "/vu5/updatelist.txt"; }
        }

        private static string WorkFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "ObrinixVU5"); }
        }

        /// <summary>
        /// The tool can run when its work folder exists or can be made.
        /// </summary>
        public bool IsReady
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(WorkFolder);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Opens the home page that the update list names.
        /// </summary>
        public void ShowHomePage()
        {
            Dictionary<string, string> info;
            List<string[]> files;
            if (ReadUpdateList(out info, out files) && info.ContainsKey("HomePage"))
            {
                Process.Start(info["HomePage"]);
            }
        }

        /// <summary>
        /// Runs the update: synchronously when sync is true and then returns its UPDATERESULT;
        /// otherwise on a worker thread, returning SUCCESS once started.
        /// </summary>
        public int Update(bool sync)
        {
            if (sync)
            {
                return (int)RunUpdate();
            }
            Thread thread = new Thread(() => RunUpdate());
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return (int)UPDATERESULT.UPDATERESULT_SUCCESS;
        }

        private UPDATERESULT RunUpdate()
        {
            Dictionary<string, string> info;
            List<string[]> files;
            if (!ReadUpdateList(out info, out files))
            {
                return UPDATERESULT.UPDATERESULT_FAIL;
            }
            string version;
            if (!info.TryGetValue("Version", out version) || !IsNewerVersion(version) || files.Count == 0)
            {
                // Nothing newer: the update is done.
                return UPDATERESULT.UPDATERESULT_SUCCESS;
            }

            List<string> labels = new List<string> { Value(info, "Label1"), Value(info, "Label2"), Value(info, "Label3") };
            Dictionary<string, string> downLoadInfo = new Dictionary<string, string>();
            foreach (string[] file in files)
            {
                downLoadInfo[file[0]] = file[1];
            }
            MessageBoxResult answer = MessageBoxResult.Cancel;
            Action ask = () => answer = new Vu5DownLoadDlg(labels, downLoadInfo).ShowDialog();
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(ask);
            }
            else
            {
                ask();
            }
            if (answer != MessageBoxResult.OK)
            {
                return UPDATERESULT.UPDATERESULT_FAIL;
            }

            try
            {
                Directory.CreateDirectory(WorkFolder);
                List<string> paths = new List<string>();
                using (WebClient client = new WebClient())
                {
                    foreach (string[] file in files)
                    {
                        string path = Path.Combine(WorkFolder, Path.GetFileName(file[0]));
                        client.DownloadFile(file[2], path);
                        paths.Add(path);
                    }
                }
                Process.Start(paths[0]);
                return UPDATERESULT.UPDATERESULT_SUCCESS;
            }
            catch (Exception)
            {
                return UPDATERESULT.UPDATERESULT_FAIL;
            }
        }

        private static string Value(Dictionary<string, string> info, string key)
        {
            string value;
            return info.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static bool ReadUpdateList(out Dictionary<string, string> info, out List<string[]> files)
        {
            info = new Dictionary<string, string>();
            files = new List<string[]>();
            try
            {
                string data;
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    data = client.DownloadString(UpdateListUrl);
                }
                foreach (string line in data.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int pos = line.IndexOf('=');
                    if (pos <= 0)
                    {
                        continue;
                    }
                    string key = line.Substring(0, pos);
                    string value = line.Substring(pos + 1);
                    if (key == "File")
                    {
                        string[] file = value.Split('|');
                        if (file.Length == 3)
                        {
                            files.Add(file);
                        }
                    }
                    else
                    {
                        info[key] = value;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsNewerVersion(string version)
        {
            string current;
            Version update, now;
            if (!OBRINIXTool.GetVersionNumber(out current) || !Version.TryParse(version, out update) || !Version.TryParse(current, out now))
            {
                return false;
            }
            return update > now;
        }
    }
}
