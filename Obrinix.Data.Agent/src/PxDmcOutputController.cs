/*
 * Acts as the output control for a title that the renderer plays by itself. Volume, overscan, wide
 * mode and mute are plain stored properties with no effect on playback. Every component list is a
 * new empty list, and every setter and repaint does nothing, so callers are offered no choices.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Player;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Output of a title played on a renderer: the renderer decodes and shows it itself, so there
    /// is no volume control and no component to choose here; the values set are only kept.
    /// </summary>
    internal sealed class PxDmcOutputController : IOutputController
    {
        private readonly PxDmcPlayerController controller;

        public PxDmcOutputController(PxDmcPlayerController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// This is always false, which tells callers the volume can't be controlled, even though
        /// Volume still keeps whatever value is set.
        /// </summary>
        public bool IsControllableVolume
        {
            get { return false; }
        }

        public int Volume { get; set; }

        public int OverScan { get; set; }

        public VideoViewMode VideoWideMode { get; set; }

        public bool IsMute { get; set; }

        public void RepaintVideo()
        {
        }

        /// <summary>
        /// Each call returns a new list, so a caller that adds to it doesn't change what later
        /// calls return.
        /// </summary>
        public IList<AudioComponentInfo> GetAudioComponents()
        {
            return new List<AudioComponentInfo>();
        }

        public void SetAudioComponent(AudioComponentInfo audioComponentInfo)
        {
        }

        public IList<VideoComponentInfo> GetVideoComponents()
        {
            return new List<VideoComponentInfo>();
        }

        public void SetVideoComponent(VideoComponentInfo videoComponentInfo)
        {
        }

        public IList<LanguageInfo> GetSubtitleComponents()
        {
            return new List<LanguageInfo>();
        }

        public void SetSubtitleComponent(bool isEnable, LanguageInfo subtitleComponentInfo)
        {
        }

        public IList<LanguageInfo> GetTextSuperComponents()
        {
            return new List<LanguageInfo>();
        }

        public void SetTextSuperComponent(bool isEnable, LanguageInfo textSuperComponentInfo)
        {
        }

        public void SetDualMono(DualMono dualmono)
        {
        }

        public void SetVideoDecodeMode(VideoDecodeMode decodeMode)
        {
        }
    }
}
