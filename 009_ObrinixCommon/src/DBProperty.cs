namespace Obrinix.Common
{
    /// <summary>
    /// Members are numbered in order from zero with no explicit values, so inserting or reordering
    /// a member shifts every later value; append new members at the end.
    /// </summary>
    public enum DBProperty
    {
        /// <summary>
        /// Prefixes group columns by table: EVENTS, EXTEND, CONTENT, AUDIO, SERIES, LINKED_DESCS
        /// and LDT_EXTENDED, with EIT_ID or LDT_ID as the shared key column.
        /// </summary>
        EVENTS_EIT_ID,
        EVENTS_BROADCASTING_TYPE,
        EVENTS_SERVICE_ID,
        EVENTS_SECTION_NUMBER,
        EVENTS_EVENT_ID,
        EVENTS_DESCRIPTION_ID,
        EVENTS_CONFLICT_COUNTER,
        EVENTS_START_TIME,
        EVENTS_END_TIME,
        EVENTS_DURATION,
        EVENTS_FREE_CA_MODE,
        EVENTS_DIGITAL_COPY_CONTROL_COPY_CONTROL_TYPE,
        EVENTS_SHORT_EVENT_NAME,
        EVENTS_SHORT_EVENT_TEXT,
        EVENTS_VIDEO_COMPONENT_TYPE,
        EVENTS_PARENTAL_RATING,
        EVENTS_DATA_COMPONENT_ID,
        EXTEND_EIT_ID,
        EXTEND_EXTENDED_EVENT_ITEM_DESCRIPTION,
        EXTEND_EXTENDED_EVENT_ITEM_TEXT,
        CONTENT_EIT_ID,
        CONTENT_CONTENT_NIBBLE_LEVEL_1,
        CONTENT_CONTENT_NIBBLE_LEVEL_2,
        AUDIO_EIT_ID,
        AUDIO_AUDIO_COMPONENT_TYPE,
        AUDIO_AUDIO_MAIN_COMPONENT_FLAG,
        AUDIO_AUDIO_SAMPLING_RATE,
        AUDIO_ADUIO_ISO_639_LANGUAGE_CODE,
        SERIES_EIT_ID,
        SERIES_SERIES_ID,
        SERIES_REPEATE_LABEL,
        SERIES_PROGRAM_PATTERN,
        SERIES_EXPIRE_DATE_VALID_FLAG,
        SERIES_EXPIRE_DATE_YEAR,
        SERIES_EPISODE_NUMBER,
        SERIES_LAST_EPISODE,
        SERIES_SERIES_NAME,
        LINKED_DESCS_LDT_ID,
        LINKED_DESCS_BROADCASTING_TYPE,
        LINKED_DESCS_SERVICE_ID,
        LINKED_DESCS_ISERT_TIME,
        LINKED_DESCS_DESCRIPTION_ID,
        LINKED_DESCS_CONFLICT_FLAG,
        LINKED_DESCS_TRANSPORT_STREAM_ID,
        LINKED_DESCS_ORIGINAL_NETWORK_ID,
        LINKED_DESCS_SHORT_EVENT_NAME,
        LINKED_DESCS_SHORT_EVENT_TEXT,
        LDT_EXTENDED_LDT_ID,
        LDT_EXTENDED_DESCRIPTION_ID,
        LDT_EXTENDED_EXTENDED_EVENT_ITEM_DESCRIPTION,
        LDT_EXTENDED_EXTENDED_EVENT_ITEM_TEXT,
        LDT_EXTENDED_SERVICE_ID,
        /// <summary>
        /// Not tied to one table; it sits between the column groups, so its numeric value depends
        /// on every member above it.
        /// </summary>
        SECLECT_COUNT,
        /// <summary>
        /// The _FW members are extra variants of the name and text columns, added after the
        /// original set so existing values stay unchanged.
        /// </summary>
        EVENTS_SHORT_EVENT_NAME_FW,
        EVENTS_SHORT_EVENT_TEXT_FW,
        EXTEND_EXTENDED_EVENT_ITEM_DESCRIPTION_FW,
        EXTEND_EXTENDED_EVENT_ITEM_TEXT_FW,
        LDT_EXTENDED_EXTENDED_EVENT_ITEM_DESCRIPTION_FW,
        LDT_EXTENDED_EXTENDED_EVENT_ITEM_TEXT_FW,
        IS_VIEWED_BEFORE
    }
}
