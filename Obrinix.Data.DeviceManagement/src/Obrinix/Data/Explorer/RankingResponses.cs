/*
 * Maps two XML ranking documents onto classes for XmlSerializer, one rooted at "schedules" and one
 * at "programClasses". A schedule carries station, time span and link attributes plus nested
 * program and popularity elements.
 */
namespace Obrinix.Data.Explorer {
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("schedules")]
    public class FutureRankingResponse {
        /// <summary>
        /// Each repeated "schedule" child becomes one array entry directly, with no wrapping
        /// element around the list.
        /// </summary>
        [XmlElement("schedule")]  public FutureRanking[] Ranking { get; set; }
    }

    [XmlRoot("programClasses")]
    public class PastRankingResponse {
        [XmlElement("programClass")]  public PastRanking[] Ranking { get; set; }
    }

    public class FutureRanking {
        [XmlAttribute("analogStationName")] public string AnalogStationName {get;set;}
        /// <summary>
        /// Start and end times are kept as raw attribute text; nothing here parses them.
        /// </summary>
        [XmlAttribute("startedAt")]         public string StartedAt {get;set;}
        [XmlAttribute("endedAt")]           public string EndedAt {get;set;}
        [XmlAttribute("url")]               public string Url {get;set;}
        [XmlElement("program")]    public Program Prog {get;set;}
        [XmlElement("popularity")] public Popularity Popular {get;set;}
        public class Program {
            [XmlAttribute("analogGenreName")] public string GenreName {get;set;}
            [XmlElement("title")]  public string Title {get;set;}
        }
        public class Popularity {
            /// <summary>
            /// Priority and score also stay strings, so comparing them numerically needs conversion
            /// first.
            /// </summary>
            [XmlAttribute("priority")] public string Priority {get;set;}
            [XmlAttribute("score")]    public string Score {get;set;}
        }
    }
}
