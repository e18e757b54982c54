using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 应用程序设定的排序方式－人气EPG.
    /// </summary>
    [DataContract]
    public class AppPopEPGSortMode
    {
        /// <summary>
        /// 排序方式.
        /// </summary>
        [DataMember]
        public SortMode SortMode { get; set; }
    }
}
