/*
 * Decides whether a newer application version exists by merging a cached update record, kept in a
 * hidden local file, with one fetched over HTTP. It then either asks the user (CheckUpdate) or
 * just returns the result and download URL (AppStartupCheckUpdate). Both paths run the same
 * sequence: read the local record, send its Last-Modified time as If-Modified-Since, merge the two
 * records, compare the merged version with the running one, and rewrite the local file only if the
 * merged record differs. File, network and parse failures are swallowed, leaving empty fields that
 * make the check report no update.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Windows.Threading;
using System.Windows;
using Obrinix.Presentation.ComDef;


namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Provide functions to check whether a new App's version is available
    /// </summary>
    /// <remarks>
    /// Set Product's Current Version: 
    /// Project Property->Application->Assembly informatiton
    /// </remarks>
    public class CheckUpdateForSell
    {
        /// <summary>
        /// Key=value record shared by the local file and the server reply; null strings and
        /// DateTime.MinValue mean the value was not found.
        /// </summary>
        private class UpdateInfo
        {
            public string LatestVersion;
            public string DownloadUrl;
            public DateTime LastModified = DateTime.MinValue;
        }

        // The update server's host (and port) is the registry value UpdateServiceHost under the
        // application's key (as VUSelfupdateControl reads it); it defaults to this machine.
        static readonly string UpdateInfoFileUrl = "http://" + Obrinix.Common.Utility.RegistryUtility.ReadValueString(VUSelfupdateControl.UpdateServiceHostKey, "127.0.0.1:64250") + "/app/updateinfo.dat";
        /// <summary>
        /// Cache of the last merged record, rewritten by saveUpdateInfo and read first on every
        /// check.
        /// </summary>
        const string UpdateInfoFilePath = "C:\\OBRINIXApp\\Data\\updateinfo.dat";

        /// <summary>
        /// Line prefixes of the record format: a value is the rest of a line after its prefix, and
        /// lines are separated by CRLF.
        /// </summary>
        const string KeyLatestVersion = "LatestVersion=";
        const string KeyDownloadUrl = "DownloadUrl=";
        const string KeyLastModified = "Last-Modified=";

        /// <summary>
        /// Caption for the up-to-date message box, looked up in the resource dictionary on each
        /// read.
        /// </summary>
        private string currentAppName { get { return (string)GetString.GetResourceFromResourceDictionary("APP_NAME"); } }

        /// <summary>
        /// Compare Remote Version and Local Version:
        ///     1. If Remote's is higher than Local's, ask user whether to update
        ///     2. Or If Remote's is equal or lower than Local's, inform No update available
        /// </summary>
        public static bool CheckUpdate()
        {
            // A fresh instance per call holds no state of its own, so only the local file carries
            // anything between checks.
            CheckUpdateForSell chk = new CheckUpdateForSell();
            return chk.checkUpdate();
        }

        private bool checkUpdate()
        {
            bool updateYes = false;

            // 1. First, get update information from local file
            UpdateInfo localInfo = getUpdateInfoFromLocalFile();

            // 2. Try to get update information from web server
            UpdateInfo serverInfo = getUpdateInfoFromServer(localInfo.LastModified);

            // 3. Get the latest update information and update the info to local file
            UpdateInfo latestInfo = updateUpdateInfo(localInfo, serverInfo);

            // Compare latest version with current version, Is there newer version?
            if (!string.IsNullOrEmpty(latestInfo.LatestVersion) && !string.IsNullOrEmpty(latestInfo.DownloadUrl))
            {
                if (isNewerVersion(latestInfo.LatestVersion))
                {
                    // Invoke blocks until the dialog on the UI thread returns, so updateYes is set
                    // before the test below even when the check runs off the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        updateYes= showUpdateConfirmMsgBox();
                    }));

                    // The URL is handed to the shell only when it parses as an absolute http or
                    // https address; any other scheme is ignored even after the user chose Yes.
                    if (updateYes && isWebUrl(latestInfo.DownloadUrl))
                    {
                        Process.Start(latestInfo.DownloadUrl);
                    }
                }
                else if (!OBRINIXSelfupdate.AutoCheckForPC)
                {
                    string versionNumber;
                    if (OBRINIXTool.GetVersionNumber(out versionNumber))
                    {
                        string msg = String.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_DEV_99_04_Sell"), versionNumber);  //E_SET_DEV_99_04  The software version {0} is up-to-date. 
                        System.Windows.Forms.MessageBox.Show(msg, currentAppName, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }

            // 4. Save new update information if modified
            if ((localInfo.LastModified != latestInfo.LastModified) ||
                (localInfo.LatestVersion != latestInfo.LatestVersion) ||
                (localInfo.DownloadUrl != latestInfo.DownloadUrl))
            {
                saveUpdateInfo(latestInfo);
            }

            return updateYes;
        }

        /// <summary>
        /// Gates Process.Start: only absolute addresses with the http or https scheme pass, while a
        /// relative path or an absolute address with a file scheme fails.
        /// </summary>
        public static bool isWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Startup variant without any dialog: returns true when a newer version is found and hands
        /// back the merged download URL for the caller to act on.
        /// </summary>
        public static bool AppStartupCheckUpdate(out string url)
        {
            url = string.Empty;
            CheckUpdateForSell chk = new CheckUpdateForSell();
            return chk.StartupCheckUpdate(out url);
        }


        public bool StartupCheckUpdate(out string url)
        {
            bool ret = false;

            // 1. First, get update information from local file
            UpdateInfo localInfo = getUpdateInfoFromLocalFile();

            // 2. Try to get update information from web server
            UpdateInfo serverInfo = getUpdateInfoFromServer(localInfo.LastModified);

            // 3. Get the latest update information and update the info to local file
            UpdateInfo latestInfo = updateUpdateInfo(localInfo, serverInfo);

            // url receives the merged DownloadUrl even when the result is false, so it may be null
            // or may point at a version that is not newer.
            url = latestInfo.DownloadUrl;
            // Compare latest version with current version, Is there newer version?
            if (!string.IsNullOrEmpty(latestInfo.LatestVersion) && !string.IsNullOrEmpty(latestInfo.DownloadUrl))
            {
                if (isNewerVersion(latestInfo.LatestVersion))
                {
                    ret = true;
                }
            }

            // 4. Save new update information if modified
            if ((localInfo.LastModified != latestInfo.LastModified) ||
                (localInfo.LatestVersion != latestInfo.LatestVersion) ||
                (localInfo.DownloadUrl != latestInfo.DownloadUrl))
            {
                saveUpdateInfo(latestInfo);
            }
            return ret;
        }

        /// <summary>
        /// Writes the three key lines in the format parseUpdateInfo reads. LastModified is
        /// formatted with the current culture, which DateTime.Parse reads back under the same
        /// culture.
        /// </summary>
        private void saveUpdateInfo(UpdateInfo updateInfo)
        {
            Stream stream = null;

            try
            {
                stream = File.Open(UpdateInfoFilePath, FileMode.OpenOrCreate);

                using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    // Once the writer exists it owns and disposes the stream, so the local is
                    // cleared to keep finally from disposing it again; if the writer's constructor
                    // throws, finally still disposes the stream.
                    stream = null;
                    writer.WriteLine(string.Format("{0}{1}\r\n{2}{3}\r\n{4}{5}",
                        KeyLatestVersion, updateInfo.LatestVersion,
                        KeyDownloadUrl, updateInfo.DownloadUrl,
                        KeyLastModified, updateInfo.LastModified));
                }

                // The hidden attribute is set after the writer has closed the file, and a failure
                // here is swallowed like the write errors.
                File.SetAttributes(UpdateInfoFilePath, FileAttributes.Hidden);
            }
            catch (Exception)
            {
                // Handle the File operation exception
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// A missing or unreadable file yields an empty record: null version and URL, and
        /// LastModified at DateTime.MinValue.
        /// </summary>
        private UpdateInfo getUpdateInfoFromLocalFile()
        {
            UpdateInfo updateInfo = new UpdateInfo();
            Stream stream = null;

            try
            {
                stream = File.OpenRead(UpdateInfoFilePath);
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    // Same handover as in saveUpdateInfo: the reader now disposes the stream.
                    stream = null;
                    updateInfo = parseUpdateInfo(reader);
                }
            }
            catch (Exception)
            {
                // Handle the File operation exception
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            return updateInfo;
        }

        /// <summary>
        /// Starts from the caller's LastModified. When the request fails or the server reports no
        /// change, the returned record keeps the cached time with an empty version and URL, and
        /// updateUpdateInfo then falls back to the local values.
        /// </summary>
        private UpdateInfo getUpdateInfoFromServer(DateTime lastModified)
        {
            UpdateInfo updateInfo = new UpdateInfo();
            updateInfo.LastModified = lastModified;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UpdateInfoFileUrl);
            // The cached time becomes an If-Modified-Since header; GetResponse reports an
            // unchanged file as a WebException, which lands in the outer catch.
            request.IfModifiedSince = updateInfo.LastModified;

            HttpWebResponse response = null;

            try
            {
                response = (HttpWebResponse)request.GetResponse();
                // The server's Last-Modified is taken before the body is parsed, so even a reply
                // without usable fields updates the cached time.
                updateInfo.LastModified = response.LastModified;

                Stream stream = null;

                try
                {
                    stream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        // The reader now owns the response stream; clearing both locals keeps the
                        // finally blocks from disposing them again.
                        stream = null;
                        response = null;
                        UpdateInfo serverUpdateInfo = parseUpdateInfo(reader);
                        // Server fields replace the empty defaults only when present, so a partial
                        // reply can carry just one of the two values.
                        if (!string.IsNullOrEmpty(serverUpdateInfo.LatestVersion))
                        {
                            updateInfo.LatestVersion = serverUpdateInfo.LatestVersion;
                        }
 
                        if (!string.IsNullOrEmpty(serverUpdateInfo.DownloadUrl))
                        {
                            updateInfo.DownloadUrl = serverUpdateInfo.DownloadUrl;
                        }
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                // Handle the WebRequest operation exception
            }
            finally
            {
                if (response != null)
                {
                    response.Dispose();
                }
            }

            return updateInfo;
        }
        
        private UpdateInfo parseUpdateInfo(StreamReader reader)
        {
            UpdateInfo updateInfo = new UpdateInfo();

            try
            {
                string data = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(data))
                {
                    // Only CRLF separates lines; the trailing newline from WriteLine produces an
                    // empty entry, which RemoveEmptyEntries drops.
                    string[] dataArray = data.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in dataArray)
                    {
                        if (line.StartsWith(KeyLatestVersion))
                        {
                            updateInfo.LatestVersion = line.Substring(KeyLatestVersion.Length);
                        }
                        else if (line.StartsWith(KeyDownloadUrl))
                        {
                            updateInfo.DownloadUrl = line.Substring(KeyDownloadUrl.Length);
                        }
                        else if (line.StartsWith(KeyLastModified))
                        {
                            try
                            {
                                // An unparsable date leaves LastModified at DateTime.MinValue
                                // while the other keys are still read.
                                updateInfo.LastModified = DateTime.Parse(line.Substring(KeyLastModified.Length));
                            }
                            catch (Exception)
                            {
                                // Parsing string to datatime exception, just ignore
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Handle the StreamReader operation exception
            }

            return updateInfo;
        }

        /// <summary>
        /// Version and URL are taken as a pair: the server's only when both are non-empty,
        /// otherwise both from the local record, so one record never mixes the two sources.
        /// </summary>
        private UpdateInfo updateUpdateInfo(UpdateInfo localInfo, UpdateInfo serverInfo)
        {
            UpdateInfo latestInfo = new UpdateInfo();

            // Get latest update information
            if (string.IsNullOrEmpty(serverInfo.LatestVersion) || string.IsNullOrEmpty(serverInfo.DownloadUrl))
            {
                latestInfo.LatestVersion = localInfo.LatestVersion;
                latestInfo.DownloadUrl = localInfo.DownloadUrl;
            }
            else
            {
                latestInfo.LatestVersion = serverInfo.LatestVersion;
                latestInfo.DownloadUrl = serverInfo.DownloadUrl;
            }

            // Because serverInfo.LastModified starts as the local value, the local time survives a
            // failed request; only MinValue leaves the merged time at its default.
            if (serverInfo.LastModified != DateTime.MinValue)
            {
                latestInfo.LastModified = serverInfo.LastModified;
            }

            return latestInfo;
        }

        private bool isNewerVersion(string version)
        {
            bool ret = false;

            try
            {
                // updateVersion format: x.x.x.x
                string[] updateStrs = version.Split(new char[] { '.' });
                int updateH = int.Parse(updateStrs[0]);
                int updateL = int.Parse(updateStrs[1]);
                int updateRevision = int.Parse(updateStrs[2]);
                int updateBuild = int.Parse(updateStrs[3]);

                string currentVersion;
                if (OBRINIXTool.GetVersionNumber(out currentVersion))
                {
                    // currentVersion format: x.x.x.x
                    string[] currentStrs = currentVersion.Split(new char[] { '.' });
                    int currentH = int.Parse(currentStrs[0]);
                    int currentL = int.Parse(currentStrs[1]);
                    int currentRevision = int.Parse(currentStrs[2]);
                    int currentBuild = int.Parse(currentStrs[3]);

                    if (currentH < updateH)
                    {
                        ret = true;
                    }
                    else if (currentH == updateH)
                    {
                        if (currentL < updateL)
                        {
                            ret = true;
                        }
                        else if (currentL == updateL)
                        {
                            if (currentRevision < updateRevision)
                            {
                                ret = true;
                            }
                            else if ((currentRevision == updateRevision) && (currentBuild < updateBuild))
                            {
                                ret = true;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Parse exception
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Shows a modal confirm dialog owned by the main window and returns true only for Yes. Any
        /// {0} placeholder in the message receives a line break, and any exception counts as No.
        /// </summary>
        public bool showUpdateConfirmMsgBox()
        {
            bool ret = false;

            try
            {
                NotificationMessageBox noticfy = new NotificationMessageBox();
                if(NotificationMessageBox.MessageReturn.Yes == noticfy.ObrinixMessageDialog(string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_DEV_99_01_Sell"), "\r\n"), NotificationMessageBox.DialogType.ConfirmAppUpdate, Application.Current.MainWindow))  //E_SET_DEV_99_01 New OBRINIX Applicaition is available. Update NOW?
                {
                    ret = true;
                }
            }
            catch (Exception)
            { }
            return ret;

        }
    }
}
