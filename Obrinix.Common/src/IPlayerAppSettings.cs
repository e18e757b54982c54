namespace Obrinix.Common
{
    /// <summary>
    /// プレイヤーアプリケーションの設定情報へのアクセスインターフェース
    /// </summary>
    public interface IPlayerAppSettings
    {
        /// <summary>
        /// 字幕情報
        /// </summary>
        int SubtitleTag
        {
            // Write-only; the current subtitle value is read back through CurrentSubtitleTag.
            set;
        }

        /// <summary>
        /// 文字スーパー情報
        /// </summary>
        int TextSuperTag
        {
            // Write-only, and no getter is shown for the text-super value.
            set;
        }

        /// <summary>
        /// 現在の字幕情報
        /// </summary>
        int CurrentSubtitleTag
        {
            get;
        }
    }
}
