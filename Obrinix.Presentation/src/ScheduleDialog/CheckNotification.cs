/*
 * Asks an HTTP server for a notice text, using the timestamp cached in a local hidden file as the
 * If-Modified-Since value, and rewrites that file when the server reports a different
 * Last-Modified time. When the server returns text, it is shown in a modal NotificationDialog on
 * the UI thread. Check runs this whole cycle, while ShowNotificationDialog only reads the cached
 * file and shows its text. The file and the server body share one format: text lines, then a line
 * starting with "Last-Modified=" and a date, both read by parseNotificationInfo. Most file and
 * network errors are caught and ignored, so the result then falls back to an empty text or the
 * earlier timestamp.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// Instances hold no state, and each static entry point creates a fresh one only to reach the
    /// private helpers.
    /// </summary>
    public class CheckNotification
    {
        // The notice server's host (and port) is the registry value NoticeServiceHost under the
        // application's key; it defaults to this machine (where the update stand-in answers).
        private static readonly String UpdateInfoFileUrl = "http://" + Obrinix.Common.Utility.RegistryUtility.ReadValueString("NoticeServiceHost", "127.0.0.1:64250") + "/NOCTURN/information.dat";
        /// <summary>
        /// Fixed cache location, and its directory must already exist. A failed write is swallowed
        /// and the next check sends the old timestamp again.
        /// </summary>
        private const String LocalFilePath = @"C:\OBRINIXApp\Data\information.dat";
        /// <summary>
        /// Marker that ends the text part. A saved file looks like
        /// "Hello\r\nLast-Modified=&lt;date&gt;", because parsed text already ends each line with
        /// CRLF.
        /// </summary>
        private const String KeyLastModified = "Last-Modified=";

        private class NotificationInfo
        {
            public String InformationText;
            /// <summary>
            /// MinValue means no timestamp is known, either because the file was missing or because
            /// its date failed to parse.
            /// </summary>
            public DateTime LastModified = DateTime.MinValue;
        }

        /// <summary>
        /// Runs synchronously, so the network request blocks the calling thread. Dispatcher.Invoke
        /// also blocks it until the modal dialog is closed.
        /// </summary>
        public static void Check()
        {
            CheckNotification checkNotification = new CheckNotification();
            checkNotification.checkNotification();
        }

        /// <summary>
        /// Shows only the cached text, with no network access. If the file is missing the dialog
        /// gets a null text, and any exception is swallowed.
        /// </summary>
        public static void ShowNotificationDialog()
        {
            try
            {
                CheckNotification checkNotification = new CheckNotification();
                NotificationInfo localInfo = checkNotification.getInformationFromLocalFile();

                NotificationDialog dialog = new NotificationDialog(localInfo.InformationText);
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialog.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        private void checkNotification()
        {
            //Get LastModified in local file
            NotificationInfo localInfo = getInformationFromLocalFile();
            // check in server
            NotificationInfo serverInfo = getInformationFromServer(localInfo.LastModified);
            // A 304 reply or a network failure keeps the local timestamp in serverInfo, so the
            // file is rewritten only after a real response with a different time.
            if (localInfo.LastModified != serverInfo.LastModified)
            {
                saveNotificationInfo(serverInfo, localInfo);
            }
            // Only text received in this call is shown, so an unchanged or unreachable server
            // shows nothing.
            if (!String.IsNullOrWhiteSpace(serverInfo.InformationText))
            {
                Dispatcher uiDispatcher = System.Windows.Application.Current.Dispatcher;
                // The dialog is created through the application dispatcher, so Check can be called
                // from a non-UI thread.
                uiDispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                {
                    NotificationDialog dialog = new NotificationDialog(serverInfo.InformationText);
                    dialog.Owner = System.Windows.Application.Current.MainWindow;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialog.ShowDialog();
                }));
            }
        }

        /// <summary>
        /// Merges the server result into localInfo in place, because combined is the same object.
        /// The timestamp always comes from the server, while the old text is kept when the server
        /// sent none.
        /// </summary>
        private void saveNotificationInfo(NotificationInfo serverInfo, NotificationInfo localInfo)
        {
            try
            {
                //Combine Information
                NotificationInfo combined = localInfo;
                combined.LastModified = serverInfo.LastModified;
                if(!String.IsNullOrWhiteSpace(serverInfo.InformationText))
                {
                    combined.InformationText = serverInfo.InformationText;
                }
                //Save new info to local File
                Stream stream = null;
                try
                {
                    // OpenOrCreate followed by SetLength(0) truncates the file in place, and this
                    // keeps working after the Hidden attribute below has been set.
                    stream = System.IO.File.Open(LocalFilePath, FileMode.OpenOrCreate);
                    stream.SetLength(0);
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
                    {
                        // Ownership passes to the writer, which disposes the stream. Clearing the
                        // local stops the finally block from disposing it a second time.
                        stream = null;
                        // The date is written with default DateTime formatting and read back with
                        // DateTime.Parse, and both use the current culture.
                        writer.WriteLine(string.Format("{0}{1}{2}", combined.InformationText, KeyLastModified, combined.LastModified));
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Dispose();
                    }
                }
                File.SetAttributes(LocalFilePath, FileAttributes.Hidden);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Returns an empty info (null text, MinValue) when the file is missing or cannot be read.
        /// </summary>
        private NotificationInfo getInformationFromLocalFile()
        {
            NotificationInfo notificationInfo = new NotificationInfo();

            Stream file = null;
            try
            {
                file = System.IO.File.OpenRead(LocalFilePath);

                using (StreamReader reader = new StreamReader(file, Encoding.UTF8))
                {
                    // Same handoff as in saveNotificationInfo: the reader now owns the stream.
                    file = null;
                    notificationInfo = parseNotificationInfo(reader);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (file != null)
                {
                    file.Dispose();
                }
            }
            return notificationInfo;
        }

        private NotificationInfo getInformationFromServer(DateTime lastModified)
        {
            NotificationInfo notificationInfo = new NotificationInfo();
            notificationInfo.LastModified = lastModified;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UpdateInfoFileUrl);
            // The server can answer 304 when its file is not newer than the cached timestamp.
            request.IfModifiedSince = notificationInfo.LastModified;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // The server's time replaces the cached one, and this difference is what
                    // triggers the save in checkNotification.
                    notificationInfo.LastModified = response.LastModified;

                    Stream stream = null;
                    try
                    {
                        stream = response.GetResponseStream();

                        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            stream = null;
                            NotificationInfo tmpInfo = parseNotificationInfo(streamReader);
                            // An empty body leaves InformationText null, so checkNotification
                            // shows nothing and saveNotificationInfo keeps the old text.
                            if (!String.IsNullOrEmpty(tmpInfo.InformationText))
                            {
                                notificationInfo.InformationText = tmpInfo.InformationText;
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
            }
            catch (WebException exception)
            {
                // A 304 Not Modified reply arrives here as a WebException. The result keeps the
                // local timestamp and a null text.
                if (exception.Response != null)
                {
                    var status = ((HttpWebResponse)exception.Response).StatusCode;
                }
            }
            catch (Exception)
            {
            }
            return notificationInfo;
        }

        /// <summary>
        /// Splits on CRLF only and appends each line with CRLF until the first marker line.
        /// Everything after that marker is ignored. For example, "A\r\nB\r\nLast-Modified=x" gives
        /// the text "A\r\nB\r\n", and the unparsable date leaves MinValue. Input with LF-only line
        /// endings is read as a single line.
        /// </summary>
        private NotificationInfo parseNotificationInfo(StreamReader reader)
        {
            NotificationInfo notificationInfo = new NotificationInfo();
            try
            {
                var fileLines = reader.ReadToEnd();
                if (!String.IsNullOrEmpty(fileLines))
                {
                    var splitLine = fileLines.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    foreach (var line in splitLine)
                    {
                        if (line.StartsWith(KeyLastModified))
                        {
                            try
                            {
                                notificationInfo.LastModified = DateTime.Parse(line.Substring(KeyLastModified.Length));
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        }
                        else
                        {
                            notificationInfo.InformationText += line + "\r\n";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return notificationInfo;
        }
    }
}
