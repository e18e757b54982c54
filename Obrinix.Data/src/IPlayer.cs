/*
 * Groups what a player exposes: a controller, the WPF UserControl that shows the video, and its
 * panel events.
 */
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Common.Move;

namespace Obrinix.Data
{
    public interface IPlayer
    {
        IPlayerController PlayerController { get; }
        UserControl VideoControl { get; }
        IPlayerPanelEvent PanelEvent { get; }
    }
}
