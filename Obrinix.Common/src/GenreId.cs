/*
 * Data-contract pair of a genre id string and its information text. Empty is a shared invalid
 * instance, and CreateInstance fills both strings in one call.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common
{
    [DataContract]
    public class GenreId : Base
    {
        public static readonly GenreId Empty = new GenreId(false);

        public GenreId(bool isValid = true) : base(isValid)
        {
            this.InitializeValues();
        }
        
        /// <summary>
        /// The object initializer runs after the constructor, so id and information replace the
        /// empty strings InitializeValues set. A null argument is stored as null.
        /// </summary>
        public static GenreId CreateInstance(string id, string information, bool isValid = true)
        {
            var instance = new GenreId(true)
            {
                Id = id,
                Information = information
            };

            return instance;
        }
         
        #region DataMember
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Information { get; set; } 
        #endregion
        
        private void InitializeValues()
        {
            this.Id = string.Empty;
            this.Information = string.Empty;
        }
    }
}
