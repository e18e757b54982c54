/*
 * Holds the selected ExportMode as a data contract, so DataContractSerializer can persist and
 * restore the selection.
 */
using System.Runtime.Serialization;
namespace Obrinix.Presentation.ComDef
{ 
    /// <summary>
    /// HDDMoveSelectedMode
    /// </summary>
    [DataContract]
    public class HDDMoveSelectedMode
    {
        /// <summary>
        /// HDD移動先選択状態情報
        /// </summary>
        [DataMember]
        public ExportMode ComboBoxSelectedItem
        {
            get;
            set;
        }
    }
}
