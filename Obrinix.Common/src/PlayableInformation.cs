/*
 * Serializable base for playable items, whose Update and UpdatePlayItem do nothing until
 * overridden, as Channel does. audioComponentTypes is serialized but, like PlayObject, skipped by
 * reflective Update copies.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common
{
    [DataContract]
    public class PlayableInformation : ItemBase
    {
        [DataMember]
        public string id { get; set; }

        [Setting.Ignore]
        public IPlayItem PlayObject { get; set; }

        [Setting.Ignore]
        [DataMember]
        public int[] audioComponentTypes { get; set; }

        public virtual void Update(PlayableInformation newItem)
        {
        }

        public virtual void UpdatePlayItem(PlayableInformation newItem)
        {
        }
    }
}
