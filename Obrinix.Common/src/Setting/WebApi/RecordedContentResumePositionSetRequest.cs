/*
 * Form-encoded POST to /recorded/recordedContentResumePositionSet on the NvrNonUpnp port that
 * stores a resume position for one recorded item.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/recorded/recordedContentResumePositionSet", PortType.NvrNonUpnp, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RecordedContentResumePositionSetRequest
    {
        /// <summary>
        /// position is a long, so it is not limited to the int range. Its unit is not fixed by this
        /// class, and neither value is checked.
        /// </summary>
        public RecordedContentResumePositionSetRequest(string id, long position)
        {
            this.id = id;
            this.position = position;
        }

        /// <summary>
        /// id指定
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 再生再開位置
        /// </summary>
        public long position { get; set; }
    }
}
