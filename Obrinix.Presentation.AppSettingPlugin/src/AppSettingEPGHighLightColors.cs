/*
 * Declares five data-contract classes that each wrap a single AppSettingEPGHighColorEnum value
 * marked as a data member. Each highlight slot is therefore its own serializable type under
 * DataContractSerializer. The classes differ only in class and property name. None adds logic, so
 * a value set on one is carried unchanged through serialization and back.
 */
namespace Obrinix.Presentation.AppSettingPlugin {

    using Obrinix.Presentation.ComDef;

    [System.Runtime.Serialization.DataContractAttribute()]
    public class AppSettingEPGHighLightColor1 {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppSettingEPGHighColorEnum Color1HighLighting { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class AppSettingEPGHighLightColor2 {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppSettingEPGHighColorEnum Color2HighLighting { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class AppSettingEPGHighLightColor3 {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppSettingEPGHighColorEnum Color3HighLighting { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class AppSettingEPGHighLightColor4 {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppSettingEPGHighColorEnum Color4HighLighting { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class AppSettingEPGHighLightColor5 {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public AppSettingEPGHighColorEnum Color5HighLighting { get; set; }
    }
}
