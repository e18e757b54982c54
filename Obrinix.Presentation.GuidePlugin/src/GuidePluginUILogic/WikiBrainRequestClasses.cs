/*
 * Describes the XML request sent under an algebra root as a chain of nested classes: component
 * holds parameter, which holds s_param, then service, then keyword. Each constructor creates the
 * next level, so one new root gives a full object path that callers fill with plain assignments.
 * String leaves left null are omitted by XmlSerializer, while the container elements are written.
 */
using System.Linq;
using System.Xml.Serialization;

namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    // 请求 xml 节点
    [XmlRoot("algebra")]
    public class WikiBrainRequestClasses
    {
        public WikiBrainRequestClasses()
        {
            // Each nested constructor builds its own child, so this call creates the whole chain
            // down to WikiKeyword; setting any of these properties to null drops that element and
            // everything under it from the output.
            this.component = new WikiComponent();
        }

        [XmlElement("component")]
        public WikiComponent component { get; set; }

        public class WikiComponent
        {
            public WikiComponent()
            {
                this.parameter = new WikiParameter();
            }
            [XmlElement("part_id")]
            public string part_id { get; set; }

            [XmlElement("name")]
            public string name { get; set; }

            [XmlElement("parameter")]
            public WikiParameter parameter { get; set; }

            public class WikiParameter
            {
                public WikiParameter()
                {
                    this.s_param = new WikiSParam();
                }
                [XmlElement("ver")]
                public string ver { get; set; }

                [XmlElement("from")]
                public string from { get; set; }

                [XmlElement("s_param")]
                public WikiSParam s_param { get; set; }

                public class WikiSParam
                {
                    public WikiSParam()
                    {
                        this.service = new WikieService();
                    }

                    [XmlElement("service")]
                    public WikieService service { get; set; }

                    public class WikieService
                    {
                        public WikieService()
                        {
                            this.keyword = new WikiKeyword();
                        }

                        [XmlElement("service_name")]
                        public string service_name { get; set; }

                        /// <summary>
                        /// limit is kept as text and written as given; nothing here checks that it
                        /// is numeric.
                        /// </summary>
                        [XmlElement("limit")]
                        public string limit { get; set; }

                        [XmlElement("keyword")]
                        public WikiKeyword keyword { get; set; }

                        public class WikiKeyword
                        {
                            /// <summary>
                            /// The inner property reuses the element name keyword, so the search
                            /// text is written as a keyword element inside another keyword element.
                            /// </summary>
                            [XmlElement("keyword")]
                            public string keyword { get; set; }
                        }
                    }
                }
            }
        }
    }
}
