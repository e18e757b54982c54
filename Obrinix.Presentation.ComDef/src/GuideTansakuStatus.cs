using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 番組検索ウィンドウのステータス
    /// </summary>
    [DataContract]
    public class GuideTansakuStatus
    {

        /// <summary>
        /// ウィンドウが開いているかどうか
        /// </summary>
        [DataMember]
        public bool IsOpen { get; set; }
    }
}
