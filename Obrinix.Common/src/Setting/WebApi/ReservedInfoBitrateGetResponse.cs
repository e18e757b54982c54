/*
 * JSON reply that lists recording bitrates for DTTB, BS and CS in DR and SR modes, split into HD
 * and SD, plus mobile and thumbnail rates. The constructor seeds each of these DataMember
 * properties with a fixed value, so an instance built in code holds these numbers until they are
 * overwritten. Seven read-only properties return constants and carry no DataMember, so under
 * data-contract serialization they are neither written nor read.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class ReservedInfoBitrateGetResponse
    {
        /// <summary>
        /// errorcode is left at 0. For each broadcast type the DR figure is larger than the SR one;
        /// for example, DTTB HD gets 2176 against 768.
        /// </summary>
        public ReservedInfoBitrateGetResponse()
        {
            DTTBbitrateDRHD = 2176;
            DTTBbitrateDRSD = 1280;
            BSbitrateDRHD = 3072;
            BSbitrateDRSD = 1536;
            CSbitrateDRHD = 3072;
            CSbitrateDRSD = 1536;
            DTTBbitrateSRHD = 768;
            DTTBbitrateSRSD = 256;
            BSbitrateSRHD = 1024;
            BSbitrateSRSD = 384;
            CSbitrateSRHD = 768;
            CSbitrateSRSD = 384;
            mobileBitrate = 256;
            thumbnailBitrate = 168;
        }

        /// <summary>
        /// Fixed value with no setter, so the same 2130 is returned whatever the reply contained;
        /// the six getters below follow the same pattern with smaller numbers.
        /// </summary>
        public int XRbitrate
        { 
            get
            {
                return 2130;
            }
        }

        public int XSRbitrate 
        { 
            get 
            { 
                return 1484; 
            } 
        }
        public int SRbitrate 
        { 
            get 
            {
                return 1113;
            }
        }
        public int LSRbitrate 
        { 
            get 
            {
                return 557;
            }
        }
        public int LRbitrate 
        { 
            get 
            {
                return 391;
            }
        }
        public int ERbitrate 
        { 
            get 
            {
                return 279;
            }
        }
        public int EERbitrate 
        { 
            get 
            {
                return 200;
            }
        }

        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public int DTTBbitrateDRHD { get; set; }

        [DataMember]
        public int DTTBbitrateDRSD { get; set; }

        [DataMember]
        public int DTTBbitrateSRHD { get; set; }

        [DataMember]
        public int DTTBbitrateSRSD { get; set; }

        [DataMember]
        public int BSbitrateDRHD { get; set; }

        [DataMember]
        public int BSbitrateDRSD { get; set; }

        [DataMember]
        public int BSbitrateSRHD { get; set; }

        [DataMember]
        public int BSbitrateSRSD { get; set; }

        [DataMember]
        public int CSbitrateDRHD { get; set; }

        [DataMember]
        public int CSbitrateDRSD { get; set; }

        [DataMember]
        public int CSbitrateSRHD { get; set; }

        [DataMember]
        public int CSbitrateSRSD { get; set; }

        /// <summary>
        /// mobileBitrate and thumbnailBitrate are single values that are not split by broadcast
        /// type or by HD and SD.
        /// </summary>
        [DataMember]
        public int mobileBitrate { get; set; }

        [DataMember]
        public int thumbnailBitrate { get; set; }
    }
}
