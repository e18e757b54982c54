using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 频道/节目一览的情报过滤类.
    /// </summary>
    [DataContract]
    public class AppGenreColorSetting
    {
        /// <summary>
        /// 频道一览情报过滤方式.
        /// </summary>
        [DataMember]
        public Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum> genreColorDict { get; set; }

        /// <summary>
        /// プログラム一览の色つけ設定.
        /// </summary>
        [DataMember]
        public FilterColorArea filterAreaValue { get; set; }
    }
}
