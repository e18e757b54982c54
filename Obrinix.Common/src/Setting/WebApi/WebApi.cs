/*
 * Declares the request and response shapes for a set of "/status/..." web API calls. Each
 * Request-attributed class carries the call's path, port type, HTTP method and data type, and its
 * paired Response class describes what comes back, which is JSON for all but one call. The
 * response types are data contracts, so only members tagged DataMember are read or written by a
 * data-contract serializer. Because no DataMember gives a Name, each JSON key must match its
 * property name exactly, case included. Some nested shapes are shared between calls while others
 * are separate copies with the same members, so changing one may or may not affect another call.
 */
using System;
using System.IO;
using System.Runtime.Serialization;


namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// Its nested Hdd type is also the element type of HDDInfoListGetForBdrResponse, so adding,
    /// renaming or retyping a field in Hdd changes both contracts at once.
    /// </summary>
    [DataContract(), Response(DataType.Json)]
    public class HDDInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        /// <summary>
        /// If the body has no HDD key this stays null, so readers must check it before touching any
        /// drive field.
        /// </summary>
        [DataMember] public Hdd HDD { get; set; }

        [DataContract()]
        public class Hdd
        {
            [DataMember] public int id { get; set; }//ID
            [DataMember] public int internalFlag { get; set; }//内蔵フラグ
            [DataMember] public int mountStatus { get; set; }//ﾏｳﾝﾄ状態
            [DataMember] public int registerFlag { get; set; }//ﾌｫｰﾏｯﾄ済フラグ
            [DataMember] public string format { get; set; }//ﾌｫｰﾏｯﾄ形式
            [DataMember] public string name { get; set; }//名称
            [DataMember] public string vendorID { get; set; }//ベンダID
            [DataMember] public string productID { get; set; }//プロダクトID
            [DataMember] public string serialNumber { get; set; }//シリアルナンバー
            /// <summary>
            /// The three volume sizes are long, so values past int's limit of about 2.1 billion
            /// still deserialize. Nothing here checks that used plus free equals total.
            /// </summary>
            [DataMember] public long usedVolumeSize { get; set; }//ボリュームサイズ使用量
            [DataMember] public long freeVolumeSize { get; set; }//ボリュームサイズ空き容量
            [DataMember] public long totalVolumeSize { get; set; }//ボリュームサイズ全体容量
            /// <summary>
            /// Has no DataMember, so a data-contract serializer neither fills nor writes it. After
            /// deserialization it stays 0 until other code assigns it.
            /// </summary>
            public long remain { get; set; }//空き容量
        }

    }

    /// <summary>
    /// The request sends no fields, so the class body is empty and the attribute is its whole
    /// definition.
    /// </summary>
    [Request("/status/HDDInfoListGetForBdr", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class HDDInfoListGetForBdr
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class HDDInfoListGetForBdrResponse
    {
        [DataMember] public int errorcode { get; set; }
        /// <summary>
        /// number and HDD arrive as separate keys. Nothing here checks number against HDD's length,
        /// and HDD is null when its key is absent.
        /// </summary>
        [DataMember] public int number { get; set; }
        [DataMember] public HDDInfoGetResponse.Hdd[] HDD { get; set; }

    }



    /// <summary>
    /// The only constructor takes the token, so an instance can't be built without passing one.
    /// Null is still accepted, and the public setter allows the value to change later.
    /// </summary>
    [Request("/status/recNgListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class RecNgListGetRequest
    {
        public RecNgListGetRequest(string tokenForStb) { this.tokenForStb = tokenForStb; }
        public string tokenForStb { get; set; }
    }
    [Response(DataType.Json), DataContractAttribute()]
    public class RecNgListGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int number { get; set; }
        /// <summary>
        /// The length of item is independent of number above, and item is null if the key is
        /// missing.
        /// </summary>
        [DataMember] public FailRecord[] item { get; set; }
      
    }


    [Request("/status/networkIfInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class NetworkIfInfoGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class NetworkIfInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        /// <summary>
        /// Kept as int, so a value other than the two listed ones still deserializes without error.
        /// </summary>
        [DataMember] /** DHCPを有効にするか 0:無効 1:有効*/
        public int enableDHCPFlag { get; set; }
        /// <summary>
        /// The address fields are plain strings, so deserialization doesn't check whether they hold
        /// well-formed addresses.
        /// </summary>
        [DataMember] public string ipv4Addr { get; set; }
        [DataMember] public string subnetMask { get; set; }
        [DataMember] public string primaryDNS { get; set; }
        [DataMember] public string secondaryDNS { get; set; }
        [DataMember] public string gateway { get; set; }
        [DataMember] /** HTTPプロキシを使用するか 0:使用しない 1:使用する*/
        public int useProxyFlag { get; set; }
        [DataMember] public string proxy { get; set; }
        [DataMember] public string macAddr { get; set; }
    }



    [Request("/status/boxNameGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class BoxNameGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class BoxNameGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember]
        public string name { get; set; }

    }



    [Request("/status/softwareVersionGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class SoftwareVersionGetRequest
    {


    }

    [DataContract(), Response(DataType.Json)]
    public class SoftwareVersionGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] /** バージョン */
        public string softwareVersion { get; set; }
    }




    [Request("/status/currDateGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class CurrDateGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class CurrDateGetResponse
    {
        /// <summary>
        /// currDate is kept as text in the format its comment gives. Any conversion to a date type
        /// happens outside this class and must cope with a body that doesn't follow that pattern.
        /// </summary>
        [DataMember] public int errorcode { get; set; }
         /** 現在時計時刻 YYYY/MM/DD hh:mm:ss */
        [DataMember] public string currDate { get; set; }
        /** 時刻状態  1 　時刻確定済み*/
        [DataMember] public int type { get; set; }

    }


    [Request("/status/localTimeOffsetInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class LocalTimeOffsetInfoGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class LocalTimeOffsetInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        /// <summary>
        /// The property has the same name as the nested type. This is legal because the property
        /// belongs to the outer class, not to LocalTimeOffset itself.
        /// </summary>
        [DataMember] public LocalTimeOffset localTimeOffset { get; set; }

        [DataContract()]
        public class LocalTimeOffset
        {
            /// <summary>
            /// The inner property localTimeOffset differs from its class name LocalTimeOffset only
            /// by case. C# forbids a member named exactly like its enclosing type, so that case
            /// difference has to stay.
            /// </summary>
            [DataMember] /** 0 = plus, 1 = minus */
            public int localTimeOffsetPolarity { get; set; }
            [DataMember] /** Range 0-1080, 15min */
            public int localTimeOffset { get; set; }
            /// <summary>
            /// timeOfChange is text, unlike the two integer offsets beside it, so comparing it to a
            /// clock value needs parsing first.
            /// </summary>
            [DataMember] /** Format YYYY/MM/DD hh:mm:ss）*/
            public string timeOfChange { get; set; }
            [DataMember] /** Range 0-1080, 15min */
            public int nextTimeOffset { get; set; }
        }
    }


    [Request("/status/DMPAutoRegisterInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class DMPAutoRegisterInfoGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class DMPAutoRegisterInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] /**0:自動登録に失敗した機器データを削除しない, 1: 自動登録に失敗した機器データを削除する*/ public int autoRegisterInfo { get; set; }
    }


    [Request("/status/DMPListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class DMPListGetRequest
    {

    }
    /// <summary>
    /// This DMP and DMPInfoGetResponse.DMP have the same members but are distinct types. A value of
    /// one can't be assigned to the other without copying each field.
    /// </summary>
    [DataContract(), Response(DataType.Json)]
    public class DMPListGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int number { get; set; }
        [DataMember] public DMP[] dmp { get; set; }

        [DataContract()]
        public class DMP
        {
            [DataMember] public string macAddr { get; set; }
            [DataMember] /**登録フラグ*/ public int registerFlag { get; set; }
            [DataMember] public string name { get; set; }
        }
    }



    /// <summary>
    /// Unlike the parameterless calls above, this request carries a value, macAddr, and its data
    /// type is TextQuery. The only constructor requires the MAC address.
    /// </summary>
    [Request("/status/DMPInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class DMPInfoGetRequest
    {
        public DMPInfoGetRequest(string macAddr) { this.macAddr = macAddr; }
        [DataMember] public string macAddr { get; set; }
    }
    [DataContract(), Response(DataType.Json)]
    public class DMPInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public DMP dmp { get; set; }

        [DataContract()]
        public class DMP
        {
            [DataMember] public string macAddr { get; set; }
            [DataMember] /**登録フラグ*/ public int registerFlag { get; set; }
            [DataMember] public string name { get; set; }
        }
    }





    [Request("/status/dtcpipClientListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class DtcpipClientListGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class DtcpipClientListGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int number { get; set; }
        [DataMember] public Client[] client { get; set; }

        /// <summary>
        /// liveInfo and content are single nested objects, not arrays. Each is null when the server
        /// omits its key.
        /// </summary>
        [DataContract()]
        public class Client
        {
            [DataMember] public int id { get; set; }
            [DataMember] public string macAddr { get; set; }
            [DataMember] public string ipAddr { get; set; }
            [DataMember] public string name { get; set; }
            [DataMember] public int purpose { get; set; }
            [DataMember] public LiveInfo liveInfo { get; set; }
            [DataMember] public Content content { get; set; }

            [DataContract()]
            public class LiveInfo
            {
                [DataMember] public int broadcastingType { get; set; }
                [DataMember] public int serviceId { get; set; }
            }
            [DataContract()]
            public class Content
            {
                /// <summary>
                /// Content's id is a string, while Client's own id above is an int, so the two
                /// can't be compared without converting one of them.
                /// </summary>
                [DataMember] public string id { get; set; }

            }
        }
    }



    [Request("/status/eventRelayInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class EventRelayInfoGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class EventRelayInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int eventRelayInfo { get; set; }
    }


    [Request("/status/parentalRatingInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class ParentalRatingInfoGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class ParentalRatingInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int parentalRatingInfo { get; set; }
    }



    [Request("/status/parentalRatingPasswordGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class ParentalRatingPasswordGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class ParentalRatingPasswordGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public string password { get; set; }

    }



    [Request("/status/downloadingPermissionGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class DownloadingPermissionGetRequest
    {

    }


    [DataContract(), Response(DataType.Json)]
    public class DownloadingPermissionGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        /**ダウンロード再生権限*/ 
        public int permission { get; set; }

    }


    [Request("/status/liveStreamPCRGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class LiveStreamPCRGetRequest
    {
        /// <summary>
        /// res is taken as a string and passed through unchanged. This class neither checks nor
        /// limits its value.
        /// </summary>
        public LiveStreamPCRGetRequest(string res) { this.res = res; }
        [DataMember] public string res { get; set; }
    }
    [DataContract(), Response(DataType.Json)]
    public class LiveStreamPCRGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        /// <summary>
        /// pcr is 64-bit, so large counter values fit without overflow. The PID fields and video
        /// are plain int.
        /// </summary>
        [DataMember] public Int64 pcr { get; set; }
        [DataMember] public int pcrPID { get; set; }
        [DataMember] public int pmtPID { get; set; }
        [DataMember] public int video { get; set; }
        /// <summary>
        /// The response carries exactly one audio entry as an object, not a list of components.
        /// </summary>
        [DataMember] public Audio audio { get; set; }

        [DataContract()]
        public class Audio
        {
            [DataMember] public int componentTag { get; set; }
            [DataMember] public int PID { get; set; }
        }
    }


    [Request("/status/CAMsgInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class CAMsgInfoGetRequest
    {
        /// <summary>
        /// The three ids are strings here, but the matching fields in the response's CaLink are
        /// ints, so code that moves values between them must format or parse them.
        /// </summary>
        public CAMsgInfoGetRequest(string networkId, string transportStreamId, string serviceId) { this.networkId = networkId; this.transportStreamId = transportStreamId; this.serviceId = serviceId; }
        [DataMember] public string networkId { get; set; }
        [DataMember] public string transportStreamId { get; set; }
        [DataMember] public string serviceId { get; set; }
    }
    [DataContract(), Response(DataType.Json)]
    public class CAMsgInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public Camsg CAMsg { get; set; }

        [DataContract()]
        public class Camsg
        {
            /// <summary>
            /// This CAMsg is a member of the nested Camsg type, not the outer response. In the
            /// JSON, a CAMsg object therefore holds a CAMsg text key of its own.
            /// </summary>
            [DataMember] public string CAMsg { get; set; }
            [DataMember] public CaLink CALink { get; set; }

            [DataContract()]
            public class CaLink
            {
                [DataMember] public int networkId { get; set; }
                [DataMember] public int transportStreamId { get; set; }
                [DataMember] public int serviceId { get; set; }
            }
        }
    }



    [Request("/status/EMMMsgInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class EMMMsgInfoGetRequest
    {
        /// <summary>
        /// Same parameter shape as the CA message request above, but the two classes are
        /// independent, so a change to one doesn't carry over to the other.
        /// </summary>
        public EMMMsgInfoGetRequest(string networkId, string transportStreamId, string serviceId) { this.networkId = networkId; this.transportStreamId = transportStreamId; this.serviceId = serviceId; }
        [DataMember] public string networkId { get; set; }
        [DataMember] public string transportStreamId { get; set; }
        [DataMember] public string serviceId { get; set; }
    }
    [DataContract(), Response(DataType.Json)]
    public class EMMMsgInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public EmmMsg EMMMsg { get; set; }

        [DataContract()]
        public class EmmMsg
        {
            /// <summary>
            /// limitDate is an int, while the other dates in this file are strings.
            /// </summary>
            [DataMember] public int limitDate { get; set; }
            [DataMember] public int deletionStatus { get; set; }
            [DataMember] public int displayingDuration1 { get; set; }
            [DataMember] public int displayingDuration2 { get; set; }
            [DataMember] public int displayingDuration3 { get; set; }
            [DataMember] public int displayingCycle { get; set; }
            [DataMember] public int displayingPosition { get; set; }
            /// <summary>
            /// messageLength arrives separately from message. Nothing here compares it with
            /// message.Length.
            /// </summary>
            [DataMember] public int messageLength { get; set; }
            [DataMember] public string message { get; set; }
        }
    }


    [Request("/status/TOTStatusGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class TOTStatusGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class TOTStatusGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int status { get; set; }
    }


    [Request("/status/bsPowerSupplyGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class BsPowerSupplyGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class BsPowerSupplyGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int enable { get; set; }
    }


    [Request("/status/isFinishSetup", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class IsFinishSetupRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class IsFinishSetupResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int finishSetUpFlag { get; set; }
    }


    [Request("/status/NASInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class NASInfoGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class NASInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        /// <summary>
        /// enable is an int flag, and the shared array's length is independent of number. Each
        /// Shared entry pairs an int id with a name.
        /// </summary>
        [DataMember] public int enable { get; set; }
        [DataMember] public string workgroup { get; set; }
        [DataMember] public string nasName { get; set; }
        [DataMember] public int number { get; set; }
        [DataMember] public Shared[] shared { get; set; }

        [DataContract()]
        public class Shared
        {
            [DataMember] public int id { get; set; }
            [DataMember] public string sharedName { get; set; }
        }
    }


    [Request("/status/additionalInfoGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class AdditionalInfoGetRequest
    {

    }


    /// <summary>
    /// The only binary response here. It has no errorcode and no DataMember, so none of its content
    /// comes from data-contract deserialization.
    /// </summary>
    [DataContract(), Response(DataType.Binary)]
    public class AdditionalInfoGetResponse
    {
        /// <summary>
        /// A settable MemoryStream with no initializer, so it is null until something assigns it.
        /// </summary>
        public MemoryStream Data { set; get; }

    }

    [Request("/status/HDDPowerSavingModeGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class HDDPowerSavingModeGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class HDDPowerSavingModeGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int mode { get; set; }
    }

    [Request("/status/DLNAMediaServerIconListGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class DLNAMediaServerIconListGetRequest
    {

    }
    [DataContract(), Response(DataType.Json)]
    public class DLNAMediaServerIconListGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int number { get; set; }
        /// <summary>
        /// Each IconList entry carries its own iconNo, iconNum and Icon array. iconNum is a
        /// separate field and isn't checked against that array's length.
        /// </summary>
        [DataMember] public IconList[] iconList { get; set; }

        [DataContract()]
        public class IconList
        {
            [DataMember] public int iconNo { get; set; }
            [DataMember] public int iconNum { get; set; }
            [DataMember] public Icon[] icon { get; set; }
        }

    }

    [Request("/status/DLNAMediaServerIconGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class DLNAMediaServerIconGetRequest
    {

    }

    [DataContract(), Response(DataType.Json)]
    public class DLNAMediaServerIconGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int iconNo { get; set; }
        [DataMember] public int iconNum { get; set; }
        /// <summary>
        /// The same three icon fields as one IconList entry, but held directly on the response
        /// instead of inside a list.
        /// </summary>
        [DataMember] public Icon[] icon { get; set; }
    }

    /// <summary>
    /// Declared at namespace level instead of nested, so both DLNA icon responses share this one
    /// type, and a change here alters both contracts.
    /// </summary>
    [DataContract()]
    public class Icon
    { 
        [DataMember] public string url { get; set; }
        [DataMember] public string mimeType { get; set; }
        [DataMember] public int width { get; set; }
        [DataMember] public int height { get; set; }
        [DataMember] public int depth { get; set; }
    }

    [Request("/status/remoteListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class RemoteListGetRequest
    {
    }
    [DataContract(), Response(DataType.Json)]
    public class RemoteListGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public int number { get; set; }
        /// <summary>
        /// This Remote and RemoteInfoGetResponse.Remote are separate types. The list version has
        /// only id, name and nickName, while the info version adds a service name and two dates.
        /// </summary>
        [DataMember] public Remote[] remote { get; set; }

        [DataContract()]
        public class Remote
        {
            [DataMember] public string id { get; set; }
            [DataMember] public string name { get; set; }
            [DataMember] public string nickName { get; set; }
        }
    }


    /// <summary>
    /// The only request here that uses POST and the only one that passes an explicit content type,
    /// form-urlencoded. The single constructor argument sets id.
    /// </summary>
    [Request("/status/remoteInfoGet", PortType.WebApi, HttpMethod.POST, DataType.TextQuery , "application/x-www-form-urlencoded")]
    public class RemoteInfoGetRequest
    {
        public RemoteInfoGetRequest(string id) {this.id = id;}
        public string id { get; set; }
    }
    [DataContract(), Response(DataType.Json)]
    public class RemoteInfoGetResponse
    {
        [DataMember] public int errorcode { get; set; }
        [DataMember] public Remote remote { get; set; }

        [DataContract()]
        public class Remote
        {
            [DataMember] public string id { get; set; }
            [DataMember] public string name { get; set; }
            [DataMember] public string nickName { get; set; }
            [DataMember] public string serviceName { get; set; }
            /// <summary>
            /// The registration and update dates are strings, so this class applies no date format
            /// or parsing.
            /// </summary>
            [DataMember] public string registerDate { get; set; }
            [DataMember] public string lastUpdateDate { get; set; }
        }
    }



    /// <summary>
    /// Sends no fields and has no constructor arguments, so an instance needs nothing filled in
    /// before it is used.
    /// </summary>
    [Request("/status/updateCheck", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class UpdateCheckRequest
    { }

}
