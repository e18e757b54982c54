#region

using System.Windows.Controls;
using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// プレイヤーのインタフェース
    /// </summary>
    public interface IPlayerService
    {
        /// <summary>
        /// プレイヤー操作のインタフェース
        /// </summary>
        IPlayerController PlayerController { get; }

        /// <summary>
        /// ビデオ描画コントロール
        /// </summary>
        UserControl VideoControl { get; }

        /// <summary>
        /// 表示物操作のインタフェース
        /// </summary>
        IPlayerPanelEvent PanelEvent { get; }
    }
}
