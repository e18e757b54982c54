/*
 * Wraps a data-layer player, exposing its video control and panel events directly while handing
 * out its controller only through a PlayerServiceHook tagged with the play type.
 */
using Obrinix.Common;
using Obrinix.Data;
using System.Windows.Controls;

namespace Obrinix.Business.Player
{
    public class PlayerService : IPlayerService
    {
        private IPlayer videoAgent;

        private IPlayerController controller;

        public PlayerService(IPlayer agent, PlayType playType = PlayType.DMP)
        {
            this.videoAgent = agent;
            // The hook gets null as its second argument; DMP is used unless the caller passes
            // another type.
            controller = new PlayerServiceHook(videoAgent.PlayerController, null, playType);
        }

        public IPlayerController PlayerController
        {
            get { return controller; }
        }

        public UserControl VideoControl
        {
            get { return this.videoAgent.VideoControl; }
        }

        public IPlayerPanelEvent PanelEvent
        {
            get { return this.videoAgent.PanelEvent; }
        }
    }
}
