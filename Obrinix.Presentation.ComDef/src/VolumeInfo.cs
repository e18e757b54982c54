/*
 * Records slider and current volume values as nullable ints in two pairs, a plain pair and a
 * bravia-prefixed pair. The constructor fills a pair only when both of its inputs are zero or
 * more.
 */
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// DeviceGUI的Slider的值.
    /// </summary>
    [DataContract]
    public class VolumeInfo
    {
        /// <summary>
        /// スライダー(電源ステータス：Offの時の値).
        /// </summary>
        [DataMember]
        public int? volumeInfo { get; set; }

        /// <summary>
        /// 現在の音量値(電源ステータス：Onの時の値).
        /// </summary>
        [DataMember]
        public int? currentVolume { get; set; }

        /// <summary>
        /// Bravia設定のスライダー(電源ステータス：Offの時の値).
        /// </summary>
        [DataMember]
        public int? braviaVolumeInfo { get; set; }

        /// <summary>
        /// Bravia設定の現在の音量値(電源ステータス：Onの時の値).
        /// </summary>
        [DataMember]
        public int? braviaCurrentVolumeInfo { get; set; }

        /// <summary>
        /// 获得Device的Slider的值.
        /// </summary>
        public VolumeInfo(int volumePosition, int currentVolumePosition, int braviaVolumePosition = 3000,
            int braviaCurrentVolume = 3000)
        {
            // A single negative input, such as (-1, 20), leaves both volumeInfo and currentVolume
            // null.
            if (volumePosition >= 0 && currentVolumePosition >= 0)
            {
                this.volumeInfo = volumePosition;
                this.currentVolume = currentVolumePosition;
            }

            // braviaVolumePosition and braviaCurrentVolume default to 3000 each, so a two-argument
            // call still fills braviaVolumeInfo and braviaCurrentVolumeInfo.
            if (braviaVolumePosition >= 0 && braviaCurrentVolume >= 0)
            {
                this.braviaVolumeInfo = braviaVolumePosition;
                this.braviaCurrentVolumeInfo = braviaCurrentVolume;
            }
        }
    }
}
