/*
 * Wraps an IDeviceBody and passes almost every member through to it: the device object, the
 * registration flag, the DeviceInformation properties, the per-device service objects,
 * config-service creation and property updates. On top of that it builds string keys for sorting
 * device lists by registration state, type and IP address, and raises PropertyChanged when
 * DeviceName changes. Empty is a shared instance with no body and isValid false, so its
 * pass-through members cannot be used.
 */
#region

using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using Obrinix.Common;
using Obrinix.Common.Setting;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// デバイスを表すクラス
    /// </summary>
    [DataContract]
    public class DeviceService : Base, INotifyPropertyChanged
    {
        /// <summary>
        /// The only device state held here, set once in the constructor; it is null for Empty.
        /// </summary>
        private readonly IDeviceBody deviceBody;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="body"></param>
        /// <param name="isValid">有効かどうか(false=生成失敗)</param>
        public DeviceService(IDeviceBody body, bool isValid = true)
            : base(isValid)
        {
            deviceBody = body;
        }

        /// <summary>
        /// iLineデバイスまたはmDtplayerデバイス
        /// </summary>
        public object Device
        {
            get
            {
                return deviceBody.Device;
            }
        }

        /// <summary>
        /// 置きサバに登録済みか
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                return deviceBody.IsRegistered;
            }

            set
            {
                deviceBody.IsRegistered = value;
            }
        }

        /// <summary>
        /// デバイスの属性
        /// </summary>
        [DataMember]
        public DeviceInformation Properties
        {
            get 
            {
                return deviceBody.Properties;
            }

            set
            {
                // The setter always throws; changes go through UpdateProperties or through members
                // of the returned DeviceInformation object, as DeviceName does.
                throw new NotImplementedException("set_Properties not implemented.");
            }
        }

        /// <summary>
        /// デバイス名
        /// </summary>
        public string DeviceName
        {
            get
            {
                return Properties.OriginalName;
            }

            set
            {
                // Writes straight into the shared DeviceInformation object and raises
                // PropertyChanged only when the string actually differs, so assigning the same
                // name again sends no notification.
                if (Properties.OriginalName != value)
                {
                    Properties.OriginalName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        /// <summary>
        /// Devicestatu/type IDをつないだ文字列
        /// </summary>
        public string DeviceStatusForSort
        {
            get
            {
                string tmpStr;
                string typeStr;

                // 0:registered 1:unregistered
                tmpStr = IsRegistered ? "0:true" : "1:false";
                typeStr = Properties.DeviceType.ToString();

                // The key is "registration:type". For example, a registered device gives "0:true:"
                // plus its type name, and an unregistered DeviceTypePcDlna gives
                // "1:false:zNonSupport:DeviceTypePcDlna". Registered devices therefore sort first,
                // and the three listed types sort after the other type names, which begin with
                // "D", because of the "z" prefix.
                switch (Properties.DeviceType)
                {
                    // pc
                    case DeviceType.DeviceTypePcDlna:
                    case DeviceType.DeviceTypePcRemocon:
                    case DeviceType.DeviceTypeUnknown:
                        typeStr = "zNonSupport:" + typeStr;
                        break;
                }

                return tmpStr + ":" + typeStr;
            }
        }

        /// <summary>
        /// IPAddress, IPアドレスをソートできる文字列として再構成する
        /// </summary>
        public string IPAddressForSort
        {
            get
            {
                string tmpStr = Properties.IPAddress;
                IPAddress adr;

                // Text that does not parse as an address is returned unchanged with no prefix.
                if (IPAddress.TryParse(tmpStr, out adr))
                {
                    switch (adr.AddressFamily)
                    {
                        case AddressFamily.InterNetwork:
                            // The prefixes put IPv4 first ("0000:"), then IPv6 ("0001:"), then any
                            // other address family ("0002:").
                            StringBuilder sb = new StringBuilder("0000:");
                            byte[] b = adr.GetAddressBytes();
                            foreach (byte value in b)
                            {
                                sb.AppendFormat("{0:x2}", value);
                            }

                            tmpStr = sb.ToString();

                            break;
                        case AddressFamily.InterNetworkV6:
                            // IPv6 addresses keep their standard text form without padding, so
                            // they compare as text, not by numeric value.
                            tmpStr = "0001:" + adr.ToString();
                            break;
                        default:
                            tmpStr = "0002:" + adr.ToString();
                            break;
                    }
                }
                
                return tmpStr;
            }
        }

        /// <summary>
        /// 録画予約
        /// </summary>
        public IRecordingScheduleService RecordingScheduleService
        {
            get
            {
                // Each service accessor here returns whatever the body currently holds on every
                // read; nothing is cached in this class.
                return deviceBody.RecordingScheduleService;
            }
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public ITitleService TitleService
        {
            get
            {
                return deviceBody.TitleService;
            }
        }

        /// <summary>
        /// EPG
        /// </summary>
        public IEpgService EpgService
        {
            get
            {
                return deviceBody.EpgService;
            }
        }

        /// <summary>
        /// チャンネルロゴ
        /// </summary>
        public IChannelLogoService ChannelLogoService
        {
            get
            {
                return deviceBody.ChannelLogoService;
            }
        }

        /// <summary>
        /// サムネイル
        /// </summary>
        public IThumbnailService ThumbnailService
        {
            get
            {
                return deviceBody.ThumbnailService;
            }
        }

        /// <summary>
        /// 録画失敗
        /// </summary>
        public IFailRecordingService FailRecordingService
        {
            get
            {
                return deviceBody.FailRecordingService;
            }
        }

        /// <summary>
        /// チャンネル
        /// </summary>
        public IChannelService ChannelService
        {
            get
            {
                return deviceBody.ChannelService;
            }
        }

        /// <summary>
        /// Pcムーブ
        /// </summary>
        public IPcMoveService PcMoveService
        {
            get
            {
                return deviceBody.PcMoveService;
            }
        }

        /// <summary>
        /// ファームアップデート
        /// </summary>
        public IUpdateFirmwareService UpdateFirmware
        {
            get
            {
                return deviceBody.UpdateFirmware;
            }
        }

        /// <summary>
        /// チャプター
        /// </summary>
        public IChapterService ChapterService
        {
            get
            {
                return deviceBody.ChapterService;
            }
        }

        /// <summary>
        /// PassThrough通信用クラス作成
        /// </summary>
        /// <returns></returns>
        public IPassThroughAccess CreateConfigService()
        {
            return deviceBody.CreateConfigService();
        }

        /// <summary>
        /// 属性を更新する
        /// </summary>
        /// <param name="properties">更新後の属性</param>
        public void UpdateProperties(DeviceInformation properties)
        {
            // Properties always reads through the body, so after this call DeviceName and the sort
            // keys reflect the new values. No PropertyChanged is raised here.
            deviceBody.UpdateProperties(properties);
        }

        /// <summary>
        /// 無効なデバイスを表す値
        /// </summary>
        public static readonly DeviceService Empty = new DeviceService(null, false);

        /// <summary>
        /// プロパティ変更を通知するイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// フィールド値をプロパティ変更が生じないときのみ設定し、プロパティ変更を通知する
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="field">対象となるフィールド</param>
        /// <param name="value">設定後の値</param>
        /// <param name="propertyName">対象となるフィールドまたはプロパティを示す名前；省略した場合、呼び出し側メンバの名前が使用される</param>
        /// <returns>プロパティ変更を通知したか</returns>
        protected virtual bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals treats two nulls as equal and handles a null field, so an unchanged
            // value returns false with no event. For example, a field of 5 set to 5 returns false,
            // and set to 6 it stores 6, notifies and returns true.
            if (object.Equals(field, value) == true)
            {
                return false;
            }

            field = value;

            this.OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// プロパティ変更を通知する
        /// </summary>
        /// <param name="propertyName">対象となるフィールドまたはプロパティを示す名前；省略した場合、呼び出し側メンバの名前が使用される</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null delegate to be invoked.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
