using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// JSON text of an object through DataContractJsonSerializer with its declared type, so
    /// DataContractJsonSerializer of the same type reads it back.
    /// </summary>
    public static class Serializer
    {
        public static string ConvertToJson<T>(T obj)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
