#region

using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// ニコ生のサービスインターフェイス
    /// </summary>
    public interface INicoNicoService
    {
        /// <summary>
        /// ニコ生のステータス変更を通知する
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<NicoNicoStatus>> Notify;

        /// <summary>
        /// ニコ生のチャンネルリスト更新を通知する
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>> Updated;

        /// <summary>
        /// ニコ生機能が有効化されているか
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// 選択中のニコ生チャンネル 0は選択されていない状態
        /// </summary>
        int AppNicoChannelNumber { get; set; }

        /// <summary>
        /// ニコ生画面表示用パネル
        /// </summary>
        Grid NicoDisplayPanel { get; set; }

        /// <summary>
        /// 選択中のニコ生チャンネル名(ex.ヨミドラー)
        /// </summary>
        string NicoChannelName { get; set; }

        /// <summary>
        /// ニコ生チャンネルリスト(取得されていない場合はnull)
        /// </summary>
        ObservableCollection<NicoChannel> NicoChannelCollection { get; set; }

        /// <summary>
        /// ニコ生チャンネルリストをWebより取得
        /// </summary>
        void GetNicoChannels();
    }
}
