// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: a content directory object (DIDL-Lite).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pixela.DMx.Contents
{
    /// <summary>ARIB object type of a broadcast recording (arib:objectType).</summary>
    public enum AribObjecttype
    {
        Unknown,
        TD,
        BS,
        // ARIB_BS, the one BS type: Obrinix.Data.Agent reads it as BShi for the recorder's titles and as BS for the PC's own.
        BShi = BS,
        CS,
    }

    /// <summary>One ARIB audio component type (arib:audioComponentType).</summary>
    public class AribAudioComponentType
    {
        public AribAudioComponentType(int value) { this.Value = value; }
        public int Value { get; private set; }
    }

    /// <summary>A thumbnail made for local content.</summary>
    public class Thumbnail
    {
        public Thumbnail(TimeSpan time, System.IO.Stream data)
        {
            this.Time = time;
            this.Data = data;
        }

        public TimeSpan Time { get; private set; }
        public System.IO.Stream Data { get; private set; }
    }

    /// <summary>
    /// An object of a content directory: the DIDL-Lite properties read by the callers.
    /// </summary>
    public class CdsObject
    {
        private static readonly ReadOnlyCollection<Res> NoRes = new ReadOnlyCollection<Res>(new List<Res>());

        public CdsObject()
        {
            this.Res = NoRes;
        }

        /// <summary>True for a DIDL-Lite container, false for an item.</summary>
        public bool IsContainer { get; set; }

        /// <summary>@id</summary>
        public string At_objectId { get; set; }
        /// <summary>@parentID</summary>
        public string At_parentId { get; set; }
        /// <summary>@refID</summary>
        public string At_refID { get; set; }
        /// <summary>dc:title</summary>
        public string Dc_title { get; set; }
        /// <summary>dc:date</summary>
        public DateTime? Dc_date { get; set; }
        /// <summary>dc:description</summary>
        public string Dc_description { get; set; }
        /// <summary>upnp:class</summary>
        public string Upnp_class { get; set; }
        /// <summary>upnp:genre (each one)</summary>
        public ReadOnlyCollection<string> Upnp_genre { get; set; }
        /// <summary>upnp:channelName</summary>
        public string Upnp_channelName { get; set; }
        /// <summary>upnp:channelNr</summary>
        public string Upnp_channelNr { get; set; }
        /// <summary>upnp:scheduledStartTime</summary>
        public DateTime? Upnp_scheduledStartTime { get; set; }
        /// <summary>upnp:scheduledEndTime</summary>
        public DateTime? Upnp_scheduledEndTime { get; set; }
        /// <summary>arib:objectType</summary>
        public AribObjecttype Arib_objectType { get; set; }
        /// <summary>arib:longDescription</summary>
        public string Arib_longDescription { get; set; }
        /// <summary>arib:audioComponentType (each one)</summary>
        public ReadOnlyCollection<AribAudioComponentType> Arib_audioComponentType { get; set; }
        /// <summary>arib:videoComponentType (each one)</summary>
        public ReadOnlyCollection<int> Arib_videoComponentType { get; set; }
        /// <summary>av:cogCount (copy count)</summary>
        public string Av_cogCount { get; set; }
        /// <summary>av:chapterInfo</summary>
        public string Av_chapterInfo { get; set; }
        /// <summary>res elements</summary>
        public ReadOnlyCollection<Res> Res { get; set; }
        /// <summary>Thumbnails made for local content (null when none were made).</summary>
        public ReadOnlyCollection<Thumbnail> Thumbnails { get; set; }
    }

    /// <summary>
    /// Every object the SDK hands out (container or item) is a CdsContainer; the callers match on
    /// this type to reach Res. IsContainer tells containers from items.
    /// </summary>
    public class CdsContainer : CdsObject
    {
    }
}
