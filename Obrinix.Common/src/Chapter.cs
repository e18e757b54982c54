/*
 * Chapter list for a recording: a serializable read-only collection of chapter points, each with a
 * position, type, score and time position. Record is not a data member, so a deserialized Chapter
 * has a null Record.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Obrinix.Common
{
    [DataContract]
    public class Chapter
    {
        public Chapter(Record record, ReadOnlyCollection<Item> items)
        {
            this.Record = record;
            Collection = items;
        }

        public Record Record { get; set; }

        [DataMember]
        public ReadOnlyCollection<Item> Collection { get; private set; }

        [DataContract]
        public class Item
        {
            [DataMember]
            public UInt64 Position { get; set; }
            [DataMember]
            public UInt32 ChpType { get; set; }
            [DataMember]
            public UInt32 Score { get; set; }
            [DataMember]
            public UInt32 TimePosition { get; set; }
        }
   }
}
