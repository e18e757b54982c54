/*
 * Form-encoded POST to /config/DLNAMediaServerIconSet that selects a media server icon by number.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/DLNAMediaServerIconSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class DLNAMediaServerIconSetRequest
    {
        /// <summary>
        /// The constructor argument is named no, but it is stored in iconNo.
        /// </summary>
        public DLNAMediaServerIconSetRequest(int no)
        {
            iconNo = no;
        }

        /// <summary>
        /// アイコン番号
        /// </summary>
        public int iconNo { get; set; }
    }
}
