using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 时长条件.
    /// </summary>
    [DataContract]
    public class AppMySearchTimeLengthCondition
    {
        /// <summary>
        /// 时长条件.
        /// </summary>
        [DataMember]
        public Dictionary<AppSetMySearchRecordEnum, PlayTime> TimeLengthDict { get; set; }
    }

    /// <summary>
    /// 时长条件.
    /// </summary>
    [DataContract]
    public class AppMySearchTimeLengthConditionClass
    {
        /// <summary>
        /// 时长条件.
        /// </summary>
        [DataMember]
        public Dictionary<AppSetMySearchRecordEnum, List<PlayTime>> TimeLengthDict { get; set; }
    }
}
