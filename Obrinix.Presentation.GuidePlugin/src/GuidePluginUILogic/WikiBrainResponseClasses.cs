/*
 * Maps the XML reply, also rooted at algebra, so XmlSerializer can read it into objects: component
 * carries part_id, duration and code, and its parameter holds a services list describing the
 * searched services and a contents list with the results. None of these classes create children,
 * so any element missing from the reply leaves its property null and readers must check each
 * level. Every value stays a string, so numbers such as duration or content_num need parsing by
 * the caller.
 */
using System.Xml.Serialization;

namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    [XmlRoot("algebra")]
    public class WikiBrainResponseClasses
    {
        [XmlElement("component")]
        public WikiComponent component { get; set; }

        public class WikiComponent
        {
            [XmlElement("part_id")]
            public string part_id { get; set; }

            [XmlElement("duration")]
            public string duration { get; set; }

            [XmlElement("code")]
            public string code { get; set; }
            [XmlElement("parameter")]
            public WikiParameter parameter { get; set; }

            public class WikiParameter
            {
                [XmlElement("services")]
                public WikiServices services { get; set; }

                [XmlElement("contents")]
                public WikiContents contents { get; set; }

                public class WikiServices
                {
                    /// <summary>
                    /// XmlElement on an array maps repeated service elements sitting directly
                    /// inside services, with no extra wrapper, one array entry per element in
                    /// document order.
                    /// </summary>
                    [XmlElement("service")]
                    public WikiService[] service { get; set; }

                    public class WikiService
                    {
                        [XmlElement("category_name")]
                        public string category_name { get; set; }

                        [XmlElement("service_name")]
                        public string service_name { get; set; }

                        [XmlElement("status")]
                        public string status { get; set; }

                        [XmlElement("search_time")]
                        public string search_time { get; set; }

                        [XmlElement("content_num")]
                        public string content_num { get; set; }

                        [XmlElement("keyword")]
                        public string keyword { get; set; }
                    }
                }

                public class WikiContents
                {
                    /// <summary>
                    /// Each content element becomes one WikiContent; that type is declared at
                    /// namespace level, but element names come from its attributes, so it reads the
                    /// same as a nested class.
                    /// </summary>
                    [XmlElement("content")]
                    public WikiContent[] content { get; set; }
                }
            }
        }
    }

    public class WikiContent
    {
        [XmlElement("common")]
        public Common common { get; set; }

        [XmlElement("option")]
        public Option option { get; set; }

        public class Common
        {
            [XmlElement("title")]
            public string title { get; set; }

            [XmlElement("information")]
            public string information { get; set; }

            [XmlElement("category_name")]
            public string category_name { get; set; }

            [XmlElement("service_name")]
            public string service_name { get; set; }

            [XmlElement("source_url")]
            public string source_url { get; set; }

            [XmlElement("source")]
            public string source { get; set; }
        }

        /// <summary>
        /// Option has no members, so the children of the option element are skipped when reading
        /// and only its presence yields a non-null object.
        /// </summary>
        public class Option { }
    }
}
