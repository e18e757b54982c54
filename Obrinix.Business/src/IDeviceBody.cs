#region

using Obrinix.Common;
using Obrinix.Common.Setting;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// デバイス本体
    /// </summary>
    public interface IDeviceBody
    {
        /// <summary>
        /// iLineデバイスまたはmDtplayerデバイス
        /// </summary>
        object Device { get; }

        /// <summary>
        /// 置きサバに登録済みか
        /// </summary>
        bool IsRegistered { get; set; }

        /// <summary>
        /// デバイスの属性
        /// </summary>
        DeviceInformation Properties { get; }
        
        /// <summary>
        /// 録画予約
        /// </summary>
        IRecordingScheduleService RecordingScheduleService { get; }

        /// <summary>
        /// タイトル
        /// </summary>
        ITitleService TitleService { get; }
        
        /// <summary>
        /// EPG
        /// </summary>
        IEpgService EpgService { get; }
        
        /// <summary>
        /// チャンネルロゴ
        /// </summary>
        IChannelLogoService ChannelLogoService { get; }

        /// <summary>
        /// サムネイル
        /// </summary>
        IThumbnailService ThumbnailService { get; }

        /// <summary>
        /// 録画失敗
        /// </summary>
        IFailRecordingService FailRecordingService { get; }

        /// <summary>
        /// チャンネル
        /// </summary>
        IChannelService ChannelService { get; }

        /// <summary>
        /// Pcムーブ
        /// </summary>
        IPcMoveService PcMoveService { get; }

        /// <summary>
        /// ファームアップデート
        /// </summary>
        IUpdateFirmwareService UpdateFirmware { get; }

        /// <summary>
        /// チャプターサービス
        /// </summary>
        IChapterService ChapterService { get;}

        /// <summary>
        /// Passthrough通信用クラス作成
        /// </summary>
        /// <returns></returns>
        IPassThroughAccess CreateConfigService();

        /// <summary>
        /// 属性を更新する
        /// </summary>
        /// <param name="properties">更新後の属性</param>
        void UpdateProperties(DeviceInformation properties);
    }
}
