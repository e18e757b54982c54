/*
 * Fetches firmware update data from two sources and reports every result through events rather
 * than return values. Device-side requests (software version, file download, progress) go through
 * a pass-through agent obtained from the device, and the agent's Completed callback turns either
 * its response or its error into one event. Web-side requests (update info, update message) run on
 * a background task, read JSON through an IWebClient and raise their events through
 * FireEventOnUIContext. In both paths a failure is reported as the same event with a null payload
 * plus the error, so callers start a call and wait for the matching Completed event.
 */
using System;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.DeviceManagement
{
    internal class UpdateFirmwareService : EventRaiserBase, IUpdateFirmwareService
    {
        public event EventHandler<AsyncEventWithDataArgs<SoftwareVersionGetResponse>> SoftwareVersionGetAsyncCompleted;
        public event EventHandler<AsyncEventWithDataArgs<UpdateInfoResponse>> GetUpdateInfoAsyncCompleted;
        public event EventHandler<AsyncEventWithDataArgs<UpdateMessageResponse>> GetUpdateMessageAsyncCompleted;
        public event EventHandler<AsyncEventWithDataArgs<UpdateFileDownloadResponse>> UpdateFileDownloadAsyncCompleted;
        public event EventHandler<AsyncEventWithDataArgs<UpdateProgressGetResponse>> UpdateProgressGetAsyncCompleted;


        /// <summary>
        /// When no web client is given, WebClientImpl is used; passing another IWebClient replaces
        /// all HTTP access made by GetUpdateInfoAsync and GetUpdateMessageAsync.
        /// </summary>
        public UpdateFirmwareService(IDevice device, IWebClient webClient=null)
        {
            this.device = device;
            this.webClient = webClient ?? new WebClientImpl();
        }

        public void SoftwareVersionGetAsync()
        {
            // A new agent is requested per call, and the handler is attached before ProcessAsync
            // is started, so it is in place when the agent completes.
            var passThroughAccess = device.CreatePassThroughAgent();

            passThroughAccess.Completed += (o, e) =>
                {
                    // A null Data is taken as failure and reported with e.Error instead of a
                    // payload.
                    if (e.Data != null)
                    {
                        var resData = e.Data as SoftwareVersionGetResponse;
                        FireEvent(
                            SoftwareVersionGetAsyncCompleted,
                            new AsyncEventWithDataArgs<SoftwareVersionGetResponse>(resData));
                    }
                    else
                    {
                        FireEvent(
                            SoftwareVersionGetAsyncCompleted,
                            new AsyncEventWithDataArgs<SoftwareVersionGetResponse>(
                                null,
                                e.Error));
                    }
                };

            passThroughAccess.ProcessAsync(new SoftwareVersionGetRequest());
        }

        public void GetUpdateInfoAsync()
        {
            Task.Factory.ExecuteStartNew(
                () =>
                {
                    // The culture is applied on the task's own thread before any reading or
                    // parsing happens there.
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    try
                    {
                        // The whole response is read as one UpdateInfoResponse JSON object; any
                        // failure in opening, reading or parsing lands in the catch and is raised
                        // as the same event with a null payload and the exception.
                        using (var stream = this.webClient.Open(updateInfoUrl))
                        {
                            var jsonSerializer = new DataContractJsonSerializer(typeof(UpdateInfoResponse));
                            var resData = (UpdateInfoResponse)jsonSerializer.ReadObject(stream);

                            FireEventOnUIContext(
                                GetUpdateInfoAsyncCompleted,
                                new AsyncEventWithDataArgs<UpdateInfoResponse>(resData));
                        }
                    }
                    catch (Exception ex)
                    {
                        FireEventOnUIContext(
                            GetUpdateInfoAsyncCompleted,
                            new AsyncEventWithDataArgs<UpdateInfoResponse>(null, ex));
                    }
                });
        }

        public void GetUpdateMessageAsync(string messageUrl)
        {
            Task.Factory.ExecuteStartNew(
                () =>
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    try
                    {
                        using (var stream = this.webClient.Open(messageUrl))
                        {
                            var stremReader = new StreamReader(stream);
                            var content = stremReader.ReadToEnd();
                            // JSON strings may not hold raw control characters, so each literal
                            // tab is rewritten as the two-character escape backslash-t before
                            // parsing; a message string containing a tab would otherwise make
                            // ReadObject throw.
                            content = content.Replace("\t", "\\t");
                            var jsonSerializer = new DataContractJsonSerializer(typeof(UpdateMessageResponse));
                            // The edited text is re-encoded as UTF-16 little-endian, an encoding
                            // DataContractJsonSerializer detects on its own, so no encoding has to
                            // be named for the reader.
                            var resData = (UpdateMessageResponse)jsonSerializer.ReadObject(new MemoryStream(Encoding.Unicode.GetBytes(content)));

                            FireEventOnUIContext(
                                GetUpdateMessageAsyncCompleted,
                                new AsyncEventWithDataArgs<UpdateMessageResponse>(resData));
                        }
                    }
                    catch (Exception ex)
                    {
                        FireEventOnUIContext(
                           GetUpdateMessageAsyncCompleted,
                           new AsyncEventWithDataArgs<UpdateMessageResponse>(null, ex));
                    }
                });

        }

        public void UpdateFileDownloadAsync(string firmUrl, bool forcedUpdate)
        {
            var passThroughAccess = device.CreatePassThroughAgent();

            passThroughAccess.Completed += (o, e) =>
                {
                    if (e.Data != null)
                    {
                        var resData = e.Data as UpdateFileDownloadResponse;
                        FireEvent(
                            UpdateFileDownloadAsyncCompleted,
                            new AsyncEventWithDataArgs<UpdateFileDownloadResponse>(resData));
                    }
                    else
                    {
                        FireEvent(
                            UpdateFileDownloadAsyncCompleted,
                            new AsyncEventWithDataArgs<UpdateFileDownloadResponse>(null, e.Error));
                    }
                };

            // The request carries the forced flag as an integer: true is sent as 1 and false as 0.
            passThroughAccess.ProcessAsync(new UpdateFileDownloadRequest(firmUrl, forcedUpdate ? 1 : 0));
            
        }

        public void UpdateProgressGetAsync()
        {
            var passThroughAccess = device.CreatePassThroughAgent();

            passThroughAccess.Completed += (o, e) =>
            {
                if (e.Data != null)
                {
                    var resData = e.Data as UpdateProgressGetResponse;
                    FireEvent(
                        UpdateProgressGetAsyncCompleted,
                        new AsyncEventWithDataArgs<UpdateProgressGetResponse>(resData));
                }
                else
                {
                    FireEvent(
                        UpdateProgressGetAsyncCompleted,
                        new AsyncEventWithDataArgs<UpdateProgressGetResponse>(null, e.Error));
                }
            };

            passThroughAccess.ProcessAsync(new UpdateProgressGetRequest());
        }

        private IDevice device;
        private IWebClient webClient;
        /// <summary>
        /// Built once when the type is first used: the host comes from the registry value
        /// UpdateServiceHost, with a default host and port passed as the second argument, and is
        /// joined into a plain http URL for the update info file. Registry changes made later are
        /// not seen by this value.
        /// </summary>
        private static string updateInfoUrl = "http://" + RegistryUtility.ReadValueString("UpdateServiceHost", "127.0.0.1:64250") + "/device/updateInfo.txt";

    }

    internal sealed class WebClientImpl : IWebClient
    {
        public Stream Open(string url)
        {
            // GetResponse blocks until the server answers, which is why both callers run it inside
            // a background task; the returned stream belongs to the caller, who closes it with a
            // using block.
            var request = WebRequest.Create(url);
            var response = request.GetResponse();
            var stream = response.GetResponseStream();

            return stream;
        }
    }
}
