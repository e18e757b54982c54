/*
 * Maps an XML response onto nested classes for XmlSerializer, going from the root through
 * component and parameter to services and contents. Services carry per-source status and counts,
 * and contents carry result items, each made of common and option blocks. Every leaf value is a
 * string, so numbers and times arrive unparsed, and an absent element leaves its property null.
 */
using System.Xml.Serialization;

namespace Obrinix.Data.Explorer
{
    /// <summary>
    /// The document's root element must be named algebra, or XmlSerializer rejects it during
    /// deserialization.
    /// </summary>
    [XmlRoot("algebra")]
    public class SfPrimitiveResponseClasses
    {
        [XmlElement("component")]
        public SfPrimitiveComponent Component { get; set; }

        public class SfPrimitiveComponent
        {
            [XmlElement("part_id")]
            public string PartId { get; set; }

            /// <summary>
            /// Kept as raw text; this model does no parsing or format check.
            /// </summary>
            [XmlElement("duration")]
            public string Duration { get; set; }

            [XmlElement("code")]
            public string Code { get; set; }

            [XmlElement("code_description")]
            public string CodeDescription { get; set; }

            /// <summary>
            /// Splits the payload into services, which are per-source search status, and contents,
            /// which are the returned items.
            /// </summary>
            [XmlElement("parameter")]
            public SfPrimitiveParameter Parameter { get; set; }

            public class SfPrimitiveParameter
            {
                [XmlElement("services")]
                public SfPrimitiveServices Services { get; set; }


                [XmlElement("contents")]
                public SfPrimitiveContents Contents { get; set; }

                public class SfPrimitiveServices
                {
                    /// <summary>
                    /// XmlElement on an array maps each repeated service child directly under
                    /// services to one entry, in document order, with no extra wrapper element.
                    /// </summary>
                    [XmlElement("service")]
                    public SfPrimitiveService[] Service { get; set; }

                    public class SfPrimitiveService
                    {
                        [XmlElement("category_name")]
                        public string CategoryName { get; set; }

                        [XmlElement("service_name")]
                        public string ServiceName { get; set; }

                        [XmlElement("status")]
                        public string Status { get; set; }

                        [XmlElement("icon")]
                        public string Icon { get; set; }

                        [XmlElement("search_time")]
                        public string SearchTime { get; set; }

                        /// <summary>
                        /// Counts stay text: a value of 20 is held as the string "20".
                        /// </summary>
                        [XmlElement("content_num")]
                        public string ContentNum { get; set; }

                        [XmlElement("total_results")]
                        public string TotalResults { get; set; }

                        [XmlElement("keyword")]
                        public string Keyword { get; set; }

                        [XmlElement("cache_hit")]
                        public string CacheHit { get; set; }

                        [XmlElement("source")]
                        public string Source { get; set; }
                    }
                }

                public class SfPrimitiveContents
                {
                    /// <summary>
                    /// Same mapping as Service: each content child becomes one array entry.
                    /// </summary>
                    [XmlElement("content")]
                    public SfPrimitveContent[] Content { get; set; }

                    public class SfPrimitveContent
                    {
                        /// <summary>
                        /// Also arrays, so a content holding two common elements yields two
                        /// entries.
                        /// </summary>
                        [XmlElement("common")]
                        public SfPrimitveCommon[] Common { get; set; }

                        [XmlElement("option")]
                        public SfPrimitveOption[] Option { get; set; }

                        public class SfPrimitveCommon
                        {
                            [XmlElement("category_name")]
                            public string CategoryName { get; set; }

                            [XmlElement("service_name")]
                            public string ServiceName { get; set; }

                            [XmlElement("title")]
                            public string Title { get; set; }

                            /// <summary>
                            /// Start and end are raw strings; no time format or zone is applied
                            /// here.
                            /// </summary>
                            [XmlElement("start")]
                            public string Start { get; set; }

                            [XmlElement("end")]
                            public string End { get; set; }

                            [XmlElement("information")]
                            public string Information { get; set; }

                            [XmlElement("thumbnail_url")]
                            public string ThumbnailUrl { get; set; }

                            [XmlElement("original_image_url")]
                            public string OriginalImageUrl { get; set; }

                            [XmlElement("source_url")]
                            public string SourceUrl { get; set; }

                            [XmlElement("source")]
                            public string Source { get; set; }

                            [XmlElement("genre")]
                            public string Genre { get; set; }

                            [XmlElement("uid")]
                            public string Uid { get; set; }
                        }

                        /// <summary>
                        /// Has no members, so XmlSerializer skips any children inside option,
                        /// though each option element still produces an entry.
                        /// </summary>
                        public class SfPrimitveOption
                        {
                        }
                    }
                }
            }
        }
    }
}
