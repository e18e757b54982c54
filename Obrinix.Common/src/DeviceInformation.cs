/*
 * Holds one device's identity, address and capability flags as a data-contract record. The full
 * constructor and UpdateProperties both go through updateProperties, which turns the raw name into
 * a display Name and copies every other value. The parameterless path fills empty strings and
 * false flags instead. Read-only properties answer questions from the stored state: IsOnline from
 * the IP address, the network-DMS checks from DeviceType, and IsEnabledGlobalFunc from the
 * per-type defaults with menu and broadcast flags overridden by the capability flags.
 */
using System;
using System.Runtime.Serialization;
using Obrinix.Common.Utility;

namespace Obrinix.Common
{
    [DataContract]
    public class DeviceInformation:Base
    {
        /// <summary>
        /// One shared instance built through the invalid path, so its strings are empty and its
        /// flags false. Its setters are public, so a write to it changes it for every holder.
        /// </summary>
        public static readonly DeviceInformation Empty = new DeviceInformation(false);
        
        /// <summary>
        /// Fills empty strings and false flags through InitializeValues; DeviceType and
        /// BdrGenerations keep their language defaults.
        /// </summary>
        public DeviceInformation(bool isValid = true) : base(isValid)
        {
            this.InitializeValues();
        }
        /// <summary>
        /// Only isValid goes to the base. Every other value takes the same updateProperties path as
        /// UpdateProperties, so a new device and an updated one get the same name shortening and
        /// IsActive = true.
        /// </summary>
        public DeviceInformation(
            bool isValid,
            string name,
            string manufacturerName,
            string modelName,
            string udn,
            string macAddress,
            string ipAddress,
            bool isLiveSupport,
            bool isUpdateTitleSupport,
            bool isScheduleSupport,
            bool isMediaInfoSupport,
            bool isThumbnailSupport,
            bool isChapterSupport,
            bool isMoveSupport,
            bool isEpgSupport,
            int bdrGenerations,
            DeviceType deviceType,
            DeviceTypeFlags deviceTypeFlags,
            string icon,
            bool isDetectedByPx) : base(isValid)
        {
            this.updateProperties(
                isValid,
                name,
                manufacturerName,
                modelName,
                udn,
                macAddress,
                ipAddress,
                isLiveSupport,
                isUpdateTitleSupport,
                isScheduleSupport,
                isMediaInfoSupport,
                isThumbnailSupport,
                isChapterSupport,
                isMoveSupport,
                isEpgSupport,
                bdrGenerations,
                deviceType,
                deviceTypeFlags,
                icon,
                isDetectedByPx);
        }

        /// <summary>
        /// Overwrites this object's values in place from another instance, so holders of this
        /// reference see the new data. It passes info.OriginalName rather than info.Name, so the
        /// display name is derived again from the raw name; info.Id goes in as the udn. A null info
        /// throws NullReferenceException on the first property read.
        /// </summary>
        public void UpdateProperties(DeviceInformation info)
        {
            this.updateProperties(
                info.IsValid,
                info.OriginalName,
                info.ManufacturerName,
                info.ModelName,
                info.Id,
                info.MacAddress,
                info.IPAddress,
                info.IsLiveSupport,
                info.IsUpdateTitleSupport,
                info.IsScheduleSupport,
                info.IsMediaInfoSupport,
                info.IsThumbnailSupport,
                info.IsChapterSupport,
                info.IsMoveSupport,
                info.IsEpgSupport,
                info.BdrGenerations,
                info.DeviceType,
                info.DeviceTypeFlags,
                info.Icon,
                info.IsDetectedByPx);
        }

        private void updateProperties(
            bool isValid,
            string name,
            string manufacturerName,
            string modelName,
            string udn,
            string macAddress,
            string ipAddress,
            bool isLiveSupport,
            bool isUpdateTitleSupport,
            bool isScheduleSupport,
            bool isMediaInfoSupport,
            bool isThumbnailSupport,
            bool isChapterSupport,
            bool isMoveSupport,
            bool isEpgSupport,
            int bdrGenerations,
            DeviceType deviceType,
            DeviceTypeFlags deviceTypeFlags,
            string icon,
            bool isDetectedByPx)
        {
            // Name starts equal to OriginalName and is replaced only when one of the patterns
            // below matches; an empty or null name skips the switch entirely.
            this.OriginalName = StringUtility.SetString(name);

            this.Name = this.OriginalName;
            if (!String.IsNullOrEmpty(this.OriginalName))
            {
                // Only the two BDR types and STB have name rules; every other device type keeps
                // the raw name as Name.
                switch (deviceType)
                {
                    case DeviceType.NonSupportBdr:
                    case DeviceType.Bdr:
                        // Drops the type label in front of the model prefix and keeps the prefix
                        // itself. Replace removes every occurrence of the literal, not only the
                        // leading one.
                        if(this.OriginalName.StartsWith("BDR - BDZ-"))
                            this.Name = this.OriginalName.Replace("BDR - BDZ-", "BDZ-");
                        break;
                    case DeviceType.STB:
                        if (this.OriginalName.StartsWith("StreamCruiser Smart TV"))
                        {
                            int length = "StreamCruiser Smart TV".Length;
                            // Takes the four characters after the prefix and one separator
                            // character, so "StreamCruiser Smart TV 1234" becomes "ST-1234". A
                            // name shorter than prefix length plus five keeps the raw name.
                            if (this.OriginalName.Length >= length + 5)
                                this.Name = "ST-" + this.OriginalName.Substring(length + 1, 4);
                        }
                        else if (this.OriginalName.StartsWith("AM900"))
                        {
                            // Any name that begins with this literal becomes the literal alone, so
                            // whatever suffix follows it is dropped from the display name.
                            this.Name = "AM900";
                        }
                        break;
                }
            }

            // The device Id is taken from the udn argument.
            this.Id = StringUtility.SetString(udn);
            this.ManufacturerName = StringUtility.SetString(manufacturerName);
            this.ModelName = StringUtility.SetString(modelName);
            this.MacAddress = StringUtility.SetString(macAddress);
            this.IPAddress = StringUtility.SetString(ipAddress);
            this.DeviceType = deviceType;
            this.Icon = StringUtility.SetString(icon);
            this.IsDetectedByPx = isDetectedByPx;

            this.IsLiveSupport = isLiveSupport;
            this.IsUpdateTitleSupport = isUpdateTitleSupport;
            this.IsScheduleSupport = isScheduleSupport;
            this.IsMediaInfoSupport = isMediaInfoSupport;
            this.IsThumbnailSupport = isThumbnailSupport;
            this.IsChapterSupport = isChapterSupport;
            this.IsMoveSupport = isMoveSupport;
            this.IsEpgSupport = isEpgSupport;
            this.BdrGenerations = bdrGenerations;
            this.DeviceTypeFlags = deviceTypeFlags;
            // Set to true on every update, whatever IsActive the source instance had.
            this.IsActive = true;
        }

        /// <summary>
        /// Not a DataMember, so data-contract serialization carries only the shortened Name, not
        /// the raw name.
        /// </summary>
        public string OriginalName { get; set; }

        #region DataMember
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ManufacturerName { get; set; }

        [DataMember]
        public string ModelName { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public DeviceType DeviceType { get; set; }
        #endregion

        /// <summary>
        /// Derived from the address alone: the empty IPAddress that InitializeValues sets gives
        /// false, and any non-empty string gives true.
        /// </summary>
        public bool IsOnline { get { return !String.IsNullOrEmpty(this.IPAddress); } }

        public bool IsDetectedByPx { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// The private setter means only updateProperties and InitializeValues change the icon.
        /// </summary>
        public string Icon { get; private set; }

        #region adding 2014.06.09
        /// <summary>LiveSupporeted</summary>
        [DataMember]
        public bool IsLiveSupport { get; set; }
        /// <summary>ScheduleSupported</summary>
        [DataMember]
        public bool IsScheduleSupport { get; set; }
        /// <summary>MediaInfoSupported</summary>
        [DataMember]
        public bool IsMediaInfoSupport { get; set; }
        /// <summary>UpdateTitleSupported</summary>
        [DataMember]
        public bool IsUpdateTitleSupport { get; set; }
        /// <summary>ThumbnailListSupported</summary>
        [DataMember]
        public bool IsThumbnailSupport { get; set; }

        /// <summary>
        /// Unlike the flags above, this flag and the members after it carry no DataMember
        /// attribute, so data-contract serialization leaves them out.
        /// </summary>
        public bool IsChapterSupport { get; set; }
        public bool IsMoveSupport { get; set; }

        /// <summary>
        /// Property for Electric Program Guide
        /// </summary>
        public bool IsEpgSupport { get; set; }

        /// <summary>
        /// InitializeValues does not set this value, so the parameterless constructor leaves it at
        /// 0.
        /// </summary>
        public int BdrGenerations { get; set; }
        #endregion
        
        /// <summary>
        /// IsActive starts true here, matching updateProperties, so a fresh or empty device is
        /// never marked inactive by default.
        /// </summary>
        private void InitializeValues()
        {
            this.OriginalName = string.Empty;
            this.Name = string.Empty;
            this.ManufacturerName = string.Empty;
            this.ModelName = string.Empty;
            this.Id = string.Empty;
            this.MacAddress = string.Empty;
            this.IPAddress = string.Empty;
            this.IsActive = true;
            this.Icon = string.Empty;
            this.IsDetectedByPx = false;

            this.IsLiveSupport = false;
            this.IsUpdateTitleSupport = false;
            this.IsScheduleSupport = false;
            this.IsMediaInfoSupport = false;
            this.IsThumbnailSupport = false;
            this.IsChapterSupport = false;
            this.IsMoveSupport = false;
            this.IsEpgSupport = false;

            this.DeviceTypeFlags = DeviceTypeFlags.Null;
        }

        #region EPG関係
        /// <summary>
        /// True for Nvr, Bdr, STB and both NonSupport types.
        /// </summary>
        public bool IsNetworkDms { get { return (this.DeviceType == DeviceType.Nvr || this.DeviceType == DeviceType.Bdr ||
                                                this.DeviceType == DeviceType.STB || this.DeviceType == DeviceType.NonSupportBdr ||
                                                this.DeviceType == DeviceType.NonSupportNetworkDms); } }

        /// <summary>
        /// Same set as IsNetworkDms without Nvr.
        /// </summary>
        public bool IsNetworkDmsWithoutoNvr { get { return (this.DeviceType == DeviceType.Bdr ||
                                                this.DeviceType == DeviceType.STB || this.DeviceType == DeviceType.NonSupportBdr ||
                                                this.DeviceType == DeviceType.NonSupportNetworkDms); } }

        /// <summary>
        /// Each read builds a new object, so changes made to the result never flow back into this
        /// device.
        /// </summary>
        public IsEnabledGlobalFunc IsEnabledGlobalFunc
        {
            get
            {
                var func = IsEnabledGlobalFunc.GetDefault(this.DeviceType);
                switch (this.DeviceType)
                {
                    // Example: a Bdr with IsEpgSupport false and IsLiveSupport true gets guide
                    // false and tv true. Its TD, BS and CS flags come from the defaults, so after
                    // the reset bctTbl is [TD, BS, CS].
                    case DeviceType.Bdr:
                        func.guide = this.IsEpgSupport;
                        func.tv = this.IsLiveSupport;
                        break;
                    // Example: with both IsEpgSupport and IsLiveSupport false, home, guide and tv
                    // are false and no broadcast flag is set, so bctTbl comes out empty.
                    case DeviceType.NonSupportBdr:
                        func.home = this.IsEpgSupport;
                        func.guide = this.IsEpgSupport;
                        func.schedule = this.IsScheduleSupport;
                        func.autoSchedule = this.IsScheduleSupport;
                        func.tv = this.IsLiveSupport;
                        // Tuner 情報が取得できる場合は停止を判断できるのでテレビ番組設定ボタン有効
                        func.bctBs = this.IsLiveSupport || this.IsEpgSupport;

                        // TD and CS follow the same rule as BS.
                        func.bctTd = this.IsLiveSupport || this.IsEpgSupport;
                        func.bctCs = this.IsLiveSupport || this.IsEpgSupport;
                        break;
                    // All three broadcast types follow live support alone; with IsLiveSupport
                    // false, bctTbl ends up empty.
                    case DeviceType.NonSupportNetworkDms:
                        func.tv = this.IsLiveSupport;

                        func.bctTd = this.IsLiveSupport;
                        func.bctBs = this.IsLiveSupport;
                        func.bctCs = this.IsLiveSupport;
                        break;
                    // Nvr, STB and any other type keep the GetDefault values unchanged.
                    default:
                        break;
                }
                // Needed because the broadcast flags were changed after GetDefault and bctTbl
                // reflects only the last reset; without it the list stays empty.
                func.ResetBctTbl();
                return func;
            }
        }

        /// <summary>
        /// InitializeValues sets this to Null; it is not serialized.
        /// </summary>
        public DeviceTypeFlags DeviceTypeFlags { get; set; }
        #endregion
    }
}
