using System.Windows.Controls;
using Obrinix.Common;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Player that has a recorder (DMS) play a title on a renderer (DMR): the renderer shows the
    /// video, so this player has no video control and no panel of its own.
    /// </summary>
    internal sealed class PxDmcPlayer : IPlayer
    {
        private readonly PxDmcPlayerController controller;

        public PxDmcPlayer(IPxDevice dmsDevice, IPxDevice dmrDevice, IFireEvent fireEvent)
        {
            this.controller = PxDmcPlayerController.CreateInstance(dmsDevice, dmrDevice, new PxVideoPlayerControlWorker(), fireEvent);
        }

        public IPlayerController PlayerController
        {
            get { return this.controller; }
        }

        public UserControl VideoControl
        {
            get { return null; }
        }

        public IPlayerPanelEvent PanelEvent
        {
            get { return null; }
        }
    }
}
