/*
 * Serializable abstract base whose IsValid flag is fixed by the derived constructor and kept
 * through data-contract serialization.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common
{
    [DataContract]
    public abstract class Base
    {
        protected const string StringEmpty = "";

        protected Base(bool isValid)
        {
            IsValid = isValid;
        }

        [DataMember]
        public bool IsValid { get; private set; }
    }
}
