using System.Runtime.CompilerServices;
using System.Security.Principal;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// 画面ID
    /// </summary>
    public enum PanelID
    {
        /// <summary>
        /// 不正なパネル
        /// </summary>
        IS_InvalidedPanel = 0,

        /// <summary>
        /// ウィルコムパネル
        /// </summary>
        IS_WelcomPanel,

        /// <summary>
        /// 機器検索パネル
        /// </summary>
        IS_DeviceSearchPanel,

        /// <summary>
        /// 機器選択パネル
        /// </summary>
        IS_DeviceSelectPanel,

        /// <summary>
        /// 初期設定パネル
        /// </summary>
        IS_DeviceInitialSetPanel,

        /// <summary>
        /// 初期設定終了パネル
        /// </summary>
        IS_DeviceInitialSetFinishPanel,

        /// <summary>
        /// 地域設定パネル
        /// </summary>
        IS_DeviceAreaSelectPanel,

        /// <summary>
        /// 地デジサーチパネル
        /// </summary>
        IS_DeviceChannelScanPanel,

        /// <summary>
        /// BS/CSサーチパネル
        /// </summary>
        IS_DeviceBSCSScanPanel,

        /// <summary>
        /// BS/CS模擬状態パネル
        /// </summary>
        IS_DeviceBSCSScanFailurePanel,

        /// <summary>
        /// 初期設定終了パネル
        /// </summary>
        IS_InitialSettingFinishPanel,

        /// <summary>
        /// パネルなし
        /// </summary>
        IS_NoPanel = IS_InvalidedPanel,

        // Names Obrinix.Presentation.DeviceSettingPlugin (device settings) starts the wizard with: the BS/CS scan, and the
        // terrestrial scan, first or added (the scan panel does not tell them apart).
        NTV_INIT_SCAN = IS_DeviceBSCSScanPanel,
        TUNER_MATCHDEVCHECK_SCAN = IS_DeviceChannelScanPanel,
        TUNER_MATCHDEVCHECK_SCAN_MERGE = IS_DeviceChannelScanPanel,
    }

    /// <summary>
    /// 初期設定失敗時エラー
    /// </summary>
    public enum InitializeSettingErrorType
    {
        /// <summary>
        /// 正常終了
        /// </summary>
        IS_ERROR_OK = 0,

        /// <summary>
        /// 機器取得エラー
        /// </summary>
        IS_ERROR_DEVICEGET,

        /// <summary>
        /// DMP自動登録エラー
        /// </summary>
        IS_ERROR_DMPAUTOREGISTER,

        /// <summary>
        /// DMP登録エラー
        /// </summary>
        IS_ERROR_DMPREGISTER,

        /// <summary>
        /// DMP登録エラー：MACアドレスブランク
        /// </summary>
        IS_ERROR_DMPREGISTERMACEMPTY,

        /// <summary>
        /// 箱名設定エラー
        /// </summary>
        IS_ERROR_BOXNAMESET,

        /// <summary>
        /// 地域設定エラー
        /// </summary>
        IS_ERROR_AREAINFOSET,

        /// <summary>
        /// 地デジチャンネルスキャンエラー
        /// </summary>
        IS_ERROR_CHANNELSCAN_TD,

        /// <summary>
        /// 地デジチャンネルリスト取得エラー
        /// </summary>
        IS_ERROR_CHANNELLISTGET_TD,

        /// <summary>
        /// 地デジチャンネルスキャンキャンセルエラー
        /// </summary>
        IS_ERROR_CHANNELSCANCANEL_TD,

        /// <summary>
        /// BS/CSチャンネルスキャンエラー
        /// </summary>
        IS_ERROR_CHANNELSCAN_BSCS,

        /// <summary>
        /// BS/CSチャンネルリスト取得エラー
        /// </summary>
        IS_ERROR_CHANNELLISTGET_BSCS,

        /// <summary>
        /// BS/CSチャンネルスキャンキャンセルエラー
        /// </summary>
        IS_ERROR_CHANNELSCANCANEL_BSCS,

        /// <summary>
        /// 初期設定終了エラー
        /// </summary>
        IS_ERROR_FINISHSETUP,

        /// <summary>
        /// 初期設定状態取得エラー
        /// </summary>
        IS_ERROR_ISFINISHSETUP,

        // Names the model raises: NOERROR is OK; the ALL codes are those of the BS/CS scan, the
        // NICAM codes those of the terrestrial scan, which the panels handle.
        IS_ERROR_NOERROR = IS_ERROR_OK,
        IS_ERROR_ALLCHANNELSCANSTART = IS_ERROR_CHANNELSCAN_BSCS,
        IS_ERROR_NICAMCHANNELSCANSTART = IS_ERROR_CHANNELSCAN_TD,
        IS_ERROR_ALLCHANNELLIST = IS_ERROR_CHANNELLISTGET_BSCS,
        IS_ERROR_NICAMCHANNELLIST = IS_ERROR_CHANNELLISTGET_TD,
        IS_ERROR_ALLCHANNELSCANCANCEL = IS_ERROR_CHANNELSCANCANEL_BSCS,
        IS_ERROR_NICAMCHANNELSCANCANCEL = IS_ERROR_CHANNELSCANCANEL_TD,
    }

    /// <summary>
    /// 初期設定終了状態
    /// </summary>
    public enum InitializeSetEndCode
    {
        /// <summary>
        /// 設定成功
        /// </summary>
        IS_SET_SUCCESS = 0,

        /// <summary>
        /// 設定失敗
        /// </summary>
        IS_SET_FAIL = 1,

        /// <summary>
        /// 設定成功(終了なし)
        /// </summary>
        IS_SET_SUCCESSNOCLOSE = 2,

        /// <summary>
        /// 設定成功
        /// </summary>
        IS_OK = IS_SET_SUCCESS,
    }
}
