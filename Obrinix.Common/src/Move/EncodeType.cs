namespace Obrinix.Common.Move
{
    /// <summary>
    /// エンコード種別
    /// </summary>
    public enum EncodeType
    {
        /// <summary>
        /// コーデック変換
        /// </summary>
        AvcTranscode,

        /// <summary>
        /// パススルー
        /// </summary>
        Through,

        /// <summary>
        /// モバイル向けにコーデック変換
        /// </summary>
        AvcTranscode_Mobile,

        /// <summary>
        /// H.264 (AVC) へのコーデック変換
        /// </summary>
        H264 = AvcTranscode,

        /// <summary>
        /// 速度優先の変換
        /// </summary>
        Faster = 3,

        /// <summary>
        /// 本編(メインストリーム)のまま
        /// </summary>
        MAIN = Through,

        /// <summary>
        /// 代替ストリーム(2Mbps)へ変換
        /// </summary>
        SURROGATE = 10,

        /// <summary>
        /// 可変ビットレートで変換
        /// </summary>
        VBR = 11,

        /// <summary>
        /// ディスク書き込みの標準変換
        /// </summary>
        UMF = 12,

        /// <summary>
        /// MPEG-2 へ変換
        /// </summary>
        MPEG2 = 13,
        /// <summary>
        /// TSで転送 (パススルー)
        /// </summary>
        Tp = Through,
        /// <summary>
        /// 自動 (変換しない、パススルーと同じ)
        /// </summary>
        Auto = Through,

        /// <summary>
        /// 画質優先の変換 (コーデック変換と同じ)
        /// </summary>
        Quality = AvcTranscode,

        /// <summary>
        /// 速度優先の変換 (Faster と同じ)
        /// </summary>
        Fast = Faster,

        /// <summary>
        /// AVC へのコーデック変換
        /// </summary>
        Avc = AvcTranscode,

        /// <summary>
        /// 元の画質のまま (パススルーと同じ)
        /// </summary>
        Origin = Through,

        /// <summary>
        /// 既定 (コーデック変換と同じ)
        /// </summary>
        Connected = AvcTranscode,

        /// <summary>
        /// 再エンコード (コーデック変換と同じ)
        /// </summary>
        Recode = AvcTranscode,

        /// <summary>
        /// 変換なし (パススルーと同じ)
        /// </summary>
        Uncompressed = Through,

        /// <summary>
        /// SeeQVault 向けのコーデック変換
        /// </summary>
        SeeQVault = AvcTranscode,

        /// <summary>
        /// 携帯機器向けのコーデック変換 (モバイル向けと同じ)
        /// </summary>
        Psp = AvcTranscode_Mobile,
        // Names of the HDD move (Obrinix.Presentation.HDDMovePlugin): HD keeps the recorded stream, SD and AVC re-encode, MOBILE
        // re-encodes for mobile use, AVC2 is the second AVC re-encoding of the export types.
        HD = Through,
        SD = AvcTranscode,
        MOBILE = AvcTranscode_Mobile,
        AVC = AvcTranscode,
        AVC2 = 14,
        // Names of the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin): mpeg2 and h264_Optimized re-encode as MPEG-2 and AVC, bd50i
        // keeps the 50i BD stream, BitRate re-encodes at a chosen bit rate.
        mpeg2 = MPEG2,
        h264_Optimized = AvcTranscode,
        bd50i = 15,
        BitRate = 16,
    }
}
