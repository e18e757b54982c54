// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: a DIDL-Lite res element.
using System;
using System.Globalization;

namespace Pixela.DMx.Contents
{
    /// <summary>DLNA media format profile (DLNA.ORG_PN of protocolInfo).</summary>
    public enum DlnaMediaFormat
    {
        Undefined,
        MPEG_TS,
        MPEG_TS_HD_NA_ISO,
        MPEG_TS_SD_NA_ISO,
        MPEG1,
        MP3,
        AVC_HD,
        AVC_SD,
        AvcTsHdI,
        AvcTsMpHdAc3Iso,
        AvcTsSd30iAc3Iso,
        AvcMp4BlCif15Aac,
        Video_HDM_MPEG4_P10_TS,
        HLS_CM2,
        Main,
        Dtcp,
        Md,
    }

    /// <summary>Time-based seek support of a res (DLNA.ORG_OP, first digit).</summary>
    public enum SeekAvailability
    {
        INVALID,
        NA,
        Available,
        AtArbitraryInterval,
    }

    /// <summary>A res element: the URL of one representation of an object.</summary>
    public class Res
    {
        /// <summary>The res text: the content URL (or, for local content, its file path).</summary>
        public string Value { get; set; }
        /// <summary>@protocolInfo</summary>
        public string ProtocolInfo { get; set; }
        /// <summary>@size</summary>
        public ulong? Size { get; set; }
        /// <summary>@dlna:cleartextSize</summary>
        public ulong? CleartextSize { get; set; }
        /// <summary>@duration</summary>
        public TimeSpan? Duration { get; set; }
        /// <summary>@resumeMarker: where playback stopped last.</summary>
        public TimeSpan? ResumeMarker { get; set; }
        /// <summary>@allowedUse</summary>
        public string AllowedUse { get; set; }
        /// <summary>Made by the player, not read from a directory.</summary>
        public bool IsCreatedRes { get; set; }
        /// <summary>DLNA.ORG_PN of protocolInfo.</summary>
        public DlnaMediaFormat DlnaMediaFormat { get; set; }
        /// <summary>DLNA.ORG_OP of protocolInfo.</summary>
        public SeekAvailability TimeBasedSeekAvailability { get; set; }
        /// <summary>The MIME type of protocolInfo is application/x-dtcp1.</summary>
        public bool IsDtcpRequired { get; set; }
        /// <summary>allowedUse names MOVE.</summary>
        public bool IsDtcpMovable { get; set; }
        /// <summary>DLNA.ORG_FLAGS s0-increasing.</summary>
        public bool StartIncleasing { get; set; }
        /// <summary>DLNA.ORG_FLAGS sN-increasing.</summary>
        public bool EndIncleasing { get; set; }

        /// <summary>The content is a file in the PC's local storage (not an http URL).</summary>
        public bool IsLocalContent
        {
            get { return this.Value != null && !this.Value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !this.Value.StartsWith("https://", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>The content is reached over the network.</summary>
        public bool IsNetworkContent
        {
            get { return !this.IsLocalContent; }
        }

        /// <summary>Receive buffer the player uses for this res, in bytes (0: the player's default).</summary>
        public uint DataBufferSize { get; set; }

        /// <summary>How long the player waits for the first body bytes, in seconds (0: the player's default).</summary>
        public uint FirstBodyReceiveTimeoutInSec { get; set; }

        /// <summary>A res made by the caller for a stream it names itself (a live channel), not read from a directory.</summary>
        public static Res CreateInstanceForStartPreview(string value, DlnaMediaFormat format, TimeSpan duration)
        {
            var res = new Res();
            res.Value = value;
            res.DlnaMediaFormat = format;
            res.Duration = duration;
            res.IsCreatedRes = true;
            res.TimeBasedSeekAvailability = SeekAvailability.NA;
            return res;
        }

        /// <summary>Fills the properties that derive from protocolInfo and allowedUse.</summary>
        internal void ParseProtocolInfo()
        {
            var parts = (this.ProtocolInfo ?? string.Empty).Split(':');
            this.IsDtcpRequired = parts.Length > 2 && parts[2].StartsWith("application/x-dtcp1", StringComparison.OrdinalIgnoreCase);
            this.IsDtcpMovable = this.AllowedUse != null && this.AllowedUse.IndexOf("MOVE", StringComparison.OrdinalIgnoreCase) >= 0;
            this.DlnaMediaFormat = DlnaMediaFormat.Undefined;
            this.TimeBasedSeekAvailability = SeekAvailability.NA;
            if (parts.Length < 4)
            {
                return;
            }
            foreach (var field in parts[3].Split(';'))
            {
                var kv = field.Split(new[] { '=' }, 2);
                if (kv.Length != 2)
                {
                    continue;
                }
                switch (kv[0])
                {
                    case "DLNA.ORG_PN":
                        this.DlnaMediaFormat = ToMediaFormat(kv[1]);
                        break;
                    case "DLNA.ORG_OP":
                        this.TimeBasedSeekAvailability = kv[1].Length > 0 && kv[1][0] == '1' ? SeekAvailability.Available : SeekAvailability.NA;
                        break;
                    case "DLNA.ORG_FLAGS":
                        uint flags;
                        if (kv[1].Length >= 8 && uint.TryParse(kv[1].Substring(0, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out flags))
                        {
                            this.StartIncleasing = (flags & (1u << 27)) != 0;
                            this.EndIncleasing = (flags & (1u << 26)) != 0;
                        }
                        break;
                }
            }
        }

        private static DlnaMediaFormat ToMediaFormat(string pn)
        {
            switch (pn)
            {
                case "MPEG_TS_HD_NA_ISO": return DlnaMediaFormat.MPEG_TS_HD_NA_ISO;
                case "MPEG_TS_SD_NA_ISO": return DlnaMediaFormat.MPEG_TS_SD_NA_ISO;
                case "MPEG_TS_JP_T": return DlnaMediaFormat.MPEG_TS;
                case "MPEG1": return DlnaMediaFormat.MPEG1;
                case "MP3": return DlnaMediaFormat.MP3;
                case "AVC_TS_HD_24_AC3_ISO":
                case "AVC_TS_HD_50_AC3_ISO":
                case "AVC_TS_HD_60_AC3_ISO": return DlnaMediaFormat.AvcTsHdI;
                case "AVC_TS_MP_HD_AC3_ISO": return DlnaMediaFormat.AvcTsMpHdAc3Iso;
                case "AVC_TS_MP_SD_AC3_ISO": return DlnaMediaFormat.AvcTsSd30iAc3Iso;
                case "AVC_MP4_BL_CIF15_AAC": return DlnaMediaFormat.AvcMp4BlCif15Aac;
                case "AVC_TS_JP_AAC_T": return DlnaMediaFormat.Video_HDM_MPEG4_P10_TS;
                default:
                    DlnaMediaFormat named;
                    return Enum.TryParse(pn, out named) ? named : DlnaMediaFormat.Undefined;
            }
        }
    }
}
