/*
 * Binary reply to EPGGet, with the payload held whole in Data.
 */
using System.IO;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Binary)]
    public class EpgGetResponse
    {
        public MemoryStream Data { get; set; }
    }
}
