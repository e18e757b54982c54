using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrinix.Common;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    /// <summary>
    /// Fetches a JSON document over HTTP and reads it into a response class. Completed carries the
    /// object read, or the error with an empty object of that class, as the sheets look for the
    /// error only once they have the response.
    /// </summary>
    public class WebReqWrapper
    {
        public event EventHandler<AsyncEventWithDataArgs<object>> Completed;

        public void DoProcessAsync(string url, Type responseType)
        {
            WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            client.DownloadStringCompleted += (s, e) =>
            {
                client.Dispose();
                object data = null;
                Exception error = e.Error;
                if (error == null)
                {
                    try
                    {
                        var serializer = new DataContractJsonSerializer(responseType);
                        using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(e.Result)))
                        {
                            data = serializer.ReadObject(stream);
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                if (error != null)
                {
                    data = Activator.CreateInstance(responseType);
                }
                if (Completed != null)
                {
                    Completed(this, new AsyncEventWithDataArgs<object>(data, error));
                }
            };
            client.DownloadStringAsync(new Uri(url));
        }
    }
}
