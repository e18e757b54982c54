/*
 * Binary-typed reply whose whole payload is kept in the Data stream.
 */
using System.IO;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Binary)]
    public class ChannelLogoDataGetResponse
    {
        public MemoryStream Data { get; set; }
    }
}
