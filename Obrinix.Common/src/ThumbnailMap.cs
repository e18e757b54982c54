/*
 * Maps positions within a record to thumbnail ids, as a read-only list of items tied to that
 * record.
 */
using System.Collections.ObjectModel;

namespace Obrinix.Common
{
    public class ThumbnailMap
    {
        public class Item
        {
            public Item(uint position, int thumbnailId)
            {
                this.Position = position;
                // The integer id is stored as its decimal string, so 42 becomes "42".
                this.ThumbnailId = thumbnailId.ToString();
            }
            public uint Position { get; set; }
            /// <summary>
            /// Not set by the constructor, so it starts at 0 until assigned.
            /// </summary>
            public uint BytePosition { get; set; }
            public uint TimePosition { get; set; }
            public string ThumbnailId { get; private set; }
        }

        public ThumbnailMap(Record record, ReadOnlyCollection<Item> collection)
        {
            this.Record = record;
            this.Collection = collection;
        }

        public Obrinix.Common.Record Record { get; private set; }

        public ReadOnlyCollection<Item> Collection { get; private set; }
    }
}
