using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// GET with the four lamp states in the query string, all set in one call.
    /// </summary>
    [Request("/config/LEDControl", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class LEDControlRequest
    {
        /// <summary>
        /// Each argument takes 0 off, 1 lit or 2 blinking; nothing here checks the range.
        /// </summary>
        public LEDControlRequest(int powerGreen, int powerRed, int record, int network)
        {
            this.powerGreen = powerGreen;
            this.powerRed = powerRed;
            this.record = record;
            this.network = network;
        }

        /// <summary>
        /// ランプGreen
        /// 0:消灯
        /// 1:点灯
        /// 2:点滅
        /// </summary>
        public int powerGreen { get; set; }

        /// <summary>
        /// ランプRed
        /// 0:消灯
        /// 1:点灯
        /// 2:点滅
        /// </summary>
        public int powerRed { get; set; }

        /// <summary>
        /// ランプRecord
        /// 0:消灯
        /// 1:点灯
        /// 2:点滅
        /// </summary>
        public int record { get; set; }

        /// <summary>
        /// ランプNetwork
        /// 0:消灯
        /// 1:点灯
        /// 2:点滅
        /// </summary>
        public int network { get; set; }
    }
}
