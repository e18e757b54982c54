/*
 * Holds one schedule entry bound by data contract names; Start and End parse the string times on
 * first read and cache them.
 */
using System;
using System.Runtime.Serialization;

namespace Obrinix.Data.Explorer
{
    [DataContract]
    public class MfSiEvent
    {
        [DataMember(Name = "domain")]
        public string domain;
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "channelId")]
        public string channelId;
        [DataMember(Name = "eventId")]
        public int eventId;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "start")]
        public string start;
        [DataMember(Name = "end")]
        public string end;
        [DataMember(Name = "channelName")]
        public string channelName;
        [DataMember(Name = "duration")]
        public int duration;

        /// <summary>
        /// Not a data member; once set, later changes to start no longer affect Start.
        /// </summary>
        DateTime? _Start = null;
        public DateTime Start 
        {
            get 
            {
                if (!_Start.HasValue)
                {
                    // Parsing uses the current culture; null or unparseable text falls back to the
                    // current local time, cached so repeated reads agree.
                    try { _Start = DateTime.Parse(start); }
                    catch (Exception) { _Start = DateTime.Now; }
                }
                return _Start.Value; 
            }
        }
        DateTime? _End = null;
        public DateTime End 
        { 
            get 
            {
                if (!_End.HasValue)
                {
                    // A bad end becomes the time of the first End read, unrelated to duration.
                    try { _End = DateTime.Parse(end); }
                    catch (Exception) { _End = DateTime.Now; }
                }
                return _End.Value; 
            } 
        }
    }
}
