/*
 * Builds SQL query text for an events table and its related extend, ldt_extend, content and
 * fresh_nomore_events tables; it runs no query itself. Query state lives in fields:
 * CreateChannelSQL, CreateWeekSQL or CreateLocateSQL, or the StartTime and EndTime properties,
 * fill the broadcast type, start, end, day count and channel, which GetSelectEventsSQL and
 * GetLocateItemSQL later read, so a Create call comes first. The other getters take their input as
 * arguments. WHERE clauses are assembled from Judg/Jude helpers, each returning a fragment and
 * sharing a ref bool that says whether the next fragment needs a leading " and ".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Text;
using Obrinix.Common;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ComDef
{
    public class SqlFactory
    {
        public enum QueryMode
        {
            /// <summary>
            /// 6chのクエリを行います。
            /// </summary>
            QueryChannel = 1,

            /// <summary>
            /// 8日？とかのクエリを行います
            /// </summary>
            QueryWeek = 2,

            /// <summary>
            /// 表から指定されたEITIDを持つアイテムのテーブル切り出しを行います。
            /// </summary>
            Queryselect = 4
        }

        PresentationLog log = new PresentationLog((Obrinix.Common.Utility.LoggerConfig)LOG_CONFIGURATION.SpecificCategory);

        //strbuildを更に文字列にしたやつ
        private string strSqlText = string.Empty;

        private int limitValue;

        /// <summary>
        /// 取得方法
        /// </summary>
        private BroadcastingType btypeValue;

        /// <summary>
        /// 開始
        /// </summary>
        private DateTime startTimeValue;

        /// <summary>
        /// 終了
        /// </summary>
        private DateTime endTimeValue;

        /// <summary>
        /// 何日分か
        /// </summary>
        private Int32 countDay;

        /// <summary>
        /// チャンネルID
        /// </summary>
        private int channelID;
        /// <summary>
        /// 制限数
        /// </summary>
        public int Limit
        {
            get
            {
                return limitValue;
            }
            set
            {
                limitValue = value;
            }
        }

        /// <summary>
        /// 取得方法
        /// </summary>
        public BroadcastingType BroadType
        {
            get
            {
                return btypeValue;
            }
            set
            {
                btypeValue = value;
            }
        }

        /// <summary>
        /// 開始
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return startTimeValue;
            }
            set
            {
                // Same field the Create methods set, so assigning here moves the window start of
                // the next generated query.
                startTimeValue = value;
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return endTimeValue;
            }
            set
            {
                endTimeValue = value;
            }
        }

        /// <summary>
        /// Leaves channelID untouched, so a channel set earlier by CreateWeekSQL or CreateLocateSQL
        /// on the same instance still filters GetSelectEventsSQL.
        /// </summary>
        public void CreateChannelSQL(BroadcastingType broadcasting, DateTime current, Int32 day = 1)
        {
            btypeValue = broadcasting;
            startTimeValue = current;
            countDay = day;
        }

        /// <summary>
        /// Sets every field GetSelectEventsSQL reads; the default of 8 makes its window span eight
        /// days from current.
        /// </summary>
        public void CreateWeekSQL(Int32 channelId, BroadcastingType broadcasting, DateTime current, Int32 day = 8)
        {
            channelID = channelId;
            btypeValue = broadcasting;
            startTimeValue = current;
            countDay = day;
        }

        /// <summary>
        /// Stores the service id in channelID for GetLocateItemSQL; broadcast type and day count
        /// keep their earlier values.
        /// </summary>
        public void CreateLocateSQL(Int32 serviceId, DateTime start, DateTime end)
        {
            channelID = serviceId;
            startTimeValue = start;
            endTimeValue = end;
        }

        /// <summary>
        /// 詳細情報取得SQLの取得
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public string GetDetailSql(EPGItem item)
        {
            string strsql = string.Empty;

            // BSLDTl items keep their details in ldt_extend keyed by Description_id; every other
            // type is looked up in extend by eit_id using item.Id.
            if (item.BroadcastingType != BroadcastingType.BSLDTl)
            {
                strsql = string.Format("select * from extend where eit_id == {0}", item.Id);
            }
            else
            {
                strsql = string.Format("select * from ldt_extend where description_ID == {0}", item.Description_id);
            }
            return strsql;
        }

        public string GetContentSQL(EPGItem item)
        {
            return string.Format("select * from content where eit_id == {0}", item.Id);
        }

        public string GetSelectEventsSQL()
        {
            log.Warning("GetSelectEventsSQL IN", this);
            // The left join keeps events with no fresh_nomore_events row, whose search_cond_flag
            // then comes back null; a row joins only when all four key columns agree.
            string strsql = "select events.*,fresh_nomore_events.search_cond_flag from events left join fresh_nomore_events on events.event_id=fresh_nomore_events.event_id and events.broadcasting_type=fresh_nomore_events.broadcasting_type and events.start_time=fresh_nomore_events.start_time and events.service_id=fresh_nomore_events.service_id where ";

            bool isand = false;
            // The date window always comes first and sets isand, so the text after "where " is
            // never empty and the later filters join with " and ".
            strsql += JudgDateTime(ref isand, startTimeValue, countDay);
            strsql += JudgBroadcast(ref isand, btypeValue);
            strsql += JudgChannel(ref isand, channelID);
            strsql += " order by broadcasting_type, service_id, start_time";
            log.Warning("GetSelectEventsSQL OUT", this);
            log.Warning(string.Format("GetSelectEventsSQL sql:{0}", strsql), this);
            return strsql;
        }

        public string GetselectTableSQL(EPGItem.Property tableName, ref List<EPGItem> list)
        {
            log.Warning("GetselectTableSQL OUT", this);
            bool beit = false;
            // Every table other than ldt_extend is filtered by eit_id; ldt_extend is filtered by
            // description_ID.
            if (tableName != EPGItem.Property.ldt_extend) {
                beit = true;
            }
            // GetSelectSQL returns text with a {0} slot for the table, filled here with the enum
            // member's name.
            string strsql = string.Format(GetSelectSQL(ref list, beit), tableName.ToString());

            log.Warning("GetselectTableSQL OUT", this);
            return strsql;
        }

		public string GetLocateItemSQL(string strsql)
        {
            log.Warning("GetLocateItemSQL IN", this);
            string strSql = "select * from events where ";

            bool isand = false;
            // With a channel, the text becomes "exact times and channel or near times and title";
            // since SQL binds AND tighter than OR, an exact match on the channel is returned
            // whatever its title.
            if(channelID != 0)
            {
            strSql += JudeStartTimeAndEndTime(ref isand, startTimeValue, endTimeValue);
            strSql += JudgChannel(ref isand, channelID);
            strSql += " or ";
            }
            strSql += JudeStartTimeAndEndTimeNoMinute(ref isand, startTimeValue, endTimeValue);
			// The parameter carries a title, cut to its first six characters for the LIKE match,
			// so "ABCDEFGH" becomes "ABCDEF"; an empty title adds no filter, and null throws on
			// Length.
			strSql += JudgKeyWordInTitle(ref isand,strsql.Length>6?strsql.Substring(0,6):strsql);
			strSql += " order by broadcasting_type, service_id, start_time";
            log.Warning("GetLocateItemSQL OUT", this);
            log.Warning(string.Format("GetLocateItemSQL sql:{0}", strSql), this);
            return strSql;
        }

        public string GetPFItemSQL(BroadcastingType bct, int serviceID,DateTime now)
        {
            log.Warning("GetPFItemSQL IN", this);
            string strSql = "select * from events where ";

            bool isand = false;
            // Selects events on the air at now with strict bounds, so one starting exactly at now
            // is not matched; type and service filters apply only when JudgBroadcast and
            // JudgChannel emit them.
            strSql += JudgNowTime(ref isand, now);
            strSql += JudgBroadcast(ref isand, bct);
            strSql += JudgChannel(ref isand, serviceID);
            log.Warning("GetPFItemSQL OUT", this);
            return strSql;
        }
        public string GetWordInEvents(string word, List<Channel> flist,
                                      SearchCondition term,  Dictionary<Obrinix.Common.BroadcastingType, List<Obrinix.Presentation.ComDef.ChannelItem>> allowChannellist)
        {

            log.Warning("GetWordInEvents IN", this);
            // Counts events overlapping the eight days from term.timelimite whose name, text, or
            // extended item text or description is LIKE '%word%' after GetEqualityString;
            // broadcasting type 4 takes extended text from ldt_extend by description_id and
            // service_id, the others from extend by eit_id.
            string strsql = string.Format(@"SELECT count( * )
  FROM events
 WHERE end_time > datetime( '{1}' )
        and start_time < datetime( '{2}' )
        and 
        (short_event_name_fw LIKE '%{0}%' 
            OR
        short_event_text_fw LIKE '%{0}%' 
            OR
            (broadcasting_type != 4 
                and
                eit_id IN (SELECT eit_id FROM extend 
                        WHERE extended_event_item_text_fw LIKE '%{0}%' 
                              OR
                              extended_event_item_description_fw LIKE '%{0}%' 
                        )
            )
            OR
            (broadcasting_type == 4 
                and 
            description_id IN (SELECT description_id FROM ldt_extend
                               WHERE (extended_event_item_text_fw LIKE '%{0}%' 
                                        OR
                                      extended_event_item_description_fw LIKE '%{0}%')
                                AND
                                events.service_id = ldt_extend.service_id 
                                AND
                                events.description_id = ldt_extend.description_id
                                )
            )
", OBRINIXTool.GetEqualityString(word), OBRINIXTool.DateTimeToString(term.timelimite), OBRINIXTool.DateTimeToString(term.timelimite.AddDays(8)));

            // Each listed channel is an alternative to the keyword match: service ids 101 and 102
            // give strlist "101", ",", "102" and the text "OR service_id IN (101,102) ".
            if (flist.Count > 0)
            {
                List<String> strlist = new List<String>();
                foreach (Channel bc in flist)
                {
                    if (strlist.Count > 0) strlist.Add(",");
                    strlist.Add(bc.serviceId.ToString());
                }
                string strsublist = string.Empty;
                foreach (String bstr in strlist)
                {
                    strsublist += bstr;
                }
                strsql += string.Format("OR service_id IN ({0}) ", strsublist);
            }

            {
                // GetGener maps the word to genre pairs; a Value of -1 matches on level 1 only,
                // any other value on both levels.
                List<KeyValuePair<long, long>> keyList = OBRINIXTool.GetGener(word);
                if (keyList != null && keyList.Count > 0)
                {
                    List<string> strlist = new List<string>();
                    foreach (var key in keyList)
                    {
                        // Pairs (2,-1) and (5,3) give "content_nibble_level_1 = 2 or
                        // (content_nibble_level_1 = 5 AND content_nibble_level_2 = 3)".
                        if (strlist.Count > 0)
                            strlist.Add(" or ");

                        if (key.Value == -1)
                        {
                            strlist.Add(string.Format("content_nibble_level_1 = {0}", key.Key));
                        }
                        else
                        {
                            strlist.Add(string.Format("(content_nibble_level_1 = {0} AND content_nibble_level_2 = {1})", key.Key, key.Value));

                        }
                    }

                    // Events whose eit_id appears in content with a matching genre also count; the
                    // subquery's parenthesis closes right after the genre list.
                    strsql += @"OR
                        eit_id IN ( 
                            SELECT eit_id
                                FROM content
                            WHERE ";

                    foreach (var text in strlist)
                    {
                        strsql += text;
                    }
                    strsql += ")";
                }
                // Closes the keyword group opened in the template after the channel and genre
                // alternatives have joined it, so the time limits apply to all of them.
                strsql += ")";
            }

            {
                // The allowed channels are ANDed onto the whole query as one group of "(type and
                // service_id in (...))" terms joined by or; a null dictionary applies no channel
                // limit.
                if (allowChannellist != null)
                {
                    StringBuilder channelids = new StringBuilder();
                    channelids.Append("and (");
                    foreach (var type in allowChannellist)
                    {
                        // KeyValuePair equality compares key and value, and dictionary keys are
                        // unique, so only the first entry skips the " or " separator.
                        if (!allowChannellist.First().Equals(type))
                        {
                            channelids.Append(" or ");
                        } 
                        channelids.Append(String.Format(" ( broadcasting_type = {0} and service_id in (", (int)type.Key));

                        foreach (ChannelItem cte in type.Value)
                        {
                            // A comma goes before every item except the one at index 0, giving "in
                            // (a, b, c)".
                            if (type.Value.IndexOf(cte) != 0)
                                channelids.Append(", ");

                            channelids.Append(cte.channel.serviceId);
                        }
                        channelids.Append("))");

                    }
                    channelids.Append(")");
                    strsql += channelids.ToString();
                }
            }
            log.Warning("GetWordInEvents OUT", this);
            log.Warning(string.Format("GetWordInEvents sql:{0}", strsql), this);
            return strsql;
        }

        //質問用メソッド

        public string GetSelectWordInEvents(string keyword, DateTime now, Int32 iday = 8, BroadcastingType bct = BroadcastingType.Unknown)
        {
            log.Warning("GetSelectEventsSQL IN", this);
            string strsql = "select * from events where ";

            bool isand = false;
            // The date window comes first and sets isand; with the default Unknown type no
            // broadcast filter is added, and an empty keyword adds no keyword filter.
            strsql += JudgDateTime(ref isand, now, iday);
            strsql += JudgBroadcast(ref isand, bct);
            strsql += JudgKeyWord(ref isand, keyword);
            strsql += " order by broadcasting_type, service_id, start_time";
            log.Warning("GetSelectEventsSQL OUT", this);
            log.Warning(string.Format("GetSelectEventsSQL sql:{0}", strsql), this);
            return strsql;
        }

        private string JudgKeyWord(ref Boolean isAnd, string keyword)
        {
            string strsql = string.Empty;

            // Only a non-empty keyword adds a filter, and it goes through GetChangeString before
            // being placed in the LIKE patterns.
            if (keyword != string.Empty)
            {
                if (isAnd)
                {
                    strsql += " and ";
                }
                strsql += string.Format("(short_event_name like '%{0}%' or short_event_text like '%{0}%')", OBRINIXTool.GetChangeString(keyword));
            }
            return strsql;
        }

		private string JudgKeyWordInTitle(ref Boolean isAnd, string keyword)
		{
			string strsql = string.Empty;

			if (keyword != string.Empty)
			{
				if (isAnd)
				{
					strsql += " and ";
				}
				strsql += string.Format("(short_event_name like '%{0}%' )", OBRINIXTool.GetChangeString(keyword));
			}
			return strsql;
		}

        /// <summary>
        /// Picks events that overlap the window from start to iday days later: with iday 1, an
        /// event ending after start and starting before start plus one day qualifies. Sets isAnd
        /// unconditionally because its fragment is never empty.
        /// </summary>
        private string JudgDateTime(ref Boolean isAnd, DateTime start, Int32 iday)
        {
            isAnd = true;

            string stime = OBRINIXTool.DateTimeToString(start);

             return string.Format("datetime('{0}') < end_time and datetime('{1}','+{2} day') > events.start_time", stime, stime, iday);
        }

        private string JudgBroadcast(ref Boolean isAnd, BroadcastingType bct)
        {
            string strsql = string.Empty;
            // Only these five types produce a filter, written as the enum's integer value; any
            // other type, such as Unknown, adds nothing and leaves isAnd unchanged.
            if (BroadcastingType.GRDTl == bct ||BroadcastingType.BSLDTl == bct||
				BroadcastingType.ThirdPartyTl == bct||BroadcastingType.UHFDTl == bct||
				BroadcastingType.CSTl == bct)
            {
                if (isAnd)
                {
                    strsql += " and ";
                }
                strsql += string.Format("events.broadcasting_type = {0}", Convert.ToInt32(bct));
                isAnd = true;
            }
            return strsql;
        }

        private string JudgChannel(ref Boolean isAnd, Int32 channelid)
        {
            string strsql = string.Empty;
            // A channel id of 0 means no channel filter; this helper never sets isAnd, and each
            // caller places it after a date helper that already has.
            if (channelid != 0)
            {
                if (isAnd)
                {
                    strsql += " and ";
                }
                strsql += string.Format("events.service_id = {0}", channelid);
            }
            return strsql;
        }

        private string JudeStartTimeAndEndTime(ref Boolean isAnd, DateTime start, DateTime end)
        {
            isAnd = true;

            string stime = OBRINIXTool.DateTimeToString(start);
            string etime = OBRINIXTool.DateTimeToString(end);

            // Requires exact equality of both start and end, unlike the range form in
            // JudeStartTimeAndEndTimeNoMinute.
            return string.Format("start_time = datetime('{0}') and datetime('{1}') = end_time ", stime, etime);
        }

        private string JudeStartTimeAndEndTimeNoMinute(ref Boolean isAnd, DateTime start, DateTime end)
        {
            isAnd = true;

			// Each time is rendered twice by DateTimeToStringNoSecond, with flag true and false;
			// start_time must lie between the two renderings of start, end_time between those of
			// end.
			var stimeLimUp = OBRINIXTool.DateTimeToStringNoSecond(start, true);
			var stimeLimLow = OBRINIXTool.DateTimeToStringNoSecond(start, false);

			var etimeLimUp = OBRINIXTool.DateTimeToStringNoSecond(end, true);
			var etimeLimLow = OBRINIXTool.DateTimeToStringNoSecond(end, false);

            // The fragment has no leading " and ", so GetLocateItemSQL can place it right after
            // its " or ".
            var strsql = string.Format(@"start_time >= datetime('{0}') and start_time <= datetime('{1}') and datetime('{2}') <= end_time and datetime('{3}') >= end_time ",
                           stimeLimUp, stimeLimLow, etimeLimUp, etimeLimLow);

            return strsql;
        }

        private string JudgNowTime(ref Boolean isAnd, DateTime start)
        {
            isAnd = true;
            string stime = OBRINIXTool.DateTimeToString(start);

            return string.Format("start_time < datetime('{0}') and datetime('{0}') < end_time ", stime);
        }
        private string GetSelectSQL(ref List<EPGItem> list, Boolean beit)
        {
            string strsql;
            if (beit)
            {
                // The {0} is left for the caller to fill with the table name.
                strsql = "select * from {0} where eit_id in (";
            }
            else
            {
                strsql = "select * from {0} where  description_ID in (";
            }
            Boolean isid = false;
            StringBuilder strb = new StringBuilder();
            strb.Append(strsql);
            foreach (EPGItem item in list)
            {
                if (beit)
                {
                    // Ids of zero or below are skipped through continue, which also skips their
                    // comma: ids 5, 0, 7 build "5,7," and, after trimming, "in (5,7);".
                    if (item.Id > 0L)
                    {
                        strb.Append(item.Id);
                        if (!isid)
                            isid = true;
                    }
                    else
                        continue;
                }
                else
                {
                    if (item.Description_id > 0L)
                    {
                        strb.Append(item.Description_id);
                        if (!isid)
                            isid = true;
                    }
                    else
                        continue;
                }
                strb.Append(",");
            }
            strsql = strb.ToString();
            strsql = strsql.TrimEnd(new char[] { ',' });
            // When no id qualified, "in (0)" keeps the statement valid instead of leaving an empty
            // list.
            if (!isid)
                strsql += "0";
            // strsql is passed as an argument, not as the format, so its {0} table slot survives
            // for GetselectTableSQL to fill.
            strsql = string.Format("{0});", strsql);
            strSqlText = strsql;
            return strsql;
        }  
    }
}
