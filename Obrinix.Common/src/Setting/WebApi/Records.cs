/*
 * Declares the request and reply shapes for a set of recorder HTTP calls under /recorded and
 * /status. Each call is a pair of plain classes whose only logic is constructors that copy their
 * arguments into properties. Every request class except the title-detail pair carries a Request
 * attribute giving its path, a port type, the HTTP method, how its parameters are sent (TextQuery
 * or None) and, for some, a form content type; its public properties hold the parameter values.
 * Every response class except the title-detail one carries a Response attribute marking the reply
 * as Binary, kept whole in a MemoryStream, or Json, mapped through DataContract and DataMember
 * onto properties that begin with an errorcode. Several calls come as Start, Get and Stop triples,
 * where Start and Stop are POSTs carrying the same fields as the GET between them. List replies
 * return the ids (mail, board and HDD) that the matching single-item requests take as constructor
 * arguments.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    #region SeMapData

    /// <summary>
    /// Binary replies keep the whole body in one MemoryStream instead of mapped fields, which is
    /// why this class and the other Binary responses carry no DataContract or DataMember
    /// attributes.
    /// </summary>
    [Response(DataType.Binary)]
    public class SeMapDataGetResponse
    {
        /// <summary>
        /// Data has no initializer, so it stays null until something assigns a stream to it.
        /// </summary>
        public MemoryStream Data { get; set; }
    }

    #endregion

    #region PMTMap

    /// <summary>
    /// A GET on the WebApi port with DataType.TextQuery, whose single parameter is the id property
    /// set by the constructor.
    /// </summary>
    [Request("/recorded/PMTMapGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
	public class PmtMapGetRequest
	{
	    /// <summary>
	    /// The id is stored as given; a null or empty id is not rejected here and reaches the
	    /// request unchanged.
	    /// </summary>
	    public PmtMapGetRequest(string id)
        {
            this.id = id;
        }

        public string id { get; set; }
    }

    [Response(DataType.Binary)]
    public class PmtMapGetResponse
    {
        public MemoryStream Data { get; set; }
    }

    #endregion

    #region ThumbnailMap

    /// <summary>
    /// Same shape as PmtMapGetRequest: one string id, a GET on the WebApi port sent as text query,
    /// answered by a Binary reply.
    /// </summary>
    [Request("/recorded/thumbnailMapGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
	public class ThumbnailMapGetRequest
	{
	    public ThumbnailMapGetRequest(string id)
        {
            this.id = id;
        }

        public string id { get; set; }
    }

    [Response(DataType.Binary)]
    public class ThumbnailMapGetResponse
    {
        public MemoryStream Data { get; set; }
    }

    #endregion

    #region RecordedContentThumbnail

    /// <summary>
    /// Takes two string ids, the item id and a thumbnailEntryId. Nothing here checks that the entry
    /// id belongs to that item or that either value is non-empty.
    /// </summary>
    [Request("/recorded/recordedContentThumbnailGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
	public class RecordedContentThumbnailGetRequest
	{
	    public RecordedContentThumbnailGetRequest(string id, string thumbnailEntryId)
	    {
	        this.id = id;
	        this.thumbnailEntryId = thumbnailEntryId;
	    }

        public string id { get; set; }

        public string thumbnailEntryId { get; set; }
    }

    /// <summary>
    /// The reply is raw binary in Data, with no errorcode field, so a failure can't be read from a
    /// mapped property the way it can for the Json replies.
    /// </summary>
    [Response(DataType.Binary)]
    public class RecordedContentThumbnailGetResponse
    {
        public MemoryStream Data { get; set; }
    }
    #endregion

    #region RecordContentChpData

    /// <summary>
    /// Unlike the WebApi calls above, the Chp data calls target PortType.NvrNonUpnp and pass an
    /// explicit "application/x-www-form-urlencoded" content type even though the method is GET.
    /// </summary>
    [Request("/recorded/recordedContentChpDataGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RecordContentChpDataRequest
    {
        /// <summary>
        /// offset and length select a window of the data and are stored without range checks, so
        /// negative values or a window past the end pass through. For example, with a size of 10000
        /// from the matching size call and a length of 4096, the windows start at 0, 4096 and 8192,
        /// and the last one needs only 1808.
        /// </summary>
        public RecordContentChpDataRequest(string id, int offset, int length)
        {
            this.id = id;
            this.offset = offset;
            this.length = length;
        }

        public string id { get; set; }

        public int offset { get; set; }
        public int length { get; set; }
    }

    [Response(DataType.Binary)]
    public class RecordContentChpDataResponse
    {
        public MemoryStream Data { get; set; }
    }
    #endregion

    #region RecordContentChpDataSize

    /// <summary>
    /// Takes the same single id as RecordContentChpDataRequest and, unlike it, gets a Json reply
    /// carrying a size and a recording flag.
    /// </summary>
    [Request("/recorded/recordedContentChpDataSizeGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RecordContentChpDataSizeRequest
    {

        public RecordContentChpDataSizeRequest(string id)
        {
            this.id = id;
        }

        public string id { get; set; }
    }

    /// <summary>
    /// Only properties marked DataMember are mapped. Without a Name argument, each property name is
    /// its JSON key, so errorcode, size and recordingFlag must keep their exact spelling and case.
    /// </summary>
    [DataContract]
    [Response(DataType.Json)]
    public class RecordContentChpDataSizeResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int size { get; set; }
        [DataMember]
        public int recordingFlag { get; set; }  // : (0 : non recording 1: recording)
    }
    #endregion

    #region RecordContentChpHlfData

    /// <summary>
    /// Mirrors the Chp data request field for field, with the same port, method and content type;
    /// only the path differs.
    /// </summary>
    [Request("/recorded/recordedContentChpHlfDataGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RecordContentChpHlfDataRequest
    {
        /// <summary>
        /// As with the Chp data request, offset and length are copied without checking them against
        /// the size the Hlf size call returns.
        /// </summary>
        public RecordContentChpHlfDataRequest(string id, int offset, int length)
        {
            this.id = id;
            this.offset = offset;
            this.length = length;
        }

        public string id { get; set; }

        public int offset { get; set; }
        public int length { get; set; }
    }

    [Response(DataType.Binary)]
    public class RecordContentChpHlfDataResponse
    {
        public MemoryStream Data { get; set; }
    }
    #endregion
    #region RecordContentChpHlfDataSize

    [Request("/recorded/recordedContentChpHlfDataSizeGet", PortType.NvrNonUpnp, HttpMethod.GET, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RecordContentChpHlfDataSizeRequest
    {
        public RecordContentChpHlfDataSizeRequest(string id)
        {
            this.id = id;
        }

        public string id { get; set; }
    }

    /// <summary>
    /// The Response and DataContract attributes appear in the opposite order from the Chp size
    /// reply; attribute order has no effect in C#, so the two replies behave alike.
    /// </summary>
    [Response(DataType.Json)]
    [DataContract]
    public class RecordContentChpHlfDataSizeResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int size { get; set; }
        [DataMember]
        public int recordingFlag { get; set; }  // : (0 : non recording 1: recording)
    }

    #endregion

    #region TitleDetail

    /// <summary>
    /// Unlike its neighbours, this pair has no Request, Response or DataContract attributes, so
    /// nothing in this file ties it to a path, method or wire format.
    /// </summary>
    public class GetTitleDetailRequest
    {
        public GetTitleDetailRequest(string xsrsId)
        {
            this.xsrsId = xsrsId;
        }

        public string xsrsId { get; set; }
    }

    /// <summary>
    /// A plain holder of three strings; the reply repeats xsrsId next to a short and a long
    /// description.
    /// </summary>
    public class GetTitleDetailResponse
    {
        public string xsrsId { get; set; }

        public string description { get; set; }

        public string descriptionLong { get; set; }
    }
    #endregion

    #region Status

    #region EPGVersionInfoGet

    /// <summary>
    /// Sends broadcastingType as a text query value on a GET, and the reply comes back as Binary
    /// rather than Json.
    /// </summary>
    [Request("/status/EPGVersionInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class EPGVersionInfoGetRequest
    {
        public EPGVersionInfoGetRequest(int broadcastingType)
        {
            this.broadcastingType = broadcastingType;
        }

        [DataMember]
        public int broadcastingType { get; set; }//: Broadcast Type (1 = TERRESTRIAL, 2 = BS/CS, 3 = CATV)
    }

    [Response(DataType.Binary)]
    public class EPGVersionInfoGetResponse
    {
        public MemoryStream Data { get; set; }
    }

    #endregion

    #region dmsStreamStopReasonListGet

    /// <summary>
    /// DataType.None with no properties and no declared constructor, so the compiler-supplied
    /// parameterless constructor is the only way to create it.
    /// </summary>
    [Request("/status/dmsStreamStopReasonListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class DmsStreamStopReasonListGetRequest
    {

    }

    /// <summary>
    /// number and stopReasonList are separate members, and nothing here ties number to the array
    /// length, so code that loops should bound itself by the array, which is null if the key is
    /// absent.
    /// </summary>
    [DataContract]
    [Response(DataType.Json)]
    public class DmsStreamStopReasonListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int number { get; set; }//: : Number of returned stop reason lists,
        [DataMember]
        public StopReasonList[] stopReasonList { get; set; }

        /// <summary>
        /// Nested so that its name is scoped to this reply; it is declared as a data contract
        /// itself because nested types need their own DataContract to be mapped.
        /// </summary>
        [DataContract]
        public class StopReasonList
        {
            /// <summary>
            /// date is kept as a string; no parsing or time zone handling happens in this type.
            /// </summary>
            [DataMember]
            public string date { get; set; }//: : Date and time of the stop reason,
            [DataMember]
            public string macAddr { get; set; }//: : MAC address,
            [DataMember]
            public int reason { get; set; }//: Reason for stopping delivery (0 = define, 1 = reach stream delivery target time, 2 = reach playlist item elapsed time, 3 = reach playlist item delivery target time, 4 = reach offset time, 5 = MDTF signal stopped, 6 = content delete, 7 = service change, 8 = resource collapse, 9 = ARP IN analysis error, 10 = hard disk disconnect, 11 = file no growth error, 12 = DAE file read error),
            [DataMember]
            public int purpose { get; set; }//: : Content of playback,
            /// <summary>
            /// liveInfo and content are both declared on every entry. A key missing from the JSON
            /// leaves its property null, so callers must check before reading serviceId or id.
            /// </summary>
            [DataMember]
            public LiveInfo liveInfo { get; set; }
            [DataMember]
            public Content content { get; set; }

            [DataContract]
            public class LiveInfo
            {
                [DataMember]
                public int broadcastingType { get; set; }//: Broadcast Type (1 = TERRESTRIAL, 2 = BS/CS, 3 = CATV),
                [DataMember]
                public int serviceId { get; set; }//: : Service ID

            }
            [DataContract]
            public class Content
            {
                [DataMember]
                public string id { get; set; }//: : Title ID
            }
        }
    }

    #endregion

    #region areaInfoGet

    /// <summary>
    /// Takes no parameters (DataType.None); the reply carries the area code, prefecture and zip
    /// code fields.
    /// </summary>
    [Request("/status/areaInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class AreaInfoGetRequest
    {

    }

    [DataContract]
    [Response(DataType.Json)]
    public class AreaInfoGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int areaIdentifierCode { get; set; }//: : Area code (information NIT descriptor),
        /// <summary>
        /// pref is a long while the other numeric fields in this file are int, so code copying it
        /// into an int can overflow.
        /// </summary>
        [DataMember]
        public long pref { get; set; }//: : Prefecture (institution code to be used for BS / CS),
        [DataMember]
        public string zipCode { get; set; }//: : Zip code
    }

    #endregion

    #region channelListGet

    /// <summary>
    /// A GET whose only parameter is broadcastingType, using the same 1/2/3 values as the EPG and
    /// physical-info requests.
    /// </summary>
    [Request("/status/channelListGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class ChannelListGetRequest
    {
        public ChannelListGetRequest(int broadcastingType)
        {
            this.broadcastingType = broadcastingType;
        }

        [DataMember]
        public int broadcastingType { get; set; }//: Broadcast Type (1 = TERRESTRIAL, 2 = BS/CS, 3 = CATV)
    }


    [Response(DataType.Json)]
    [DataContract]
    public class ChannelListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int number { get; set; }//: Number of channels
        /// <summary>
        /// Channel here resolves to a type at namespace level, not to
        /// ChannelInfoGetResponse.Channel, because C# name lookup from this class does not reach a
        /// class nested in another type.
        /// </summary>
        [DataMember]
        public Channel[] channel { get; set; }//: Channel information
    }

    #endregion

    #region channelInfoGet

    /// <summary>
    /// networkId, transportStreamId and serviceId together pick one service. The channel contract
    /// request takes the same three values, and the reply echoes them back inside channel.
    /// </summary>
    [Request("/status/channelInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class ChannelInfoGetRequest
    {
        public ChannelInfoGetRequest(int networkId, int transportStreamId, int serviceId)
        {
            this.networkId = networkId;
            this.transportStreamId = transportStreamId;
            this.serviceId = serviceId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
        [DataMember]
        public int transportStreamId { get; set; }//: Transport Stream ID
        [DataMember]
        public int serviceId { get; set; }//: Service ID
    }

    [Response(DataType.Json)]
    [DataContract]
    public class ChannelInfoGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public Channel channel { get; set; }//: Channel information

        /// <summary>
        /// Nested and given its own DataContract so its members map. Each member name, spelled as
        /// it stands, is the JSON key it binds to.
        /// </summary>
        [DataContract]
        public class Channel
        {
            [DataMember]
            public int networkId { get; set; }//: Network ID
            [DataMember]
            public int transportStreamId { get; set; }//: Transport Stream ID
            [DataMember]
            public int serviceId { get; set; }//: Service ID
            [DataMember]
            public string networkName { get; set; }//: Network name
            [DataMember]
            public int remoteControlKeyId { get; set; }//: Remote control key ID
            [DataMember]
            public string tsName { get; set; }//: TS name
            /// <summary>
            /// The three EIT flags are ints, not bools, so JSON true or false would not bind to
            /// them; they expect numeric values.
            /// </summary>
            [DataMember]
            public int EITFlag { get; set; }//: Whether EIT is sent
            [DataMember]
            public int EITScheduleFlag { get; set; }//: Whether EIT [schedule] is sent
            [DataMember]
            public int EITPresentFollowingFlag { get; set; }//: Whether [EITP / F] is sent
            [DataMember]
            public int freeCAMode { get; set; }//: Number of limited reception
            [DataMember]
            public int channelNumber { get; set; }//: Channel number
            [DataMember]
            public int branchNumber { get; set; }//: Branch number
            [DataMember]
            public ServiceHolder service { get; set; }

            /// <summary>
            /// Holds the service fields as a nested object under the key service.
            /// servceProviderName must stay spelled as it is to keep matching its JSON key.
            /// </summary>
            [DataContract]
            public class ServiceHolder
            {
                [DataMember]
                public int serviceType { get; set; }//: Service type
                [DataMember]
                public string servceProviderName { get; set; }//: Institution name
                [DataMember]
                public string serviceName { get; set; }//: Service name
            }
        }
    }
    #endregion

    #region channelContractInfoGet

    /// <summary>
    /// Same three identifying fields as ChannelInfoGetRequest, sent as a text query GET.
    /// </summary>
    [Request("/status/channelContractInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class ChannelContractInfoGetRequest
    {

        public ChannelContractInfoGetRequest(int networkId, int transportStreamId, int serviceId)
        {
            this.networkId = networkId;
            this.transportStreamId = transportStreamId;
            this.serviceId = serviceId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
        [DataMember]
        public int transportStreamId { get; set; }//: Transport Stream ID
        [DataMember]
        public int serviceId { get; set; }//: Service ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class ChannelContractInfoGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        /// <summary>
        /// The values in the existing note read 0 = free, 1 = paid, 2 = contract state cannot be
        /// determined.
        /// </summary>
        [DataMember]
        public int contract { get; set; }//: 契約状態情報 (0 = 無料, 1 = 有料, 2 = 契約判別不可)
    }

    #endregion

    #region channelPhysicalInfoGetStart

    /// <summary>
    /// First of a Start, Get and Stop triple. Start and Stop are POSTs with a form content type,
    /// and the Get between them is a GET, all three carrying the same broadcastingType,
    /// freqChannelNo and tp fields.
    /// </summary>
    [Request("/status/channelPhysicalInfoGetStart", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class ChannelPhysicalInfoGetStartRequest
    {
        /// <summary>
        /// All three values are stored as given, with no check of which of freqChannelNo or tp
        /// applies to the broadcastingType passed, so the field that does not apply is sent with
        /// whatever value the caller chose.
        /// </summary>
        public ChannelPhysicalInfoGetStartRequest(int broadcastingType, string freqChannelNo, string tp)
        {
            this.broadcastingType = broadcastingType;
            this.freqChannelNo = freqChannelNo;
            this.tp = tp;
        }

        [DataMember]
        public int broadcastingType { get; set; }//: Broadcast Type (1 = TERRESTRIAL, 2 = BS/CS, 3 = CATV),
        [DataMember]
        public string freqChannelNo { get; set; }//: Frequency channel number for BS / CS,
        [DataMember]
        public string tp { get; set; }//: Transfer frequency for CATV (much 12 frequency)
    }

    /// <summary>
    /// The Start reply carries only errorcode; the measurements come from the Get call.
    /// </summary>
    [DataContract]
    [Response(DataType.Json)]
    public class ChannelPhysicalInfoGetStartResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }

    #endregion

    #region channelPhysicalInfoGet

    [Request("/status/channelPhysicalInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class ChannelPhysicalInfoGetRequest
    {
        public ChannelPhysicalInfoGetRequest(int broadcastingType, string freqChannelNo, string tp)
        {
            this.broadcastingType = broadcastingType;
            this.freqChannelNo = freqChannelNo;
            this.tp = tp;
        }

        [DataMember]
        public int broadcastingType { get; set; }//: Broadcast Type (1 = TERRESTRIAL, 2 = BS/CS, 3 = CATV),
        [DataMember]
        public string freqChannelNo { get; set; }//: Frequency channel number for BS / CS,
        [DataMember]
        public string tp { get; set; }//: Transfer frequency for CATV (much 12 frequency)
    }


    /// <summary>
    /// BER is mapped as a string while antennaLevel and strength are ints, so a numeric BER value
    /// in the JSON would not bind to it.
    /// </summary>
    [Response(DataType.Json)]
    [DataContract]
    public class ChannelPhysicalInfoGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int antennaLevel { get; set; }//: Antenna level, 
        [DataMember]
        public string BER { get; set; }//: BER, 
        [DataMember]
        public int strength { get; set; }
    }

    #endregion

    #region channelPhysicalInfoGetStop

    /// <summary>
    /// Closes the triple and takes the same three fields as Start and Get; the constructor stores
    /// them with no checks.
    /// </summary>
    [Request("/status/channelPhysicalInfoGetStop", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class ChannelPhysicalInfoGetStopRequest
    {
        public ChannelPhysicalInfoGetStopRequest(int broadcastingType, string freqChannelNo, string tp)
        {
            this.broadcastingType = broadcastingType;
            this.freqChannelNo = freqChannelNo;
            this.tp = tp;
        }

        [DataMember]
        public int broadcastingType { get; set; }//: Broadcast Type (1 = TERRESTRIAL, 2 = BS/CS, 3 = CATV),
        [DataMember]
        public string freqChannelNo { get; set; }//: Frequency channel number for BS / CS,
        [DataMember]
        public string tp { get; set; }//: Transfer frequency for CATV (much 12 frequency)
    }

    [Response(DataType.Json)]
    [DataContract]
    public class ChannelPhysicalInfoGetStopResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }

    #endregion

    #region BCASInfoGet

    /// <summary>
    /// A parameterless GET (DataType.None); the reply is Json with card status fields.
    /// </summary>
    [Request("/status/BCASInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class BcasInfoGetRequest
    {

    }

    [DataContract]
    [Response(DataType.Json)]
    public class BcasInfoGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int status { get; set; }//: BCAS stuatus,
        [DataMember]
        public int returnCode { get; set; }//: return code,
        [DataMember]
        public int sw { get; set; }//: SW,
        [DataMember]
        public string info { get; set; }//: NULL string,
        /// <summary>
        /// The Japanese note reads "card ID"; the value is mapped as a string.
        /// </summary>
        [DataMember]
        public string cardId { get; set; }//: カードID,
        /// <summary>
        /// groupId is an array of objects, each with its own id key, not an array of plain strings.
        /// The JSON must have that shape for it to bind.
        /// </summary>
        [DataMember]
        public Id[] groupId { get; set; }

        [DataContract]
        public class Id
        {
            [DataMember]
            public string id { get; set; }//: グループID
        }
    }

    #endregion

    #region mailListGet

    /// <summary>
    /// Takes no parameters. Each entry in the reply supplies the cardId, caBroadcasterGroupId and
    /// messageId that MailInfoGetRequest needs.
    /// </summary>
    [Request("/status/mailListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class MailListGetRequest
    {

    }

    [DataContract]
    [Response(DataType.Json)]
    public class MailListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int number { get; set; }//: Number of returned notification lists
        [DataMember]
        public Mail[] mail { get; set; }

        /// <summary>
        /// A separate type from MailInfoGetResponse.Mail despite the same name; this one lacks the
        /// text member, so the message body comes only from the single-mail call.
        /// </summary>
        [DataContract]
        public class Mail
        {
            [DataMember]
            public int cardId { get; set; }//: CA ID
            [DataMember]
            public int caBroadcasterGroupId { get; set; }//: CA Broadcaster Group ID
            [DataMember]
            public int messageId { get; set; }//: Message ID
            [DataMember]
            public string date { get; set; }//: : Date and time of receipt of information (UTC)
            [DataMember]
            public int readFlag { get; set; }
        }
    }

    #endregion

    #region mailInfoGet

    [Request("/status/mailInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class MailInfoGetRequest
    {

        /// <summary>
        /// Takes the three ids of one list entry and stores them unchecked; a combination that
        /// matches no entry is not caught here.
        /// </summary>
        public MailInfoGetRequest(int cardId, int caBroadcasterGroupId, int messageId)
        {
            this.cardId = cardId;
            this.caBroadcasterGroupId = caBroadcasterGroupId;
            this.messageId = messageId;
        }

        [DataMember]
        public int cardId { get; set; }//: CA ID
        [DataMember]
        public int caBroadcasterGroupId { get; set; }//: CA Broadcaster Group ID,
        [DataMember]
        public int messageId { get; set; }//: Message ID
    }


    [DataContract]
    [Response(DataType.Json)]
    public class MailInfoGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public Mail mail { get; set; }

        /// <summary>
        /// Has the same five fields as the list entry plus text, and is nested separately so that
        /// each reply owns its own shape.
        /// </summary>
        [DataContract]
        public class Mail
        {
            [DataMember]
            public int cardId { get; set; }//: CA ID,
            [DataMember]
            public int caBroadcasterGroupId { get; set; }//: CA Broadcaster Group ID,
            [DataMember]
            public int messageId { get; set; }//: Message ID,
            [DataMember]
            public string date { get; set; }//: : Date and time of receipt of information (UTC),
            [DataMember]
            public int readFlag { get; set; }//: Read flag (0: Unread, 1: Read),
            [DataMember]
            public string text { get; set; }//: : Message sent
        }
    }

    #endregion

    #region boardListGetStart

    /// <summary>
    /// Starts the board list triple. Start and Stop are form POSTs keyed only by networkId, and
    /// BoardListGetRequest is the GET between them.
    /// </summary>
    [Request("/status/boardListGetStart", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class BoardListGetStartRequest
    {
        public BoardListGetStartRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardListGetStartResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }

    #endregion

    #region boardListGet

    /// <summary>
    /// A GET with networkId only; the reply lists board entries whose informationId feeds
    /// BoardMessageGetRequest.
    /// </summary>
    [Request("/status/boardListGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class BoardListGetRequest
    {
        public BoardListGetRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int number { get; set; }//: Number of bulletin board information,
        /// <summary>
        /// As with the other list replies, number and the board array are independent members, and
        /// the array is null if its key is absent.
        /// </summary>
        [DataMember]
        public Board[] board { get; set; }

        [DataContract]
        public class Board
        {
            [DataMember]
            public int networkId { get; set; }//: Network ID,
            [DataMember]
            public int informationId { get; set; }//: News item ID,
            [DataMember]
            public int informationType { get; set; }//: informationType,
            [DataMember]
            public string title { get; set; }//: Title character string,
        }
    }
    #endregion

    #region boardListGetStop

    [Request("/status/boardListGetStop", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class BoardListGetStopRequest
    {
        public BoardListGetStopRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardListGetStopResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }

    #endregion

    #region boardMessageGetStart

    /// <summary>
    /// Starts the board message triple, keyed by networkId like the board list triple.
    /// </summary>
    [Request("/status/boardMessageGetStart", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class BoardMessageGetStartRequest
    {
        public BoardMessageGetStartRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardMessageGetStartResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }

    #endregion

    #region boardMessageGet

    [Request("/status/boardMessageGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class BoardMessageGetRequest
    {

        /// <summary>
        /// Needs both networkId and an informationId from a board list entry; both are stored
        /// unchecked.
        /// </summary>
        public BoardMessageGetRequest(int networkId, int informationId)
        {
            this.networkId = networkId;
            this.informationId = informationId;
        }

        [DataMember]
        public int networkId { get; set; }//: NetworkID,
        [DataMember]
        public int informationId { get; set; }//: News item ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardMessageGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public Board board { get; set; }

        [DataContract]
        public class Board
        {
            [DataMember]
            public int networkId { get; set; }//: NetworkID,
            [DataMember]
            public int informationId { get; set; }//: News item ID,
            [DataMember]
            public int informationType { get; set; }//: informationType,
            [DataMember]
            public string text { get; set; }//: Text
        }
    }

    #endregion

    #region boardMessageGetStop

    /// <summary>
    /// Closes the board message triple with the same single networkId as its Start.
    /// </summary>
    [Request("/status/boardMessageGetStop", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class BoardMessageGetStopRequest
    {
        public BoardMessageGetStopRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: NetworkID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardMessageGetStopResponse
    {
        [DataMember]
        public int errorcode { get; set; }
    }

    #endregion

    #region boardListCycleGet

    /// <summary>
    /// Returns a single cycle value for the network's board list. The board message cycle request
    /// that follows has the same shape but a different path.
    /// </summary>
    [Request("/status/boardListCycleGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class BoardListCycleGetRequest
    {
        public BoardListCycleGetRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
    }


    [DataContract]
    [Response(DataType.Json)]
    public class BoardListCycleGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int cycle { get; set; }//: Cycle
    }
    #endregion

    #region boardMessageCycleGet

    [Request("/status/boardMessageCycleGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class BoardMessageCycleGetRequest
    {
        public BoardMessageCycleGetRequest(int networkId)
        {
            this.networkId = networkId;
        }

        [DataMember]
        public int networkId { get; set; }//: Network ID
    }

    [DataContract]
    [Response(DataType.Json)]
    public class BoardMessageCycleGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int cycle { get; set; }//: Cycle
    }
    #endregion

    #region HDDListGet

    /// <summary>
    /// A parameterless GET whose reply lists drives, each with the int id that HDDInfoGetRequest
    /// takes.
    /// </summary>
    [Request("/status/HDDListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class HDDListGetRequest
    {

    }

    [DataContract]
    [Response(DataType.Json)]
    public class HDDListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }
        [DataMember]
        public int number { get; set; }//: Number of returned HDD information,
        [DataMember]
        public Hdd[] HDD { get; set; }//: HDD list

        /// <summary>
        /// The internal, mount and registration states are ints with the values given in their
        /// notes, not bools or enums, so other values will still bind.
        /// </summary>
        [DataContract]
        public class Hdd
        {
            [DataMember]
            public int id { get; set; }//: HDD ID
            [DataMember]
            public int internalFlag { get; set; }//: Internal flag (0 = internal HDD; 1: external HDD),
            [DataMember]
            public int mountStatus { get; set; }//: Mount status,(0: Not mounted 1: Mounted 2: Disconnected),
            [DataMember]
            public int registerFlag { get; set; }//: Registration flag (0: Unregistered 1: Registered)
        }
    }

    #endregion

    #region HDDInfoGet

    /// <summary>
    /// Takes one HDD id from the list reply, sent as a text query GET on the WebApi port.
    /// </summary>
    [Request("/status/HDDInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class HDDInfoGetRequest
    {

        public HDDInfoGetRequest(int id)
        {
            this.id = id;
        }

        [DataMember]
        public int id { get; set; }//: HDD ID
    }
    #endregion

    #endregion
}
