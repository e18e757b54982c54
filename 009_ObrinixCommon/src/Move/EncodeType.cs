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
        /// TSで転送 (パススルー)
        /// </summary>
        Tp = Through
    }
}
