/*
 * Sends typed request objects to a networked recorder over HTTP and turns the replies into typed
 * response objects, either by blocking in Process or on a background task in ProcessAsync that
 * reports through the Completed event. Each call wraps the request object in a RequestState, which
 * derives the response type by name and reads the RequestAttribute and ResponseAttribute that
 * decide HTTP method, port, command path, body format and reply format. DoRequest then picks DoGet
 * or DoPost, and ParseResponse picks binary or JSON parsing; a failed parse sends the whole
 * request again, up to three tries in all. Both paths hand back a response object even on failure,
 * using a default-constructed instance of the response type alongside the exception. POST bodies
 * are signed with a token computed from the last six MAC characters, the command path and the
 * body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data.Calc;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// NvrのPassThroughアクセク制御クラス
    /// </summary>
    internal sealed class NvrPassThroughAccess :
        EventRaiserBase
        , IPassThroughAccess
    {
        /// <summary>
        /// リクエスト処理用クラス
        /// </summary>
        public class RequestState
        {
            /// <summary>
            /// Derives everything from the request object's runtime type. A null data argument
            /// fails at GetType, and a type name that does not end in Request, or has no matching
            /// Response type in the same assembly, throws from ConvertToResponseType before Verify
            /// runs. Construction therefore also validates the request, so both Process and
            /// DoProcess fail on the calling thread for an unsupported type.
            /// </summary>
            public RequestState(string address, object data)
            {
                this.IpAddress = address;
                this.Data = data;
                this.RequestType = data.GetType();
                this.RequestAttribute = (RequestAttribute)Attribute.GetCustomAttribute(this.RequestType, typeof(RequestAttribute));
                this.ResponseType = ConvertToResponseType(this.RequestType);
                
                // ResponseType is already non-null here, because ConvertToResponseType throws
                // instead of returning null.
                this.ResponseAttribute = (ResponseAttribute)Attribute.GetCustomAttribute(this.ResponseType, typeof(ResponseAttribute));
                
                // Verify throws ArgumentException when either attribute is missing from its type,
                // so the attribute properties are non-null on every RequestState that is created.
                Verify();
                Dump();
            }

            /// <summary>
            /// Taken once at construction, so a later change of the device's address does not
            /// affect a request already built.
            /// </summary>
            public string IpAddress
            {
                get;
                set;
            }

            public HttpWebRequest Request
            {
                get;
                set;
            }

            public object Data { get; private set; }
            public RequestAttribute RequestAttribute { get; private set; }
            public Type RequestType { get; private set; }

            public ResponseAttribute ResponseAttribute { get; private set; }
            public Type ResponseType { get; private set; }
            /// <summary>
            /// DoProcess calls this again on the worker thread, so each asynchronous request is
            /// logged twice.
            /// </summary>
            public void Dump()
            {
                logger.Debug(string.Format("{0}:{1}:IpAddress = {2}, RequestType = {3}",
                    this.GetType()
                    , System.Reflection.MethodBase.GetCurrentMethod().Name
                    , this.IpAddress
                    , this.RequestType.ToString()
                    )
                );
            }

            private void Verify()
            {
                if(null == RequestType)
                {
                    throw new ArgumentException("RequestType is null");
                }

                if(null == this.RequestAttribute)
                {
                    throw new ArgumentException("RequestAttribute is null");
                }

                if(null == this.ResponseType)
                {
                    throw new ArgumentException("ResponseType is null");
                }

                if(null == this.ResponseAttribute)
                {
                    throw new ArgumentException("ResponseAttribute is null");
                }
            }
        }

        /// <summary>
        /// Used only for BoxStatusListGetRequest when the registry polling timeout reads as -1; it
        /// is in milliseconds because it is assigned to WebRequest.Timeout.
        /// </summary>
        private const int PollingInterval = 10000;        // タイムアウト時間は10秒（Polling専用）

        /// <summary>
        /// Shared by every instance and by the static helpers below.
        /// </summary>
        static Obrinix.Common.Utility.ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(LoggerConfig.file);

        /// <summary>
        /// One shared instance from Calculator.GetInstance, used by DoPost to compute the
        /// X-DTVToken header.
        /// </summary>
        static Calculator calculator = Calculator.GetInstance();
        /// <summary>
        /// Set only by the IDevice constructor; when it is null, the three properties below fall
        /// back to the strings given to the other constructor.
        /// </summary>
        IDevice device;
        string _ip;
        string _mac;
        string _deviceName;

        #region property
        /// <summary>
        /// Read on each call, so with a device the device's current address is used for every new
        /// request.
        /// </summary>
        private string IpAddress
        {
            get
            {
                if(null == device)
                {
                    return _ip;
                }
                return device.Properties.IPAddress;
            }
        }

        private string MacAddress
        {
            get
            {
                if(null == device)
                {
                    return _mac;
                }
                return device.Properties.MacAddress;
            }
        }

        private string DeviceName
        {
            get
            {
                if (null == device)
                {
                    return _deviceName;
                }
                return device.Properties.Name;
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="device"></param>
        public NvrPassThroughAccess(IDevice device)
        {
            this.device = device;
        }
        /// <summary>
        /// For use without an IDevice; these values stay fixed for the object's lifetime.
        /// </summary>
        public NvrPassThroughAccess(string ip, string mac, string deviceName)
        {
            this._ip = ip;
            this._mac = mac;
            this._deviceName = deviceName;
        }
        #endregion

        #region IPassThroughAccess Members
        /// <summary>
        /// Raised only by the asynchronous path, through the UI-context callback in DoProcess;
        /// Process returns its result directly instead.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> Completed;

        /// <summary>
        /// Returns the CancellationTokenSource created in DoProcess as an opaque handle for Cancel;
        /// appData comes back unchanged in the Completed arguments.
        /// </summary>
        public object ProcessAsync(object arg, object appData = null)
        {
            logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            object handle = this.DoProcess(arg, appData);
            logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return handle;
        }


        /// <summary>
        /// Only a CancellationTokenSource handle has any effect; anything else, null included, is
        /// ignored. The worker checks the token before sending and the UI callback checks it again
        /// before raising Completed, so a cancelled request raises no Completed event, while the
        /// web call itself does not observe the token.
        /// </summary>
        public void Cancel(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            if (handle is CancellationTokenSource)
            {
                ((CancellationTokenSource)handle).Cancel();
            }
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }


        /// <summary>
        /// Blocking counterpart of ProcessAsync with the same request, retry and error handling; it
        /// returns the AsyncEventWithDataArgs directly, with the cancelled flag false and no
        /// handle, instead of raising Completed.
        /// </summary>
        public object Process(object arg, object appData = null)
        {
            using (PfCheckInOut pf = new PfCheckInOut("[{0}][NvrPassThroughAccess] Process()", DeviceName))
            {
                // Built outside the try, so an unsupported request type throws to the caller
                // instead of being returned as an error.
                var state = new RequestState(this.IpAddress, arg);
                var mac = this.MacAddress;
                object responseObject = null;
                Exception ex = null;
                try
                {
                    // The POST signing key is the last six characters of the MAC, lower-cased:
                    // 001122AABBCC gives aabbcc. A MAC shorter than six characters throws here and
                    // ends up as the returned exception.
                    string tmpMac = mac.Substring(mac.Length - 6);
                    tmpMac = tmpMac.ToLower();
                    int ExceptionCnt = 0;
                    // Each pass sends a fresh request, since a response stream can be read only
                    // once. Only parse failures loop; a WebException from DoRequest leaves the
                    // loop at once.
                    while (true)
                    {
                        // The using closes the response whether parsing succeeds or fails, before
                        // any retry sends a new request.
                        using (var response = DoRequest(state, tmpMac))
                        {
                            try
                            {
                                // Responseオブジェクトを得る（BinaryかJson）
                                responseObject = ParseResponse(state, response);
                                break;
                            }
                            catch (Exception exPar)
                            {
                                ExceptionCnt++;
                                pf.Error(exPar, string.Format("[{0}][exCatchCnt={1}] Parse Exception!", state.ResponseType, ExceptionCnt));
                                // Counts parse failures: the first and second wait 10 ms and
                                // resend, the third (count 3) rethrows to the catch blocks below,
                                // so at most three requests are sent.
                                if (2 < ExceptionCnt)
                                {
                                    throw;
                                }
                                Thread.Sleep(10);
                            }
                        }
                    }

                }
                catch (WebException exWe)
                {
                    // ProtocolError means the server answered with an HTTP error status, so
                    // exWe.Response holds that reply.
                    if (exWe.Status == WebExceptionStatus.ProtocolError)
                    {
                        var ewRes = (HttpWebResponse)exWe.Response;
                        switch ((int)ewRes.StatusCode)
                        {
                            // 500の場合は中身を見る
                            case (int)HttpStatusCode.InternalServerError:
                                // HttpWebResponse.GetResponseStreamで抜けるのでパース処理なしで抜ける
                                try
                                {
                                    // A 500 reply can still carry a valid response body; if it
                                    // parses, it is returned with no exception. Only a
                                    // SerializationException makes the original WebException the
                                    // reported error.
                                    responseObject = ParseResponse(state, exWe.Response);
                                }
                                catch (SerializationException)
                                {
                                    ex = exWe;
                                }
                                break;

                            default:
                                ex = exWe;
                                pf.Error(exWe, string.Format("StatusCode={0}, StatusDescription={1}", ewRes.StatusCode, ewRes.StatusDescription));
                                break;
                        }
                        // Closed after any parsing so the error reply's connection is released.
                        exWe.Response.Close();
                    }
                    else
                    {
                        // Other statuses, such as timeouts or refused connections, carry no reply
                        // to inspect.
                        ex = exWe;
                    }
                }
                catch (Exception exElse)
                {
                    pf.Error(exElse, null);
                    ex = exElse;
                }
                // Callers always get a response object: on failure it is a fresh instance of the
                // response type, with the reason in the exception field.
                if (null == responseObject)
                {
                    responseObject = Activator.CreateInstance(state.ResponseType);
                }
                var args = new AsyncEventWithDataArgs<object>(responseObject, ex, false, null, appData);
                pf.Result("");
                return args;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Maps a request type to its response type by full name within the same assembly:
        /// Ns.BoxStatusListGetRequest would map to Ns.BoxStatusListGetResponse. Names not ending in
        /// Request throw, as does a missing response type.
        /// </summary>
        private static Type ConvertToResponseType(Type requestType)
        {
            string requestName = requestType.FullName;

            if (!requestName.EndsWith("Request"))
            {
                Obrinix.Common.Utility.ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(LoggerConfig.file);
                logger.Err(requestName + " is not applicable.");

                throw new ArgumentException("Argument type must be end with 'Request'.");
            }
            

            // After the EndsWith check this finds the trailing Request; a name that is exactly
            // Request gives position 0, leaves responseName empty and falls into the not-found
            // throw.
            int position = requestName.LastIndexOf("Request");
            string responseName = "";
            Type responseType = null;
            if (position > 0)
            {
                responseName = requestName.Substring(0, position) + "Response";
                // Assembly.GetType returns null rather than throwing when the name is absent,
                // which the check below turns into an ArgumentException.
                responseType = requestType.Assembly.GetType(responseName);
            }

            if (null == responseType)
            {
                Obrinix.Common.Utility.ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(LoggerConfig.file);
                logger.Err(responseName + " is not applicable.");

                throw new ArgumentException(responseName + " is not found.");
            }

            return responseType;
        }


        /// <summary>
        /// Builds key=value pairs in dictionary order, escaping values but not keys: {a: 1, b: x y}
        /// gives a=1&amp;b=x%20y, and an empty dictionary gives an empty string.
        /// </summary>
        private static string JoinParameters(IDictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder();

            bool first = true;
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                // The flag puts a separator before every pair but the first.
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append('&');
                }

                sb.Append(pair.Key);
                sb.Append('=');
                sb.Append(Uri.EscapeDataString(pair.Value));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Buffers the whole reply in memory, then creates the response type and assigns the
        /// buffer, rewound to position 0, to its Data property by reflection, so the response type
        /// needs a settable Data property that accepts a MemoryStream. The MemoryStream is not
        /// disposed here, since the response object keeps it.
        /// </summary>
        private static object ParseBinaryResponse(Type resposeType, WebResponse webResponse)
        {
            object responseObject = null;
            using (var stream = webResponse.GetResponseStream())
            {
                try
                {
                    MemoryStream memoryStream = new MemoryStream();
                    {
                        // Copying first lets the network stream be closed by the using while the
                        // data stays readable through the response object.
                        stream.CopyTo(memoryStream);
                        memoryStream.Position = 0;

                        responseObject = Activator.CreateInstance(resposeType);
                        responseObject.GetType().InvokeMember(resposeType.GetProperty("Data").Name,
                            System.Reflection.BindingFlags.SetProperty,
                            null,
                            responseObject,
                            new object[] { memoryStream }
                            );
                    }
                }
                catch (System.OutOfMemoryException exOom)
                {
                    logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ":CopyTo error = " + exOom.Message);
                    // Rethrown after logging, so in Process and DoProcess an out-of-memory failure
                    // counts as a parse failure and is retried like any other.
                    throw;
                }
            }

            return responseObject;
        }


        /// <summary>
        /// Reads the whole reply as UTF-8 text, logs up to its first 200 characters, and
        /// deserializes it with DataContractJsonSerializer into the response type; a body that does
        /// not match throws, which the callers count as a parse failure.
        /// </summary>
        private static object ParseJsonResponse(Type resposeType, WebResponse webResponse)
        {
            using (var stream = webResponse.GetResponseStream())
            {

                string formattedString = null;
                MemoryStream memoryStream = null;
                try
                {
                    memoryStream = new MemoryStream();

                    stream.CopyTo(memoryStream);
                    memoryStream.Position = 0;

                    using (var sr = new StreamReader(memoryStream, Encoding.UTF8))
                    {
                        // The StreamReader now owns the MemoryStream and disposes it, so the
                        // variable is cleared to keep the finally block from disposing it a second
                        // time; the finally disposes it only if the reader was never created.
                        memoryStream = null;
                        formattedString = sr.ReadToEnd();
                    }
                }
                finally
                {
                    if (memoryStream != null)
                        ((IDisposable)memoryStream).Dispose();
                }


                if (!string.IsNullOrEmpty(formattedString) && 0 < formattedString.Length)
                {
                    // Longer bodies are cut to 200 characters so large replies do not flood the
                    // debug log.
                    logger.Debug(resposeType.ToString() + " : " +
                            formattedString.Substring(0, formattedString.Length > 200 ? 200 : formattedString.Length));
                }

                object ret = null;
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(resposeType);
                // Re-encodes the decoded text as UTF-16 bytes for the serializer, which detects
                // the encoding from the bytes.
                using (var streamReader = new MemoryStream(Encoding.Unicode.GetBytes(formattedString)))
                {
                    ret = serializer.ReadObject(streamReader);
                }
                return ret;
            }
        }


        /// <summary>
        /// Turns the request object's public properties into name and value pairs: properties
        /// marked with IgnoreAttribute are skipped, non-string values go through ToString, and a
        /// property whose value is null or empty is logged and left out, so it never appears in the
        /// query.
        /// </summary>
        private static Dictionary<string, string> CreateQueryString(object arg)
        {
            var parameters = new Dictionary<string, string>();
            var props = arg.GetType().GetProperties();
            foreach (var prop in props)
            {
                var isIgnore = (IgnoreAttribute)Attribute.GetCustomAttribute(prop, typeof(IgnoreAttribute));
                if (null != isIgnore)
                {
                    continue;
                }

                string value;
                if (prop.PropertyType != typeof(string))
                {
                    object ret = arg.GetType().InvokeMember(prop.Name,
                                        System.Reflection.BindingFlags.GetProperty,
                                        null,
                                        arg,
                                        null);
                    value = null == ret ? null : ret.ToString();
                }
                else
                {
                    value = (string)arg.GetType().InvokeMember(prop.Name,
                                        System.Reflection.BindingFlags.GetProperty,
                                        null,
                                        arg,
                                        null);
                }

                if (!string.IsNullOrEmpty(value))
                {
                    parameters.Add(prop.Name, value);
                }
                else
                {
                    logger.Err("NvrPassThroughAccess::CreateQueryString:" + prop.Name + " is null!");

                }
            }

            return parameters;
        }


        /// <summary>
        /// Sends the parameters, if any, in the URL, with no body and no token header; only
        /// BoxStatusListGetRequest gets a custom timeout, and every other GET keeps the library
        /// default.
        /// </summary>
        private static WebResponse DoGet(RequestState state)
        {
            string url = CreateGetUrl(state);
            WebRequest request = WebRequest.Create(url);

            if(state.RequestType == typeof(BoxStatusListGetRequest))
            {
                // ポーリングのタイムアウト時間をレジストリにより変更させるために（57200,57300対応）
                int timeout = RegistryUtility.ReadValueInt(RegistryUtility.PollingTimeout);
                // -1 is taken to mean no usable registry value, and then the 10000 ms default
                // applies.
                if (-1 == timeout)
                {
                    timeout = PollingInterval;// 取得できない場合は10000ms
                }
                request.Timeout = timeout;
            }
            // A null proxy sends the request straight to the device instead of through a
            // configured system proxy.
            request.Proxy = null;
            request.Method = "GET";
            return request.GetResponse();
        }


        /// <summary>
        /// Builds the body, signs it and sends it: the body is either the URL-encoded parameters as
        /// UTF-8 or the bytes of the request object's Data MemoryStream, chosen by
        /// RequestAttribute.DataType. The token covers pin plus command plus body, but only the
        /// body is sent.
        /// </summary>
        private static WebResponse DoPost(RequestState state, string pin)
        {
            string url = CreateUrl(state);
            WebRequest request = WebRequest.Create(url);
            request.Proxy = null;
            request.Method = "POST";

            byte[] requestBinary = null;
            switch(state.RequestAttribute.DataType)
            {
                case DataType.QueryString:
                    var parameters = CreateQueryString(state.Data);
                    var queryString = JoinParameters(parameters);

                    logger.Debug("NvrPassThroughAccess::DoPost QueryString = " + queryString);

                    requestBinary = Encoding.UTF8.GetBytes(queryString);
                    break;
                case DataType.Binary:
                    // The request type must expose a Data property holding a MemoryStream; ToArray
                    // copies the whole buffer no matter where Position stands.
                    var buffer = (MemoryStream)state.Data.GetType().InvokeMember(state.Data.GetType().GetProperty("Data").Name,
                                        System.Reflection.BindingFlags.GetProperty,
                                        null,
                                        state.Data,
                                        null);
                    buffer.Position = 0;

                    requestBinary = buffer.ToArray();
                    break;
            }

            // With pin aabbcc and a command of /cmd, the signed bytes are the UTF-8 of aabbcc/cmd
            // followed by the body bytes.
            var pinCommand = pin + state.RequestAttribute.Command;
            var pinBinary = Encoding.UTF8.GetBytes(pinCommand);

            // The merged array is used only as token input and is never sent.
            byte[] mergedArray = new byte[pinBinary.Length + requestBinary.Length];     // POST bodyを連結
            Array.Copy(pinBinary, mergedArray, pinBinary.Length);
            Array.Copy(requestBinary, 0, mergedArray, pinBinary.Length, requestBinary.Length);

            logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ": begin computing token. mergedArray.Length = " + mergedArray.Length.ToString());
            var token = calculator.ComputeToken(mergedArray, mergedArray.Length);
            // Headers must be added before GetRequestStream is called, so the token is computed
            // before the body is written.
            request.Headers.Add("X-DTVToken", token);
            logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ": end computing token.");

            request.ContentType = state.RequestAttribute.ContentType;
            // Content length counts only the body, not the pin and command used for the token.
            request.ContentLength = requestBinary.Length;

            using (var stream = request.GetRequestStream())
            {
                // Streamを指定したのでAsyncの場合は不要
                stream.Write(requestBinary, 0, requestBinary.Length);
            }

            // 結果は同じなので非同期でやらない
            return request.GetResponse();
        }


        private static string CreateUrl(RequestState state)
        {
            return "http://"
                    + state.IpAddress
                    + ":" + state.RequestAttribute.Port
                    + state.RequestAttribute.Command;
        }


        /// <summary>
        /// Chooses the parser from the response type's ResponseAttribute; any other data type
        /// throws InvalidOperationException, which the callers count as a parse failure and retry.
        /// </summary>
        private static object ParseResponse(RequestState state, WebResponse webResponse)
        {
            if (DataType.Binary == state.ResponseAttribute.ResponseType)
            {
                return ParseBinaryResponse(state.ResponseType, webResponse);
            }
            else if (DataType.Json == state.ResponseAttribute.ResponseType)
            {
                return ParseJsonResponse(state.ResponseType, webResponse);
            }
            else
            {
                throw new InvalidOperationException("ResponseType property of ResponseAttribute must be Binary or Json.");
            }
        }


        /// <summary>
        /// The pin is used only on the POST path; GET requests are not signed.
        /// </summary>
        private static WebResponse DoRequest(RequestState state, string pin)
        {
            if (state.RequestAttribute.Method == HttpMethod.POST)
            {
                return DoPost(state, pin);
            }
            else if (state.RequestAttribute.Method == HttpMethod.GET)
            {
                return DoGet(state);
            }
            else
            {
                throw new InvalidOperationException("Method property of RequestAttribute must be POST or GET.");
            }
        }


        /// <summary>
        /// Parameters go into the URL only when DataType is QueryString; for any other data type
        /// the GET URL carries none.
        /// </summary>
        private static string CreateGetUrl(RequestState state)
        {
            string url = CreateUrl(state);

            // GETのときに限りURL設定を追加する
            if (DataType.QueryString == state.RequestAttribute.DataType)
            {
                var parameters = CreateQueryString(state.Data);
                var queryString = JoinParameters(parameters);
                url += "?" + queryString;
            }

            return url;
        }


        /// <summary>
        /// Builds the RequestState on the calling thread, so invalid request types throw from
        /// ProcessAsync, then runs the request on a task and returns the CancellationTokenSource at
        /// once. The worker repeats the retry and error handling of Process, then passes the result
        /// to the UI context at Background dispatcher priority, where Completed is raised unless
        /// cancellation was requested.
        /// </summary>
        private object DoProcess(object arg, object appData)
        {
            logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");

            var tokenSource = new CancellationTokenSource();

            var state = new RequestState(this.IpAddress, arg);
            var mac = this.MacAddress;
            logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": mac = " + mac);

            TaskExtension.ExecuteStartNew(Task.Factory,
                () =>
                {
                    logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":[IN]****** WEB API task begin *******");

                    OBRINIXUtil.SetCurrentThreadCultureInfo();

                    state.Dump();

                    object responseObject = null;
                    Exception tmpException = null;

                    // First cancellation check: a request cancelled before this point is never
                    // sent and raises no Completed event.
                    if (tokenSource.IsCancellationRequested)
                    {
                        return;
                    }
                    try
                    {
                        // Same key derivation as in Process: last six MAC characters, lower-cased.
                        string tmpMac = mac.Substring(mac.Length - 6);
                        tmpMac = tmpMac.ToLower();
                        int ExceptionCnt = 0;
                        while (true)
                        {
                            using (var response = DoRequest(state, tmpMac))
                            {
                                try
                                {
                                    // Responseオブジェクトを得る（BinaryかJson）
                                    responseObject = ParseResponse(state, response);
                                    break;
                                }
                                catch (Exception exPar)
                                {
                                    ExceptionCnt++;
                                    logger.Info(string.Format("[{0}][{1}][exCatchCnt={2}] Parse Exception! {3}",
                                        DeviceName, state.ResponseType, ExceptionCnt, exPar));
                                    // The third parse failure rethrows to the handlers below; the
                                    // first two wait 10 ms and resend.
                                    if(2 < ExceptionCnt)
                                    {
                                        throw;
                                    }
                                    Thread.Sleep(10);
                                }
                            }
                        }

                    }
                    catch (WebException webException)
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name
                            + ": exception occured in WEB API task, Message = " + webException.Message);

                        if (webException.Status == WebExceptionStatus.ProtocolError)
                        {
                            var res = (HttpWebResponse)webException.Response;
                            switch ((int)res.StatusCode)
                            {
                                // 500の場合は中身を見る
                                case (int)HttpStatusCode.InternalServerError:
                                    // HttpWebResponse.GetResponseStreamで抜けるのでパース処理なしで抜ける
                                    try
                                    {
                                        // As in Process, a parsable body on a 500 reply counts as
                                        // success.
                                        responseObject = ParseResponse(state, webException.Response);
                                    }
                                    catch (SerializationException)
                                    {
                                        tmpException = webException;
                                    }
                                    break;

                                default:
                                    tmpException = webException;
                                    logger.Err(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":res.StatusCode = " + res.StatusCode + ", " + res.StatusDescription);
                                    break;
                            }
                            webException.Response.Close();
                        }
                        else
                        {
                            tmpException = webException;
                        }
                    }
                    catch (Exception exception)
                    {

                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name
                            + ": exception occured in WEB API task, Message = " + exception.Message);

                        tmpException = exception;
                    }

                    // Completed is raised through the UI context, so its handlers run there rather
                    // than on the worker thread; responseObject and tmpException reach it through
                    // the closure.
                    TaskExtension.ExecuteOnUIContext(Task.Factory,
                        () =>
                        {
                            logger.Debug("****** WEB API ui task begin. *******");

                            // Second cancellation check: a request cancelled while in flight is
                            // dropped here, and its result and any exception are discarded without
                            // an event.
                            if (tokenSource.Token.IsCancellationRequested)
                            {
                                return;
                            }

                            if (responseObject == null)
                            {
                                responseObject = Activator.CreateInstance(state.ResponseType);
                            }

                            // The token source itself goes out as the handle, so handlers can
                            // match the event to the value ProcessAsync returned.
                            FireEvent<AsyncEventWithDataArgs<object>>(Completed,
                                new AsyncEventWithDataArgs<object>(responseObject, tmpException, tokenSource.IsCancellationRequested, tokenSource, appData));
                            // Closes the result once FireEvent returns, but only when the response
                            // object is itself a Stream.
                            if (responseObject != null && responseObject is Stream)
                            {
                                ((Stream)responseObject).Close();
                            }

                            logger.Debug("****** WEB API ui task finished. *******");
                        },
                        DispatcherPriority.Background);

                    logger.Debug("****** WEB API task finished. *******");
                },
                tokenSource.Token
            );

            logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");

            // This return value is the handle that Cancel expects.
            return tokenSource;
        }
        #endregion
    }
}
