/*
 * Holds an ID byte array and a Ver byte array, both set once by the constructor and read-only from
 * outside.
 */
namespace Obrinix.Presentation.ComDef {
    public class ACKeyDLParamter
    {
        public byte[] ID
        {
            get;
            private set;
        }

        public byte[] Ver
        {
            get;
            private set;
        }

        public ACKeyDLParamter(byte[] id, byte[] ver)
        {
            ID = id;
            Ver = ver;
        }
    }
}
