/*
 * Holds one broadcast channel as a serializable, bindable item: network, stream and service
 * identifiers, channel and branch numbers, names and tuning strings. Static helpers decide whether
 * a channel can be played and whether two channels are the same, trying channel numbers first and
 * service IDs second. Update copies another item's properties by reflection and raises
 * PropertyChanged for each one. UpdatePlayItem copies only the play object and the title, and the
 * two equality strings are built lazily from channelNumber and serviceName.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    [DataContract]
    public class Channel : PlayableInformation, INotifyPropertyChanged
    {
        public Channel()
        {
            title = string.Empty;
            tp = string.Empty;
            freqChannelNo = string.Empty;
        }

        #region [variables] Members
        /// <summary>
        /// Caches for the two Equality properties, where null means not yet built. Being fields,
        /// they are not copied by Update and keep any value built earlier.
        /// </summary>
        private String equalityChannelNumber;
        private String equalityServiceName;
        #endregion

        //EIT				int    EVT_ClampedVolidity (製品独自検索)
        //EIT				int    EVT_Collective_OrignalNetworkID (製品独自検索)
        //EIT				int    EVT_Collective_TransportStreamID (製品独自検索)
        //SDT_BAT			int    Net_OrignalNetworkID
        [DataMember]
        public int networkId { get; set; }

        //SDT_BAT			int    Net_TransportStreamID
        [DataMember]
        public int transportStreamId { get; set; }

        //SDT					int    Bcd_ServiceID
        [DataMember]
        public int serviceId { get; set; }

        //SDT					int    Bcd_ServiceType
        [DataMember]
        public int serviceType { get; set; }

        //SDT					bool   Bcd_TemporaryServiceFlag
        [DataMember]
        public int tmporaryServiceFlag { get; set; }

        //SDT					int    Bcd_FreeCA_Mode
        [DataMember]
        public int freeCAMode { get; set; }

        //SDT					int    Bcd_Contract
        [DataMember]
        public int contract { get; set; }

        //SDT					int    Bcd_RemoteControlKeyID
        [DataMember]
        public int remoteControlKeyId { get; set; }

        //ServiceChannelPage int    chno
        [DataMember]
        public int channelNumber { get; set; }

        //ServiceChannelPage int    IX_AP
        [DataMember]
        public int branchNumber { get; set; }

        #region [properties] general properties
        //(常)取得不可
        //SDT					String Bcd_ServiceName
        [DataMember]
        public string serviceName { get; set; }

        //(常)取得不可
        //SDT					String Bcd_ServiceProviderName
        [DataMember]
        public string resVal1 { get; set; }

        //(常)取得不可
        //SDT					String Bcd_FreeCA_ModeName
        [DataMember]
        public string resVal2{ get; set; }

        //(常)取得不可
        //SDT					String Bcd_NetworkName
        [DataMember]
        public string resVal3 { get; set; }

        //(常)取得不可
        //SDT					String Bcd_ContractName
        [DataMember]
        public string resVal4 { get; set; }

        /// <summary>
        /// Marked Ignore because it has no setter, so Update skips it instead of trying to set it
        /// by reflection.
        /// </summary>
        [Setting.Ignore]
        public String EqualityChannelNumber
        {
            get
            {
                // Built once channelNumber is positive and then kept, so later changes to
                // channelNumber are not reflected. While the number is zero or negative the getter
                // returns an empty string and tries again next time. D3 pads to three digits: 7
                // becomes "007", 1234 stays "1234".
                if (equalityChannelNumber == null && 0 < this.channelNumber)
                {
                    equalityChannelNumber = OBRINIXUtil.GetEqualityString(string.Format("{0:D3}", this.channelNumber));
                }
                return (equalityChannelNumber != null) ? equalityChannelNumber : string.Empty;
            }
        }

        [Setting.Ignore]
        public String EqualityServiceName
        {
            get
            {
                // Same caching as above, started by a non-empty serviceName.
                if (equalityServiceName == null && !string.IsNullOrEmpty(this.serviceName))
                {
                    equalityServiceName = OBRINIXUtil.GetEqualityString(this.serviceName);
                }
                return (equalityServiceName != null) ? equalityServiceName : string.Empty;
            }
        }
        #endregion

        //(常)取得されている
        //Tune				String chtype　※pageIndex
        [DataMember]
        public string tp { get; set; }

        //(常)取得されている
        //ServiceChannelPage String chxx,yy
        [DataMember]
        public string freqChannelNo { get; set; }

        //(常)取得されている
        //ServiceChannelPage String TK_T_EB ?
        public string title { get; set; }

        #region[method] INotifyp PropertyChanged Evnet
        public event PropertyChangedEventHandler PropertyChanged;

        public override void Update(PlayableInformation item)
        {
            // Properties come from item's runtime type and are set by name on this object, so item
            // should be a Channel; a property missing here makes the set call throw. Every
            // property without the Ignore attribute is copied, including title, which has no
            // DataMember. PlayObject and audioComponentTypes are skipped.
            var properties = item.GetType().GetProperties();
            foreach (var property in properties)
            {
                var ignoreAttribute = Attribute.GetCustomAttribute(property, typeof(Obrinix.Common.Setting.IgnoreAttribute));
                if (ignoreAttribute == null)
                {
                    var value = item.GetType().InvokeMember(property.Name, System.Reflection.BindingFlags.GetProperty,
                                                            null, item, null);
                    this.GetType().InvokeMember(property.Name, System.Reflection.BindingFlags.SetProperty,
                                                            null, this, new object[] { value });
                    // Raised for each copied property, whether or not its value changed.
                    NotifyPropertyChanged(property.Name);
                }
            }
        }

        public override void UpdatePlayItem(PlayableInformation item)
        {
            // Nothing changes when item or its play object is null, so an existing PlayObject is
            // never cleared here. The title comes along only when item is a Channel.
            if (item != null && item.PlayObject != null)
            {
                this.PlayObject = item.PlayObject;
                if (item is Channel)
                {
                    var channel = item as Channel;
                    this.title = channel.title;
                }
            }
        }

        public static bool CanPlay(Channel ch)
        {
            // A channel counts as playable when it has a play object or any of the four reserve
            // strings is non-empty.
            return ch != null && (ch.PlayObject != null || !string.IsNullOrEmpty(ch.resVal1) || !string.IsNullOrEmpty(ch.resVal2) || !string.IsNullOrEmpty(ch.resVal3) || !string.IsNullOrEmpty(ch.resVal4));
        }

        public static bool IsSameChannel(Channel src, Channel dst)
        {
            return (dst != null) ? IsSameChannel(src, dst.serviceId, dst.channelNumber, dst.branchNumber) : false;
        }

        public static bool IsSameChannel(Channel src, Int32 dstServiceId, Int32 dstThreeDigitNumber, Int32 dstBranchNumber)
        {
            bool ret = false;
            if (src != null)
            {
                ret = IsSameChannel(src.serviceId, src.channelNumber, src.branchNumber, dstServiceId, dstThreeDigitNumber, dstBranchNumber);

            }
            return ret;
        }

        public static bool IsSameChannel(Int32 srcServiceId, Int32 srcThreeDigitNumber, Int32 srcBranchNumber
                                        , Int32 dstServiceId, Int32 dstThreeDigitNumber, Int32 dstBranchNumber)
        {
            // Example: 4-0 against 4-0 matches by number even with different service IDs. 0-0
            // against 0-0 skips the number test and matches only when both service IDs are equal
            // and non-zero. 4-0 against 4-1 with equal non-zero service IDs still matches through
            // the second test.
            bool ret = false;

            // 三数字番号で比較可能な場合は、それを使用
            if ((0 != srcThreeDigitNumber) &&
                (srcThreeDigitNumber == dstThreeDigitNumber) &&
                (srcBranchNumber == dstBranchNumber)
                )
            {
                ret = true;
            }
            // ネットワーク（衛星、地デジ等）が同じ場合は、サービスIDで比較
            else if ((0 != srcServiceId) && (srcServiceId == dstServiceId))
            {
                ret = true;
            }
            return ret;
        }

        public static int ToThreeDigitBranchNumber(Channel ch)
        {
            // Channel 123 with branch 2 gives 1232, and a null channel gives 0. The result is
            // unique only while branchNumber stays within 0 to 9.
            return (ch != null) ? ((ch.channelNumber * 10) + ch.branchNumber) : 0;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }

    // 追加クラス ： チャンネル情報含む放送区分・サービスID・３桁数字番号・枝番号
    public class ServiceIdInfo
    {
        /// <summary>
        /// Plain holder pairing a broadcasting type with the service ID, channel number and branch
        /// number that IsSameChannel compares.
        /// </summary>
        public BroadcastingType bct;
        public int serviceId;
        public int threeDigitNumber;
        public int branchNumber;
    }
}
