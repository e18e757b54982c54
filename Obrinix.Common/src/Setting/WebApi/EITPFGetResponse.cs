/*
 * Binary reply to EITPFGet, with its whole payload held in the Data stream.
 */
using System.IO;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Binary)]
    public class EitPfGetResponse
    {
        public MemoryStream Data { get; set; }
    }
}
