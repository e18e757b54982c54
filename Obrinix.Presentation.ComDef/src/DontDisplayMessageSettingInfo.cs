using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// システム通知を表示しないメッセージ設定情報
    /// </summary>
   [DataContract]
    public class DontDisplayMessageSettingInfo
    {
       /// <summary>
       /// メッセージ情報
       /// </summary>
       [DataMember]
       public List<string> Messages { get; set; }
    }
}
