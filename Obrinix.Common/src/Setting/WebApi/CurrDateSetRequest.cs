/*
 * Form-encoded POST to /config/currDateSet that hands the device its current date as one text
 * field.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/currDateSet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class CurrDateSetRequest
    {
        /// <summary>
        /// The string is stored as given; no parsing or format check happens here.
        /// </summary>
        public CurrDateSetRequest(string currDate)
        {
            this.currDate = currDate;
        }

        /// <summary>
        /// 現在時刻データ
        /// F:要求フォーマット
        /// Date: ％Y/％m/％d－％T(UTC時刻)
        /// 例:2014/3/3-03:50:55
        /// </summary>
        public string currDate { get; set; }
    }
}
