using System.Collections.Generic;
using Obrinix.Common.Player;

namespace Obrinix.Common
{
    /// <summary>
    /// プレイヤー出力を制御するインターフェース
    /// </summary>
    public interface IOutputController
    {
        /// <summary>
        /// 音量の調整可能判定
        /// </summary>
        bool IsControllableVolume { get; }

        /// <summary>
        /// 音量
        /// </summary>
        int Volume { get; set; }

        /// <summary>
        /// オーバースキャン
        /// </summary>
        int OverScan { get; set; }

        /// <summary>
        /// 表示モード
        /// </summary>
        VideoViewMode VideoWideMode { get; set; }

        /// <summary>
        /// ミュート切り替え
        /// </summary>
        bool IsMute { get; set; }

        /// <summary>
        /// プレイヤの表示をリセットする
        /// </summary>
        void RepaintVideo();

        /// <summary>
        /// 音声コンポーネント情報一覧を取得する
        /// </summary>
        /// <returns>音声コンポーネント一覧</returns>
        IList<AudioComponentInfo> GetAudioComponents();

        /// <summary>
        /// 音声コンポーネント情報を設定する
        /// </summary>
        /// <param name="audioComponentInfo">音声コンポーネント</param>
        void SetAudioComponent(AudioComponentInfo audioComponentInfo);

        /// <summary>
        /// 動画コンポーネント情報一覧を取得する
        /// </summary>
        /// <returns>動画コンポーネント一覧</returns>
        IList<VideoComponentInfo> GetVideoComponents();

        /// <summary>
        /// 動画コンポーネント情報を設定する
        /// </summary>
        /// <param name="videoComponentInfo">動画コンポーネント</param>
        void SetVideoComponent(VideoComponentInfo videoComponentInfo);

        /// <summary>
        /// 字幕情報を取得する
        /// </summary>
        /// <returns>字幕情報</returns>
        IList<LanguageInfo> GetSubtitleComponents();

        /// <summary>
        /// 字幕を切り替える
        /// </summary>
        /// <param name="isEnable">字幕ON/OFF</param>
        /// <param name="subtitleComponentInfo">字幕情報</param>
        void SetSubtitleComponent(bool isEnable, LanguageInfo subtitleComponentInfo);

        /// <summary>
        /// 文字スーパー情報を取得する
        /// </summary>
        /// <returns>文字スーパー情報</returns>
        IList<LanguageInfo> GetTextSuperComponents();

        /// <summary>
        /// 文字スーパーを切り替える
        /// </summary>
        /// <param name="isEnable">文字スーパーON/OFF</param>
        /// <param name="textSuperComponentInfo">文字スーパー情報</param>
        void SetTextSuperComponent(bool isEnable, LanguageInfo textSuperComponentInfo);

        /// <summary>
        /// 二カ国語情報を変更する
        /// </summary>
        /// <param name="dualmono">二カ国語情報</param>
        void SetDualMono(DualMono dualmono);

        /// <summary>
        /// デコードモードを変更する
        /// </summary>
        /// <param name="decodeMode">デコードモード</param>
        void SetVideoDecodeMode(VideoDecodeMode decodeMode);
    }
}
