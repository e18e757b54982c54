namespace Obrinix.Presentation.ComDef
{
     /// <summary>
    /// RecordProperty 枚举
    /// </summary>
    public enum ObrinixRecordChangeProperty
    {
        /// <summary>
        /// Values are sequential, not flags, so each event reports exactly one property.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// 删除标志
        /// </summary>
        IsDeleted = 0x01,
        /// <summary>
        /// 新节目
        /// </summary>
        NewFlag = 0x02,
        /// <summary>
        /// 播放数
        /// </summary>
        PlayCount = 0x03,
        /// <summary>
        /// 加密标志
        /// </summary>
        ProtectFlag = 0x04,
        NEW_VALUE = NewFlag,
        PLAY_COUNT = PlayCount,
        PROTECT_FLAG = ProtectFlag,
    }
}
