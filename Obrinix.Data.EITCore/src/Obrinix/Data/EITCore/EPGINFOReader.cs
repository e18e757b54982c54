/*
 * Wraps a SQLiteCommand and its data reader and gives their rows out through the IEPGINFOReader
 * calls. Read advances one row. GetPropertyValue and the index getters then read that row, and
 * Destroy releases the reader and the command. The static constructor builds, once, a table from
 * each DBProperty to a column name and a text flag. GetPropertyValue looks that name up in the
 * result's columns, ignoring case. A reader made with the parameterless constructor has no result,
 * so Read always fails on it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Obrinix.Common;
using Obrinix.Data.ObrinixDBWrapper;

namespace Obrinix.Data.EITCore
{
    /// <summary>
    /// Reader over one query result of EPGDBManager.ExecuteQuery. Whole numbers come back as
    /// long and texts as string. GetPropertyValue finds the property's column by name in the
    /// current row; a column the query did not select, or a NULL, gives -1 for numbers and an
    /// empty string for texts.
    /// </summary>
    public class EPGINFOReader : IEPGINFOReader
    {
        /// <summary>
        /// Column of each property and whether it holds text.
        /// </summary>
        static readonly Dictionary<DBProperty, KeyValuePair<string, bool>> Columns = new Dictionary<DBProperty, KeyValuePair<string, bool>>();

        /// <summary>
        /// A later Map of the same property overwrites the earlier one. Several properties share a
        /// column name, such as eit_id, and a join that selects it twice yields the first one.
        /// </summary>
        static void Map(DBProperty p, string column, bool text = false)
        {
            Columns[p] = new KeyValuePair<string, bool>(column, text);
        }

        static EPGINFOReader()
        {
            Map(DBProperty.EVENTS_EIT_ID, "eit_id");
            Map(DBProperty.EVENTS_BROADCASTING_TYPE, "broadcasting_type");
            Map(DBProperty.EVENTS_SERVICE_ID, "service_id");
            Map(DBProperty.EVENTS_SECTION_NUMBER, "section_number");
            Map(DBProperty.EVENTS_EVENT_ID, "event_id");
            Map(DBProperty.EVENTS_DESCRIPTION_ID, "description_id");
            Map(DBProperty.EVENTS_CONFLICT_COUNTER, "conflict_counter");
            Map(DBProperty.EVENTS_START_TIME, "start_time", true);
            Map(DBProperty.EVENTS_END_TIME, "end_time", true);
            Map(DBProperty.EVENTS_DURATION, "duration");
            Map(DBProperty.EVENTS_FREE_CA_MODE, "free_ca_mode");
            Map(DBProperty.EVENTS_DIGITAL_COPY_CONTROL_COPY_CONTROL_TYPE, "digital_copy_control_copy_control_type");
            Map(DBProperty.EVENTS_SHORT_EVENT_NAME, "short_event_name", true);
            Map(DBProperty.EVENTS_SHORT_EVENT_TEXT, "short_event_text", true);
            Map(DBProperty.EVENTS_VIDEO_COMPONENT_TYPE, "video_component_type");
            Map(DBProperty.EVENTS_PARENTAL_RATING, "parental_rating");
            Map(DBProperty.EVENTS_DATA_COMPONENT_ID, "data_component_id");
            Map(DBProperty.EXTEND_EIT_ID, "eit_id");
            Map(DBProperty.EXTEND_EXTENDED_EVENT_ITEM_DESCRIPTION, "extended_event_item_description", true);
            Map(DBProperty.EXTEND_EXTENDED_EVENT_ITEM_TEXT, "extended_event_item_text", true);
            Map(DBProperty.CONTENT_EIT_ID, "eit_id");
            Map(DBProperty.CONTENT_CONTENT_NIBBLE_LEVEL_1, "content_nibble_level_1");
            Map(DBProperty.CONTENT_CONTENT_NIBBLE_LEVEL_2, "content_nibble_level_2");
            Map(DBProperty.AUDIO_EIT_ID, "eit_id");
            Map(DBProperty.AUDIO_AUDIO_COMPONENT_TYPE, "audio_component_type");
            Map(DBProperty.AUDIO_AUDIO_MAIN_COMPONENT_FLAG, "audio_main_component_flag");
            Map(DBProperty.AUDIO_AUDIO_SAMPLING_RATE, "audio_sampling_rate");
            Map(DBProperty.AUDIO_ADUIO_ISO_639_LANGUAGE_CODE, "iso_639_language_code", true);
            Map(DBProperty.SERIES_EIT_ID, "eit_id");
            Map(DBProperty.SERIES_SERIES_ID, "series_id");
            Map(DBProperty.SERIES_REPEATE_LABEL, "repeate_label");
            Map(DBProperty.SERIES_PROGRAM_PATTERN, "program_pattern");
            Map(DBProperty.SERIES_EXPIRE_DATE_VALID_FLAG, "expire_date_valid_flag");
            Map(DBProperty.SERIES_EXPIRE_DATE_YEAR, "expire_date_year");
            Map(DBProperty.SERIES_EPISODE_NUMBER, "episode_number");
            Map(DBProperty.SERIES_LAST_EPISODE, "last_episode");
            Map(DBProperty.SERIES_SERIES_NAME, "series_name", true);
            Map(DBProperty.LINKED_DESCS_LDT_ID, "ldt_id");
            Map(DBProperty.LINKED_DESCS_BROADCASTING_TYPE, "broadcasting_type");
            Map(DBProperty.LINKED_DESCS_SERVICE_ID, "service_id");
            Map(DBProperty.LINKED_DESCS_ISERT_TIME, "isert_time", true);
            Map(DBProperty.LINKED_DESCS_DESCRIPTION_ID, "description_id");
            Map(DBProperty.LINKED_DESCS_CONFLICT_FLAG, "conflict_flag");
            Map(DBProperty.LINKED_DESCS_TRANSPORT_STREAM_ID, "transport_stream_id");
            Map(DBProperty.LINKED_DESCS_ORIGINAL_NETWORK_ID, "original_network_id");
            Map(DBProperty.LINKED_DESCS_SHORT_EVENT_NAME, "short_event_name", true);
            Map(DBProperty.LINKED_DESCS_SHORT_EVENT_TEXT, "short_event_text", true);
            Map(DBProperty.LDT_EXTENDED_LDT_ID, "ldt_id");
            Map(DBProperty.LDT_EXTENDED_DESCRIPTION_ID, "description_id");
            Map(DBProperty.LDT_EXTENDED_EXTENDED_EVENT_ITEM_DESCRIPTION, "extended_event_item_description", true);
            Map(DBProperty.LDT_EXTENDED_EXTENDED_EVENT_ITEM_TEXT, "extended_event_item_text", true);
            Map(DBProperty.LDT_EXTENDED_SERVICE_ID, "service_id");
            Map(DBProperty.EVENTS_SHORT_EVENT_NAME_FW, "short_event_name_fw", true);
            Map(DBProperty.EVENTS_SHORT_EVENT_TEXT_FW, "short_event_text_fw", true);
            Map(DBProperty.EXTEND_EXTENDED_EVENT_ITEM_DESCRIPTION_FW, "extended_event_item_description_fw", true);
            Map(DBProperty.EXTEND_EXTENDED_EVENT_ITEM_TEXT_FW, "extended_event_item_text_fw", true);
            Map(DBProperty.LDT_EXTENDED_EXTENDED_EVENT_ITEM_DESCRIPTION_FW, "extended_event_item_description_fw", true);
            Map(DBProperty.LDT_EXTENDED_EXTENDED_EVENT_ITEM_TEXT_FW, "extended_event_item_text_fw", true);
            // Reads the flag column of fresh_nomore_events.
            Map(DBProperty.IS_VIEWED_BEFORE, "search_cond_flag");
        }

        SQLiteCommand command;
        SQLiteDataReader reader;
        /// <summary>
        /// True only after a Read that found a row; the value getters refuse to work without it.
        /// </summary>
        bool hasRow;

        public EPGINFOReader()
        {
        }

        internal EPGINFOReader(SQLiteCommand command, SQLiteDataReader reader)
        {
            this.command = command;
            this.reader = reader;
        }

        public unsafe CStatement* m_pStatement { get; set; }

        public ERRORCODE Read()
        {
            // Fails with no reader and after the last row, and also clears hasRow so no getter
            // reads a stale row.
            hasRow = reader != null && reader.Read();
            return hasRow ? ERRORCODE.ERR_SUCCESS : ERRORCODE.ERR_FAILURE;
        }

        public ERRORCODE GetPropertyValue(DBProperty en_pro, out object proInfo)
        {
            proInfo = null;
            if (!hasRow)
            {
                return ERRORCODE.ERR_FAILURE;
            }
            // Ignores column names and reads column 0 as a long, so SELECT COUNT(*) with any alias
            // works.
            if (en_pro == DBProperty.SECLECT_COUNT)
            {
                // a count query has its count in the first column
                proInfo = Convert.ToInt64(reader.GetValue(0));
                return ERRORCODE.ERR_SUCCESS;
            }
            KeyValuePair<string, bool> column;
            if (!Columns.TryGetValue(en_pro, out column))
            {
                return ERRORCODE.ERR_FAILURE;
            }
            // The name is searched on each call. A column the query did not select gives -1, and
            // its value is treated like NULL.
            int index = Ordinal(column.Key);
            object value = index < 0 ? null : reader.GetValue(index);
            if (value == null || value is DBNull)
            {
                // Example: a NULL parental_rating gives -1L, and a NULL short_event_name gives an
                // empty string.
                proInfo = column.Value ? (object)string.Empty : (object)-1L;
            }
            else
            {
                // Values pass through Convert, so an integer stored in a text-flagged column comes
                // back as its decimal string.
                proInfo = column.Value ? (object)Convert.ToString(value) : (object)Convert.ToInt64(value);
            }
            return ERRORCODE.ERR_SUCCESS;
        }

        /// <summary>
        /// Compares the result's own column names, so an aliased column such as "start_time AS s"
        /// is not found under its property.
        /// </summary>
        int Ordinal(string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Disposes the reader before its command. Calling it again does nothing, and afterwards
        /// Read fails.
        /// </summary>
        public void Destroy()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            if (command != null)
            {
                command.Dispose();
                command = null;
            }
            hasRow = false;
        }

        /// <summary>
        /// Needs only the reader, not a row, so it works before the first Read.
        /// </summary>
        public ERRORCODE GetColumnCount(ref ValueType nCount)
        {
            if (reader == null)
            {
                return ERRORCODE.ERR_FAILURE;
            }
            nCount = reader.FieldCount;
            return ERRORCODE.ERR_SUCCESS;
        }

        public ERRORCODE GetFieldByIndex(int iIndex, ref string strValue)
        {
            if (!hasRow || iIndex < 0 || iIndex >= reader.FieldCount)
            {
                return ERRORCODE.ERR_FAILURE;
            }
            // A NULL gives a null string with success; the integer overload below fails on NULL
            // instead.
            strValue = reader.IsDBNull(iIndex) ? null : Convert.ToString(reader.GetValue(iIndex));
            return ERRORCODE.ERR_SUCCESS;
        }

        public ERRORCODE GetFieldByIndex(int iIndex, ref ValueType intValue)
        {
            if (!hasRow || iIndex < 0 || iIndex >= reader.FieldCount || reader.IsDBNull(iIndex))
            {
                return ERRORCODE.ERR_FAILURE;
            }
            intValue = Convert.ToInt64(reader.GetValue(iIndex));
            return ERRORCODE.ERR_SUCCESS;
        }

        public ERRORCODE GetColumnNameByIndex(int iIndex, ref string wchColName)
        {
            if (reader == null || iIndex < 0 || iIndex >= reader.FieldCount)
            {
                return ERRORCODE.ERR_FAILURE;
            }
            wchColName = reader.GetName(iIndex);
            return ERRORCODE.ERR_SUCCESS;
        }

        /// <summary>
        /// The type is taken from the current row's value, not from a declared column type, so the
        /// same column can report DT_NULL in one row and DT_INTEGER in the next.
        /// </summary>
        public ERRORCODE GetColumnTypeByIndex(int iIndex, ref Enum dt)
        {
            if (!hasRow || iIndex < 0 || iIndex >= reader.FieldCount)
            {
                return ERRORCODE.ERR_FAILURE;
            }
            object value = reader.GetValue(iIndex);
            if (value is DBNull)
            {
                dt = DBDataType.DT_NULL;
            }
            else if (value is long || value is int || value is short || value is byte || value is bool)
            {
                dt = DBDataType.DT_INTEGER;
            }
            else if (value is double || value is float || value is decimal)
            {
                dt = DBDataType.DT_FLOAT;
            }
            else if (value is byte[])
            {
                dt = DBDataType.DT_BLOB;
            }
            else if (value is string)
            {
                dt = DBDataType.DT_TEXT;
            }
            else
            {
                dt = DBDataType.DT_UNKNOWN;
            }
            return ERRORCODE.ERR_SUCCESS;
        }
    }
}
