// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the video player. The player is a
// device (decoder and renderer); the stand-in holds the state it is given and plays nothing; as a device
// does, it reports through the SDK's event handler that it buffers when a play starts.
using System;
using System.Collections.Generic;
using System.Threading;
using Pixela.DMx.Contents;
using Pixela.DMx.Type;

namespace Pixela.DMx.Type
{
    /// <summary>Deblocking filter setting of the decoder.</summary>
    public enum IldbControl
    {
        Off,
        Mode1,
        Mode2,
    }
}

namespace Pixela.DMx
{
    public class InitParameter
    {
        public bool InhibitStandbyControl { get; set; }
        public CharacterSet CharacterSet { get; set; }
        public ProxyInfo Proxy { get; set; }
    }

    public class OutputParameter
    {
        public OutputParameter(IntPtr windowHandle)
        {
            this.WindowHandle = windowHandle;
        }

        public IntPtr WindowHandle { get; private set; }
        public DxvaMode DxvaMode { get; set; }
        public AudioDecodeMode AudioDecodeMode { get; set; }
        public bool EnableDownMix { get; set; }
        public string EndpointId { get; set; }
        public IldbControl IldbControl { get; set; }
        public bool IsMute { get; set; }
        public bool UseSbr { get; set; }
        public VideoRenderer VideoRenderer { get; set; }
        public int Volume { get; set; }
        public bool AribRestriction { get; set; }
    }

    public class AudioOutputParameter
    {
        public int Volume { get; set; }
        public bool IsMute { get; set; }
    }

    public class CaptionParameter
    {
        public bool EnableCaption { get; set; }
        public int LanguageTag { get; set; }
    }

    public class CaptionLanguage
    {
        public int LanguageTag { get; set; }
        public int LanguageCode { get; set; }
    }

    public class AudioComponent
    {
        public byte ComponentTag { get; set; }
        public byte ComponentType { get; set; }
        public bool IsESMultilingual { get; set; }
        public bool IsMainComponent { get; set; }
    }

    public class VideoComponent
    {
        public byte ComponentTag { get; set; }
    }

    /// <summary>Root of the SDK: made once, hands out the device controls.</summary>
    public sealed class SdkRoot : IDisposable
    {
        private readonly DeviceControl deviceControl;
        private readonly SystemControl systemControl = new SystemControl();

        private SdkRoot(EventHandler<DtvEventArgs> eventHandler, InitParameter parameter)
        {
            this.EventHandler = eventHandler;
            this.Parameter = parameter;
            this.deviceControl = new DeviceControl(eventHandler);
        }

        internal EventHandler<DtvEventArgs> EventHandler { get; private set; }
        public InitParameter Parameter { get; private set; }

        public static SdkRoot Initialize(EventHandler<DtvEventArgs> eventHandler, InitParameter parameter)
        {
            return new SdkRoot(eventHandler, parameter);
        }

        public IDeviceControl GetIDeviceControl()
        {
            return this.deviceControl;
        }

        public ISystemControl GetISystemControl()
        {
            return this.systemControl;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>System-wide settings of the SDK.</summary>
    public interface ISystemControl
    {
    }

    internal sealed class SystemControl : ISystemControl
    {
    }

    /// <summary>Makes and deletes the SDK's devices (player, disc writer, protected-media writer).</summary>
    public interface IDeviceControl
    {
        void CreatePreviewDevice(out uint deviceId, OutputParameter outputParameter, uint bandwidthNotifyInterval, out IOutputControl outputControl, out IContentPlayControl contentPlayControl);
        void CreateWritingDevice(out uint deviceId, ProxyInfo proxy, out IWritingControl writingControl);
        void CreateNsmDevice(out uint deviceId, ProxyInfo proxy, out INsmControl nsmControl);
        void DeleteDevice(uint deviceId);
    }

    internal sealed class DeviceControl : IDeviceControl
    {
        private readonly Dictionary<uint, object> devices = new Dictionary<uint, object>();
        private readonly EventHandler<DtvEventArgs> eventHandler;
        private uint lastId;

        public DeviceControl(EventHandler<DtvEventArgs> eventHandler)
        {
            this.eventHandler = eventHandler;
        }

        private uint Add(object device)
        {
            lock (this.devices)
            {
                this.devices[++this.lastId] = device;
                return this.lastId;
            }
        }

        public void CreatePreviewDevice(out uint deviceId, OutputParameter outputParameter, uint bandwidthNotifyInterval, out IOutputControl outputControl, out IContentPlayControl contentPlayControl)
        {
            var player = new PreviewDevice(outputParameter, this.eventHandler);
            deviceId = this.Add(player);
            player.Id = deviceId;
            outputControl = player;
            contentPlayControl = player;
        }

        public void CreateWritingDevice(out uint deviceId, ProxyInfo proxy, out IWritingControl writingControl)
        {
            var writer = new WritingDevice();
            deviceId = this.Add(writer);
            writingControl = writer;
        }

        public void CreateNsmDevice(out uint deviceId, ProxyInfo proxy, out INsmControl nsmControl)
        {
            var writer = new NsmDevice();
            deviceId = this.Add(writer);
            nsmControl = writer;
        }

        public void DeleteDevice(uint deviceId)
        {
            lock (this.devices)
            {
                if (!this.devices.Remove(deviceId))
                {
                    throw new DMxInternalException("DMX_Err:0x2.");
                }
            }
        }
    }

    /// <summary>Playback of one content on a preview device.</summary>
    public interface IContentPlayControl
    {
        void StartPreview(Res res, uint positionMs);
        void StartPreview(Res res, uint positionMs, byte[] appData);
        void StopPreview();
        void GetPlaytimeInfo(out uint positionMs);
        void SetCurrentPosition(uint positionMs);
        void SetPlayRate(int rate);
        void SetStepRate(int rate);
        void ChangeDuration(TimeSpan duration);
    }

    /// <summary>Video and audio output of a preview device.</summary>
    public interface IOutputControl
    {
        AudioOutputParameter GetAudioOutputParameter();
        void SetAudioOutputParameter(AudioOutputParameter parameter);
        VideoWideMode GetVideoWideMode();
        void SetVideoWideMode(VideoWideMode mode);
        int GetOverScan();
        void SetOverScan(int value);
        AudioComponent[] GetAudioComponentList();
        void SetAudioComponent(byte componentTag);
        VideoComponent[] GetVideoComponentList();
        void SetVideoComponent(byte componentTag);
        CaptionLanguage[] GetSelectableSubtitleList();
        CaptionLanguage[] GetSelectableTextSuperList();
        void SetSubtitle(CaptionParameter parameter);
        void SetTextSuper(CaptionParameter parameter);
        Type.DualMono GetDualMono();
        void SetDualMono(Type.DualMono dualMono);
        DxvaMode GetDxvaMode();
        void SetDxvaMode(DxvaMode mode);
        void RepaintVideo();
    }

    /// <summary>The player device: holds what it is told. Nothing is decoded, so the position does not advance.</summary>
    internal sealed class PreviewDevice : IContentPlayControl, IOutputControl
    {
        private readonly object lockObj = new object();
        private readonly AudioOutputParameter audio = new AudioOutputParameter();
        private Res res;
        private uint position;
        private VideoWideMode wideMode = VideoWideMode.Normal;
        private int overScan;
        private Type.DualMono dualMono = Type.DualMono.Higher;
        private DxvaMode dxvaMode;
        private readonly EventHandler<DtvEventArgs> eventHandler;

        public PreviewDevice(OutputParameter parameter, EventHandler<DtvEventArgs> eventHandler)
        {
            this.eventHandler = eventHandler;
            this.audio.Volume = parameter.Volume;
            this.audio.IsMute = parameter.IsMute;
            this.dxvaMode = parameter.DxvaMode;
        }

        public uint Id { get; set; }
        public TimeSpan Duration { get; private set; }
        public int PlayRate { get; private set; }
        public int StepRate { get; private set; }

        public void StartPreview(Res res, uint positionMs)
        {
            this.StartPreview(res, positionMs, null);
        }

        public void StartPreview(Res res, uint positionMs, byte[] appData)
        {
            lock (this.lockObj)
            {
                this.res = res;
                this.position = positionMs;
                this.Duration = res != null && res.Duration.HasValue ? res.Duration.Value : TimeSpan.Zero;
                this.PlayRate = 10;
            }
            // The device buffers the stream as it starts to play, and says so from its own thread.
            ThreadPool.QueueUserWorkItem(_ => this.eventHandler?.Invoke(this, new DtvEventArgs(DtvEvent.Buffering, this.Id)));
        }

        public void StopPreview()
        {
            lock (this.lockObj)
            {
                this.res = null;
                this.PlayRate = 0;
            }
        }

        public void GetPlaytimeInfo(out uint positionMs)
        {
            lock (this.lockObj)
            {
                positionMs = this.position;
            }
        }

        public void SetCurrentPosition(uint positionMs)
        {
            lock (this.lockObj)
            {
                this.position = positionMs;
            }
        }

        public void SetPlayRate(int rate)
        {
            this.PlayRate = rate;
        }

        public void SetStepRate(int rate)
        {
            this.StepRate = rate;
        }

        public void ChangeDuration(TimeSpan duration)
        {
            this.Duration = duration;
        }

        public AudioOutputParameter GetAudioOutputParameter()
        {
            return new AudioOutputParameter { Volume = this.audio.Volume, IsMute = this.audio.IsMute };
        }

        public void SetAudioOutputParameter(AudioOutputParameter parameter)
        {
            this.audio.Volume = parameter.Volume;
            this.audio.IsMute = parameter.IsMute;
        }

        public VideoWideMode GetVideoWideMode() { return this.wideMode; }
        public void SetVideoWideMode(VideoWideMode mode) { this.wideMode = mode; }
        public int GetOverScan() { return this.overScan; }
        public void SetOverScan(int value) { this.overScan = value; }
        /// <summary>Components come from the decoded stream; nothing is decoded here.</summary>
        public AudioComponent[] GetAudioComponentList() { return new AudioComponent[0]; }
        public void SetAudioComponent(byte componentTag) { }
        public VideoComponent[] GetVideoComponentList() { return new VideoComponent[0]; }
        public void SetVideoComponent(byte componentTag) { }
        public CaptionLanguage[] GetSelectableSubtitleList() { return new CaptionLanguage[0]; }
        public CaptionLanguage[] GetSelectableTextSuperList() { return new CaptionLanguage[0]; }
        public void SetSubtitle(CaptionParameter parameter) { }
        public void SetTextSuper(CaptionParameter parameter) { }
        public Type.DualMono GetDualMono() { return this.dualMono; }
        public void SetDualMono(Type.DualMono dualMono) { this.dualMono = dualMono; }
        public DxvaMode GetDxvaMode() { return this.dxvaMode; }
        public void SetDxvaMode(DxvaMode mode) { this.dxvaMode = mode; }
        public void RepaintVideo() { }
    }
}
