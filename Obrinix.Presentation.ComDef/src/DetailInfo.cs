/*
 * Maps numeric audio and video format codes to Japanese display text. Unlike the singleton tables,
 * each new DetailInfo fills its own two dictionaries in the constructor.
 */
using System;
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    public class DetailInfo
    {
        public Dictionary<long, String> AudioInfo = new Dictionary<long, string>();

        public Dictionary<long, String> VideoInfo = new Dictionary<long, string>();

        public DetailInfo()
        {
            SetAudioInfo();
            SetVideoInfo();
        }
        private void SetAudioInfo()
        {
            AudioInfo.Add(0x0001, "モノラル");
            AudioInfo.Add(0x0002, "二重音声");
            AudioInfo.Add(0x0003, "ステレオ");
            // 0x07 and 0x08 carry the same text. 0x04–0x06 are absent, so the indexer throws
            // KeyNotFoundException for them.
            AudioInfo.Add(0x0007, "マルチチャンネルステレオ");
            AudioInfo.Add(0x0008, "マルチチャンネルステレオ");
            AudioInfo.Add(0x0009, "5.1 サラウンド");
            AudioInfo.Add(0x00FF, "不明");
        }

        /// <summary>
        /// The high hex digit picks the scan format (0x0 480i, 0xA 480p, 0xB 1080i, 0xC 720p, 0xD
        /// 240p). A low digit of 1 gives 4:3, and 3 or 4 gives 16:9. For example, 0xB3 gives "16:9
        /// 1080i (1125i)".
        /// </summary>
        private void SetVideoInfo()
        {
            VideoInfo.Add(0x01, "4:3  480i (525i)");
            VideoInfo.Add(0x03, "16:9  480i (525i)");
            VideoInfo.Add(0x04, "16:9  480i (525i)");
            VideoInfo.Add(0xA1, "4:3  480p (525p)");
            VideoInfo.Add(0xA3, "16:9  480p (525p)");
            VideoInfo.Add(0xA4, "16:9  480p (525p)");
            VideoInfo.Add(0xB1, "4:3  1080i (1125i)");
            VideoInfo.Add(0xB3, "16:9  1080i (1125i)");
            VideoInfo.Add(0xB4, "16:9  1080i (1125i)");
            VideoInfo.Add(0xC1, "4:3  720p (720p)");
            VideoInfo.Add(0xC3, "16:9  720p (720p)");
            VideoInfo.Add(0xC4, "16:9  720p (720p)");
            VideoInfo.Add(0xD1, "4:3  240p");
            VideoInfo.Add(0xD3, "16:9  240p");
            VideoInfo.Add(0xD4, "16:9  240p");

        }
    }
}
