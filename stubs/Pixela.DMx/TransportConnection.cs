// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: control of a network renderer
// (AVTransport). The renderer is a device: the stand-in holds the state it is told and renders nothing, so it
// raises no transport events and names no sink protocols.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pixela.DMx.Contents;

namespace Pixela.DMx
{
    public class TransportStateChangedEventArgs : EventArgs
    {
        public TransportStateChangedEventArgs(string transportState) { this.TransportState = transportState; }
        public string TransportState { get; private set; }
    }

    public class TransportPlaySpeedChangedEventArgs : EventArgs
    {
        public TransportPlaySpeedChangedEventArgs(string transportPlaySpeed) { this.TransportPlaySpeed = transportPlaySpeed; }
        public string TransportPlaySpeed { get; private set; }
    }

    public class TransportStatusChangedEventArgs : EventArgs
    {
        public TransportStatusChangedEventArgs(string transportStatus) { this.TransportStatus = transportStatus; }
        public string TransportStatus { get; private set; }
    }

    public sealed class TransportConnection
    {
        private readonly object lockObj = new object();
        private TimeSpan position;

        private TransportConnection(UPnPDeviceInfo server, UPnPDeviceInfo renderer)
        {
            this.Server = server;
            this.Renderer = renderer;
            this.TransportState = "NO_MEDIA_PRESENT";
            this.PlaySpeed = "1";
        }

        public event EventHandler<TransportStateChangedEventArgs> TransportStateChanged;
        public event EventHandler<TransportPlaySpeedChangedEventArgs> TransportPlaySpeedChanged;
        public event EventHandler<TransportStatusChangedEventArgs> TransportStatusChanged;

        public UPnPDeviceInfo Server { get; private set; }
        public UPnPDeviceInfo Renderer { get; private set; }
        public string TransportState { get; private set; }
        public string PlaySpeed { get; private set; }
        public CdsObject Content { get; private set; }
        public Res Res { get; private set; }

        public static TransportConnection Setup(UPnPDeviceInfo server, UPnPDeviceInfo renderer)
        {
            if (renderer == null)
            {
                throw new ArgumentNullException("renderer");
            }
            return new TransportConnection(server, renderer);
        }

        /// <summary>The protocols the renderer can play (its sink protocol info): none for the stand-in.</summary>
        public ReadOnlyCollection<string> GetDMRProtocolInfos()
        {
            return new ReadOnlyCollection<string>(new List<string>());
        }

        public ReadOnlyCollection<string> GetAvailablePlaySpeed()
        {
            return new ReadOnlyCollection<string>(new List<string> { "1" });
        }

        public void SetURI(CdsObject content, Res res)
        {
            lock (this.lockObj)
            {
                this.Content = content;
                this.Res = res;
                this.position = TimeSpan.Zero;
                this.TransportState = "STOPPED";
            }
        }

        public void Play(string speed)
        {
            lock (this.lockObj)
            {
                this.PlaySpeed = speed;
                this.TransportState = "PLAYING";
            }
        }

        public void Pause()
        {
            lock (this.lockObj)
            {
                this.TransportState = "PAUSED_PLAYBACK";
            }
        }

        public void Stop()
        {
            lock (this.lockObj)
            {
                this.TransportState = "STOPPED";
            }
        }

        public void Seek(TimeSpan target)
        {
            lock (this.lockObj)
            {
                this.position = target;
            }
        }

        public void GetPositionInfo(out TimeSpan? duration, out TimeSpan trackPosition)
        {
            lock (this.lockObj)
            {
                duration = this.Res == null ? null : this.Res.Duration;
                trackPosition = this.position;
            }
        }
    }
}
