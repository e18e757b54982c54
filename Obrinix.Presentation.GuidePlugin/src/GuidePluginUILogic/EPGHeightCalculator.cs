/*
 * Lays out EPG programme items as proportional blocks for a guide grid. The single-list Calculate
 * splits one channel's time-sorted programmes into broadcast days that run from 05:00 to the next
 * 05:00, giving each block an OriginalTop and OriginalHeight as a fraction of 86400 seconds and
 * filling gaps with EPGUIItem blocks whose EpgItem is null. The nested-list Calculate builds one
 * column per channel over a window from the start of the current hour to midnight eight days
 * later, using the same kind of gap fillers and fractions of that window. Both treat a slot whose
 * end lies exactly two seconds before its start as having an open end, and settle it when the next
 * programme or the end of the input arrives. PickUpCurrentItems separately picks the running and
 * following programme of each service, and the test methods feed both Calculate overloads from CSV
 * files through the Jet OLE DB text driver.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    /// <summary>
    /// Holds no instance fields; every method works only on its arguments and the constant below.
    /// </summary>
    public class EPGHeightCalculator
    {
        /// <summary>
        /// Type of the appendUIItem lambda in the single-list Calculate: it takes one block and
        /// returns nothing.
        /// </summary>
        private delegate void DelegatorEPGUIItemToVoid(EPGUIItem item);

        #region 对外接口
        /// <summary>
        /// 从一组EPGItem中摘出时间正在进行中的EPGItem
        /// </summary>
        /// <param name="list"></param>
        /// <param name="currentTime"></param>
        /// <returns></returns>
        public List<EPGItem> PickUpCurrentItems(List<EPGItem> list, DateTime currentTime)
        {
            // Result holds, for each run of one service, the programme running at currentTime
            // followed by the very next list element when that element has the same ServiceId.
            List<EPGItem> ret = new List<EPGItem>();
            // Set right after a running programme is added, so that the next element is judged
            // only as its successor.
            bool currentAdded = false;
            for (int i = 0; i < list.Count; i++)
            {
                // The element right after a picked programme is taken only if it shares the
                // ServiceId; either way the flag is cleared, and this element is not itself tested
                // against currentTime.
                if (currentAdded)
                {
                    if (ret.Last().ServiceId == list[i].ServiceId)
                    {
                        ret.Add(list[i]);
                    }
                    currentAdded = false;
                }
                else  if (ret.Count > 0 && ret.Last().ServiceId != list[i].ServiceId || ret.Count == 0)
                {
                    // Both bounds are inclusive: a programme ending exactly at currentTime and the
                    // one starting then both match, and whichever comes first in the list is
                    // taken.
                    if (list[i].StartDate <= currentTime && list[i].EndDate >= currentTime)
                    {
                        ret.Add(list[i]);
                        currentAdded = true;
                    }

                }
            }
            return ret;
        }
        #endregion
        #region 私有函数定义
        /// <summary>
        /// Returns the 05:00 that opens the broadcast day containing from; e.g. 03:30 on day 12
        /// gives 05:00 on day 11, while 07:00 or exactly 05:00 on day 12 gives 05:00 on day 12.
        /// </summary>
        private DateTime CookupZeroTime(DateTime from)
        {
            var ret = new DateTime(from.Year, from.Month, from.Day, 5, 0, 0);
            if (from.Hour < 5)
            {
                ret = ret.AddDays(-1);
            }
            return ret;
        }
        /// <summary>
        /// Day of month of the broadcast day, used as a day column's DateOrServiceId; times before
        /// 05:00 count toward the previous calendar day, so 04:59 on the 1st yields the last day of
        /// the previous month.
        /// </summary>
        private int GetProperDay(DateTime from)
        {
            if (from.Hour < 5)
            {
                return from.AddDays(-1).Day;
            }
            else
            {
                return from.Day;
            }
        }
        #endregion
        #region 节目表总，单频道节目，单天节目等数据结构中的元素并没有实际增减，只是用新值更改原有元素的值
        #region 横向一天EPG信息表，输入list时间按从小到大排序，处理有覆盖时间的异常数据
            //<1> 哪怕日期是同一天，从05:00算作一天
        public List<EPGUIItem> Calculate(List<EPGItem> list)
        {
            // Each element is one broadcast day: StartTime is its 05:00, DateOrServiceId its day
            // of month, and SubUIItems its programme and filler blocks in time order, with
            // OriginalTop and OriginalHeight as fractions of 86400 seconds.
            var resultList = new List<EPGUIItem>();
            // Places one block into the last day and, when it runs past that day's closing 05:00,
            // clips it there and opens one further day per boundary crossed; callers must make
            // sure a last day exists.
            DelegatorEPGUIItemToVoid appendUIItem = (EPGUIItem thisItem) =>
            {
                // Broadcast-day starts of the block's start and end; equal values mean the block
                // stays within one day.
                var zeroTimeOfIndexDay = CookupZeroTime(thisItem.StartTime);
                var zeroTimeOfTheEndDay = CookupZeroTime(thisItem.EndTime);

                resultList.Last().SubUIItems.Add((EPGUIItem)thisItem.Clone());
                resultList.Last().SubUIItems.Last().Use(p =>
                {
                    // Top is measured from the block's own day start, e.g. a start at 06:30 gives
                    // 5400 / 86400 = 0.0625.
                    p.OriginalTop = (p.StartTime - zeroTimeOfIndexDay).TotalSeconds / 86400;
                });
                // zeroTimeOfIndexDay can exceed zeroTimeOfTheEndDay only when the end precedes the
                // start, so the open-end marker always takes this branch with a height of -2 /
                // 86400 until the main loop settles it.
                if (zeroTimeOfIndexDay >= zeroTimeOfTheEndDay)
                {
                    //大于5点准确的某一天，节目结束时间准确
                    resultList.Last().SubUIItems.Last().OriginalHeight = (thisItem.EndTime - thisItem.StartTime).TotalSeconds / 86400;
                }
                else
                {
                    //大于5点准确的某一天，节目结束时间跨天
                    resultList.Last().SubUIItems.Last().Use(p =>
                    {
                        // Crossing block: only the part up to the closing 05:00 of the start day
                        // stays in this day.
                        p.OriginalHeight = 1 - p.OriginalTop;
                        p.EndTime = zeroTimeOfIndexDay.AddDays(1);
                        // A remnant under one minute is not shown as a programme: if the block
                        // before it is already a filler, the remnant is removed and that filler
                        // stretched to 05:00; otherwise the remnant itself becomes a filler by
                        // losing its EpgItem.
                        if ((p.EndTime - p.StartTime).TotalSeconds < 60)
                        {
                            resultList.Last().SubUIItems.Use(items =>
                            {
                                if (items.Count > 1 && items[items.Count - 2].EpgItem == null)
                                {
                                    items.RemoveAt(items.Count - 1);
                                }
                                else
                                {
                                    p.EpgItem = null;
                                }
                                // items.Last() is now either the stretched filler or the demoted
                                // remnant, and both end at the closing 05:00.
                                items.Last().EndTime = zeroTimeOfIndexDay.AddDays(1);
                                items.Last().OriginalHeight = 1 - items.Last().OriginalTop;
                            });

                        }
                    });

                    // One pass per broadcast-day boundary the block crosses; e.g. 23:00 to 07:00
                    // the next day opens one new day holding a 05:00 to 07:00 piece of height 7200
                    // / 86400.
                    while (zeroTimeOfIndexDay < zeroTimeOfTheEndDay)
                    {
                        zeroTimeOfIndexDay = zeroTimeOfIndexDay.AddDays(1);
                        // A block ending exactly at 05:00 has zeroTimeOfTheEndDay equal to its
                        // end, so the last pass opens no empty day for it.
                        if (zeroTimeOfIndexDay < thisItem.EndTime)
                        {
                            resultList.Add(new EPGUIItem());
                            resultList.Last().InitSubUIItems();
                            resultList.Last().DateOrServiceId = GetProperDay(zeroTimeOfIndexDay);
                            resultList.Last().StartTime = zeroTimeOfIndexDay;
                            resultList.Last().SubUIItems.Add((EPGUIItem)thisItem.Clone());
                            //添加多个。。。。若节目有连续多天情况
                            resultList.Last().SubUIItems.Last().Use(p =>
                            {
                                p.StartTime = zeroTimeOfIndexDay;
                                p.OriginalTop = 0;
                                // Only the final crossed day keeps the real end; days crossed in
                                // between are covered whole, with height 1 and an end at the next
                                // 05:00.
                                if (zeroTimeOfIndexDay == zeroTimeOfTheEndDay)
                                {
                                    p.OriginalHeight = (thisItem.EndTime - zeroTimeOfTheEndDay).TotalSeconds / 86400;
                                    // A spill of under one minute into the final day is discarded
                                    // together with the day just opened for it.
                                    if ((thisItem.EndTime - zeroTimeOfTheEndDay).TotalSeconds < 60)
                                    {
                                        resultList.RemoveAt(resultList.Count - 1);
                                    }
                                }
                                else
                                {
                                    p.OriginalHeight = 1;
                                    p.EndTime = zeroTimeOfIndexDay.AddDays(1);
                                }
                            });
                        }
                    }
                }
            };

            // Expects list in ascending start order; each pass first settles an open-ended block,
            // rejects short or overlapping items, bridges any gap with fillers, then places the
            // item.
            for (int chIndex = 0; chIndex < list.Count; chIndex++)
                {
                    //遍历一个节目，分配到具体每天
                    var zeroTimeOfItemStart = CookupZeroTime(list[chIndex].StartDate);//当前节目的零点时间
                    // tmpitem is the last block of the last day; its end decides both the open-end
                    // settlement and the overlap test below.
                    if (resultList.Count > 0)
                    {
                        var tmpitem = resultList.Last().SubUIItems.Last();
                        //当前节目时间对上天
                        if ((tmpitem.EndTime - tmpitem.StartTime).TotalSeconds == INVALID_DURATION_SECS)
                        {
                            // The open-ended block is taken out and, given a real end, placed
                            // again through appendUIItem so its top, height and any day spill are
                            // recomputed.
                            resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                            //节目真正的结束时间需要取当前时间的前一天5:00点或者昨天的5：00后一秒钟
                            var chZeroTime = CookupZeroTime(tmpitem.StartTime);
                            // Same broadcast day: it runs until this item starts; otherwise it
                            // runs to the closing 05:00 of its own day and the remaining gap is
                            // filled further down.
                            if (chZeroTime == zeroTimeOfItemStart)
                            {
                                tmpitem.EndTime = list[chIndex].StartDate;
                            }
                            else
                            {
                                tmpitem.EndTime = chZeroTime.AddDays(1);
                            }
                            // A settled block under a minute is dropped, together with a filler
                            // right before it, and a day left with no blocks is removed as well.
                            if ((tmpitem.EndTime - tmpitem.StartTime).TotalSeconds >= 60)
                            {
                                appendUIItem(tmpitem);
                            }
                            else
                            {
                                if (resultList.Last().SubUIItems.Count > 0 && resultList.Last().SubUIItems.Last().EpgItem == null)
                                {
                                    resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                                    if (resultList.Last().SubUIItems.Count == 0)
                                    {
                                        resultList.RemoveAt(resultList.Count - 1);
                                    }
                                }
                            }
                        }
                        //若节目无效则忽略
                        if ((list[chIndex].Duration.TotalSeconds < 60
                            && list[chIndex].Duration.TotalSeconds >= 0) || list[chIndex].StartDate < tmpitem.EndTime)
                        {
                            // Skipped: durations from 0 to under 60 seconds, and items starting
                            // before the previous block ends; a negative Duration such as the
                            // open-end marker is let through.
                            continue;
                        }
                    }
                    else
                    {
                        // For the first accepted item only the short-duration rule applies, since
                        // there is nothing yet to overlap.
                        if ((list[chIndex].Duration.TotalSeconds < 60 
                            && list[chIndex].Duration.TotalSeconds >= 0))
                        {
                            continue;
                        }
                    }
                    //第一个EPG节目从头一天的零点开始
                    if (resultList.Count > 0)
                    {
                        // If the previous block ends before this item's broadcast day begins, a
                        // filler covers the gap up to that 05:00, and appendUIItem spreads a
                        // multi-day gap over further days.
                        resultList.Last().SubUIItems.Last().Use(p =>
                        {
                            if (p.EndTime < zeroTimeOfItemStart)
                            {
                                var item = new EPGUIItem();
                                item.StartTime = p.EndTime;
                                item.EndTime = zeroTimeOfItemStart;
                                // A day counts as full when its last block ends exactly 24 hours
                                // after its first block starts; the filler then needs a new day of
                                // its own.
                                if (resultList.Last().SubUIItems.Last().EndTime == resultList.Last().SubUIItems.First().StartTime.AddDays(1))
                                {
                                    resultList.Add(new EPGUIItem());
                                    resultList.Last().InitSubUIItems();
                                    resultList.Last().DateOrServiceId = GetProperDay(item.StartTime); 
                                    resultList.Last().StartTime = CookupZeroTime(item.StartTime);
                                }
                                appendUIItem(item);
                            }
                        });
                    }
                    // A new day opens for the first item, or when the last block ends exactly at
                    // this item's 05:00, e.g. a previous day closed at 05:00 on day 12 and the
                    // item starts 06:00 on day 12; otherwise the item joins the last day.
                    if (resultList.Count == 0 || resultList.Last().SubUIItems.Last().EndTime == zeroTimeOfItemStart)
                    {
                        //增加新一天
                        resultList.Add(new EPGUIItem());
                        resultList.Last().InitSubUIItems();
                        resultList.Last().DateOrServiceId = GetProperDay(list[chIndex].StartDate); 
                        resultList.Last().StartTime = zeroTimeOfItemStart;
                    }
                    var thisItem = new EPGUIItem();
                    thisItem.StartTime = list[chIndex].StartDate;
                    thisItem.EndTime = list[chIndex].EndDate;
                    thisItem.EpgItem = list[chIndex];
                    // A fresh day whose first item starts after 05:00 gets a leading filler from
                    // 05:00 up to that start, e.g. 06:00 gives height 3600 / 86400.
                    if (resultList.Last().SubUIItems.Count == 0)
                    {
                        //当天的第一个节目
                        if (zeroTimeOfItemStart < thisItem.StartTime)
                        {
                            resultList.Last().SubUIItems.Use(p =>
                            {
                                p.Add(new EPGUIItem());
                                p[0].OriginalTop = 0;
                                p[0].OriginalHeight = (thisItem.StartTime - CookupZeroTime(thisItem.StartTime)).TotalSeconds / 86400;
                                p[0].StartTime = zeroTimeOfItemStart;
                                p[0].EndTime = thisItem.StartTime;
                            });
                        }
                    }
                    else
                    {
                        // Inside a day, a gap after the last block gets a filler whose top and
                        // height are measured from its own 05:00, added directly rather than
                        // through appendUIItem.
                        if (resultList.Last().SubUIItems.Last().EndTime < thisItem.StartTime)
                        {
                            resultList.Last().SubUIItems.Use(p =>
                            {
                                p.Add(new EPGUIItem());
                                int half = p.Count - 1;
                                p[half].StartTime = p[half - 1].EndTime;
                                p[half].EndTime = thisItem.StartTime;
                                p[half].OriginalTop = (p[half].StartTime - CookupZeroTime(p[half].StartTime)).TotalSeconds / 86400;
                                p[half].OriginalHeight = (p[half].EndTime - p[half].StartTime).TotalSeconds / 86400;
                            });
                        }   
                    }       
                    // The item is placed last so that it follows any filler added for it.
                    appendUIItem(thisItem);
                   
                }
            // After the loop, an open-ended last block is settled to end at the closing 05:00 of
            // its day, or dropped with a preceding filler if that leaves under a minute.
            if (resultList.Count > 0)
            {
                //把最后一个时间不同步与日期的节目矫正为5点不跨天
                var lastItem = resultList.Last().SubUIItems.Last();
                if ((lastItem.EndTime - lastItem.StartTime).TotalSeconds == INVALID_DURATION_SECS)
                {
                    resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                    lastItem.EndTime = CookupZeroTime(lastItem.StartTime).AddDays(1);
                    if ((lastItem.EndTime - lastItem.StartTime).TotalSeconds >= 60)
                    {
                        appendUIItem(lastItem);
                    }
                    else
                    {
                        if (resultList.Last().SubUIItems.Count > 0 && resultList.Last().SubUIItems.Last().EpgItem == null)
                        {
                            resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                        }
                    }
                }

                // A last day whose final block stops short of a 05:00 is padded with a filler up
                // to the next 05:00; a last day left with no blocks is removed.
                if (resultList.Last().SubUIItems.Count > 0)
                {
                    lastItem = resultList.Last().SubUIItems.Last();
                    // Equality holds only when the end is exactly 05:00 to the tick.
                    if (CookupZeroTime(lastItem.EndTime) != lastItem.EndTime)
                    {
                        //对最后一天不够24小时的补全为全天
                        var toAdd = new EPGUIItem();
                        toAdd.StartTime = lastItem.EndTime;
                        toAdd.EndTime = CookupZeroTime(toAdd.StartTime).AddDays(1);
                        appendUIItem(toAdd);
                    }
                }
                else
                {
                    resultList.RemoveAt(resultList.Count - 1);
                }
            }
            //处理头上没节目的日期
            while (resultList.Count > 0 && resultList.First().SubUIItems.Count == 1 &&
                resultList.First().SubUIItems.First().EpgItem == null)
            {
                // Days at the front whose only block is a filler carry no programme and are
                // removed; the loop below does the same from the back.
                resultList.RemoveAt(0);
            }
            //处理末尾天数没节目的情况
            while (resultList.Count>0 && resultList.Last().SubUIItems.Count == 1 &&
                resultList.Last().SubUIItems.First().EpgItem == null)
            {
                resultList.RemoveAt(resultList.Count - 1);
            }
            // Any break between a day's last end and the next day's first start gets a day with
            // one 24-hour filler; the bound is re-read each pass, so repeated inserts cover longer
            // breaks, e.g. an end at 05:00 on day 3 and a start at 05:00 on day 5 insert days 3
            // and 4.
            for (int i = 0; i < resultList.Count - 1; i ++ )
            {
                if (resultList[i].SubUIItems.Last().EndTime != resultList[i + 1].SubUIItems.First().StartTime)
                {
                    var end = resultList[i].SubUIItems.Last();
                    var insert = new EPGUIItem();
                    insert.DateOrServiceId = GetProperDay(end.EndTime);
                    // The inserted day is the one its filler covers, from the previous day's end.
                    insert.StartTime = CookupZeroTime(end.EndTime);
                    insert.InitSubUIItems();
                    insert.SubUIItems.Add(new EPGUIItem());
                    insert.SubUIItems.First().StartTime = end.EndTime;
                    insert.SubUIItems.First().EndTime = end.EndTime.AddDays(1);
                    resultList.Insert(i + 1, insert);
                }
            }
            return resultList;
        }
        #endregion
        #endregion
        #region 多通道，竖向EPG表源代码
        /// <summary>
        /// Marker duration: a block whose end is exactly two seconds before its start is treated as
        /// open-ended and later given its end from the next programme's start or the end of the
        /// range.
        /// </summary>
        public const int INVALID_DURATION_SECS = -2;
        /// <summary>
        /// Builds one column per inner list, with blocks spanning from the start of currentTime's
        /// hour to midnight eight days after currentTime's date, and OriginalTop and OriginalHeight
        /// as fractions of that span; each inner list must be sorted by start time.
        /// </summary>
        public List<EPGUIItem> Calculate(List<List<EPGItem>> list, DateTime currentTime)
        {
            var resultList = new List<EPGUIItem>();
            // Length of the window in seconds, e.g. an hour of 3 gives (192 - 3) * 3600 = 680400,
            // the 189 hours from 03:00 to midnight eight days later.
            var secsInRestDay = (24 * 8 - currentTime.Hour) * 60 * 60;
            var beginTimeOfTheDay = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 0, 0);
            var zeroTimeOfEndNextDay = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0).AddDays(8);
            // Declared outside the loop because finishTheTail captures it to reach the current
            // channel's column.
            int chIndex = 0;
            //一定要确保所有节目都按时间排好顺序，一个个的做。
            Action<EPGUIItemList> finishTheFirstDay= (p) =>
            {
                // Appends a filler from the last block's end to the window end; it needs at least
                // one existing block for p[half - 1].
                p.Add(new EPGUIItem());
                int half = p.Count - 1;
                p[half].OriginalTop = (p[half - 1].EndTime - beginTimeOfTheDay).TotalSeconds / secsInRestDay;
                p[half].OriginalHeight = 1 - p[half].OriginalTop;
                p[half].StartTime = p[half - 1].EndTime;
                p[half].EndTime = zeroTimeOfEndNextDay;
            };
            // Handles a block running past the window end: it is clipped there, or, if under a
            // minute of it lies inside the window, removed together with a filler right before it.
            Action<EPGUIItem> finishTheTail = (p) =>
          {
              //结束时间跨天
              if ((zeroTimeOfEndNextDay - p.StartTime).TotalSeconds >= 60)
              {
                p.OriginalHeight = 1 - p.OriginalTop;
                p.EndTime = zeroTimeOfEndNextDay;
            }
              else
              {
                  resultList[chIndex].SubUIItems.Use(items =>
                  {
                      items.RemoveAt(items.Count - 1);
                      if (items.Count > 0 && items.Last().EpgItem == null)
                      {
                          items.RemoveAt(items.Count - 1);
                      }
                  });
              }
          };
            // A column is appended on each pass, so column index equals channel index; an empty
            // channel still gets a column, with DateOrServiceId left unset.
            for (chIndex = 0; chIndex < list.Count; chIndex++ )
            {
                //增加一个时间轴列
                if (resultList.Count == chIndex)
                {
                    resultList.Add(new EPGUIItem());
                    resultList.Last().InitSubUIItems();
                    if (list[chIndex].Count > 0)
                    {
                        resultList.Last().DateOrServiceId = (int)list[chIndex][0].ServiceId;
                    }
                }
                for (int i = 0; i < list[chIndex].Count; i++)
                {
                    //遍历当前频道的一个节目
                    if (resultList[chIndex].SubUIItems.Count > 0)
                    {
                        var tmpitem = resultList[chIndex].SubUIItems.Last();
                        // Once the column has blocks, items starting at or after the window end
                        // are ignored.
                        if (list[chIndex][i].StartDate >= zeroTimeOfEndNextDay)
                        {
                            continue;
                        }
                        // An open-ended previous block now ends where this item starts; under a
                        // minute it is removed with a filler right before it, and
                        // resultList.Last() is this channel's column because columns are built in
                        // order.
                        if ((tmpitem.EndTime - tmpitem.StartTime).TotalSeconds == INVALID_DURATION_SECS)
                        {
                            tmpitem.EndTime = list[chIndex][i].StartDate;
                            tmpitem.OriginalHeight = (tmpitem.EndTime - tmpitem.StartTime).TotalSeconds / secsInRestDay;
                            //若节目没有长度，则去掉，若前一个是填充的，则把前一个也去掉
                            if ((tmpitem.EndTime - tmpitem.StartTime).TotalSeconds < 60)
                            {
                                resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                                if (resultList.Last().SubUIItems.Count > 0 && resultList.Last().SubUIItems.Last().EpgItem == null)
                                {
                                    resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                                }
                            }
                            
                        }
                            //时长不对或重叠则忽略(包括本身长度随系统时间变化成了0的情况)
                        if ((list[chIndex][i].Duration.TotalSeconds < 60 &&
                            list[chIndex][i].Duration.TotalSeconds >= 0) ||
                            list[chIndex][i].StartDate < tmpitem.EndTime
                            )
                        {
                            // Same skip rule as the single-list Calculate: 0 to under 60 seconds,
                            // or overlapping the previous block's end; negative durations pass.
                            continue; 
                        }
                    }
                    else
                    {
                        // Before any block exists, items already over at the window start are
                        // ignored, as are non-negative ones under a minute long or leaving under a
                        // minute inside the window, e.g. 02:00 to 03:00:30 against a 03:00 start.
                        if (list[chIndex][i].EndDate <= beginTimeOfTheDay)
                        {
                            continue;
                        }
                        
                        if (list[chIndex][i].Duration.TotalSeconds >= 0 &&
                            (list[chIndex][i].Duration.TotalSeconds < 60 ||
                            (list[chIndex][i].EndDate - beginTimeOfTheDay).TotalSeconds < 60))
                        {
                            continue;
                        }
                    }
                    var thisItem = new EPGUIItem();
                    thisItem.StartTime = list[chIndex][i].StartDate;
                    thisItem.EndTime = list[chIndex][i].EndDate;
                    thisItem.EpgItem = list[chIndex][i];
                    
                    
                    // The first block gets a leading filler only when it starts after the window
                    // start; an item already running then needs none.
                    if (resultList[chIndex].SubUIItems.Count == 0)
                    {
                        //当天的第一个节目
                        if (beginTimeOfTheDay < thisItem.StartTime)
                        {
                            resultList[chIndex].SubUIItems.Use(p =>
                            {
                                p.Add(new EPGUIItem());
                                p[0].OriginalTop = 0;
                                p[0].OriginalHeight = (thisItem.StartTime - beginTimeOfTheDay).TotalSeconds / secsInRestDay;
                                p[0].StartTime = beginTimeOfTheDay;
                                p[0].EndTime = thisItem.StartTime;
                            });
                        }
                    }
                    else
                    {
                        // Gap filler between blocks, with its top measured from the window start.
                        if (resultList[chIndex].SubUIItems.Last().EndTime < thisItem.StartTime)
                        {
                            //当天不是第一个节目，但是和上一个之间有间隔
                            resultList[chIndex].SubUIItems.Use(p =>
                            {
                                p.Add(new EPGUIItem());
                                int half = p.Count - 1;
                                p[half].StartTime = p[half - 1].EndTime;
                                p[half].EndTime = thisItem.StartTime;
                                p[half].OriginalTop = (p[half].StartTime - beginTimeOfTheDay).TotalSeconds / secsInRestDay;
                                p[half].OriginalHeight = (p[half].EndTime - p[half].StartTime).TotalSeconds / secsInRestDay;
                            });
                        }
                    }

                   
                    resultList[chIndex].SubUIItems.Add((EPGUIItem)thisItem.Clone());
                    //时间矫正
                    var adjustedStartDate = beginTimeOfTheDay;
                    resultList[chIndex].SubUIItems.Last().Use(p =>
                    {
                        if (p.StartTime > beginTimeOfTheDay)
                        {//其实时间是正常的，是结束时间超过了end of date导致修改了time line 为24小时
                            adjustedStartDate = thisItem.StartTime;
                        }
                        else
                        {
                            p.StartTime = beginTimeOfTheDay;
                        }
                        p.OriginalTop = (adjustedStartDate - beginTimeOfTheDay).TotalSeconds / secsInRestDay;
                    });
                    //完成EPG结束时间的矫正
                    if (thisItem.EndTime < zeroTimeOfEndNextDay)
                    {
                        //结束时间准确
                        resultList[chIndex].SubUIItems.Last().OriginalHeight = (thisItem.EndTime - adjustedStartDate).TotalSeconds / secsInRestDay;
                    }
                    else
                    {
                        // Items reaching or passing the window end go through finishTheTail, which
                        // clips or removes them.
                        resultList[chIndex].SubUIItems.Last().Use(p =>
                        {
                            finishTheTail(p);
                        });
                    }
                }
                // After a channel's items, an open-ended last block is stretched to the window
                // end, or removed with a preceding filler if that leaves under a minute.
                if (resultList[chIndex].SubUIItems.Count > 0)
                {
                    var lastItem = resultList[chIndex].SubUIItems.Last();
                    if ((lastItem.EndTime - lastItem.StartTime).TotalSeconds == INVALID_DURATION_SECS)
                    {
                        lastItem.EndTime = zeroTimeOfEndNextDay;
                        lastItem.OriginalHeight = (lastItem.EndTime - lastItem.StartTime).TotalSeconds / secsInRestDay;
                        if ((lastItem.EndTime - lastItem.StartTime).TotalSeconds < 60)
                        {//一个节目都没找到
                            resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                            if (resultList.Last().SubUIItems.Count > 0 && resultList.Last().SubUIItems.Last().EpgItem == null)
                            {
                                resultList.Last().SubUIItems.RemoveAt(resultList.Last().SubUIItems.Count - 1);
                            }
                        }
                        
                    }
                }
                //补全指定时长的EPG列表
                if (resultList[chIndex].SubUIItems.Count > 0)//补全当前频道指定时间长度
                    {
                        // A column whose last block ends before the window end is padded up to it.
                        var p = resultList[chIndex].SubUIItems.Last();
                        if (p.EndTime < zeroTimeOfEndNextDay)
                        {
                            resultList[chIndex].SubUIItems.Use(finishTheFirstDay);
                        }
                    }
                   else
                    {
                        // A column with no blocks gets one filler covering the whole window, with
                        // top 0 and height 1.
                        resultList[chIndex].SubUIItems.Use(items =>
                        {
                            items.Add(new EPGUIItem());
                            {
                                items.Last().OriginalTop = 0;
                                items.Last().OriginalHeight = 1;
                                items.Last().StartTime = beginTimeOfTheDay;
                                items.Last().EndTime = zeroTimeOfEndNextDay;
                            }
                        });
                    }     
                
            }
            return resultList;
        }
        #endregion
        #region 测试代码
        /// <summary>
        /// Reads in{testNum}.csv from the working directory through the Jet text driver (HDR=No, so
        /// the first row is data), one programme per row as start, end and service id, and runs the
        /// single-list Calculate on them.
        /// </summary>
        public void TestCalculate1(int testNum)
        //测试输入为一个频段的所有EPG，最后生成一个用于窗口显示的列表
        {
            List<EPGItem> chitems = new List<EPGItem>();
            string connStr = @"Provider=Microsoft.Jet.OLEDB.4.0; Data Source="".\""; Extended Properties=""text;HDR=No;FMT=Delimited""";//指定CSV
            string sql = "select * from in" + Convert.ToString(testNum) + ".csv";
            var ds = new DataTable();
            OleDbDataAdapter myadapter = new OleDbDataAdapter(sql, connStr);
            myadapter.Fill(ds);
            foreach (DataRow dr in ds.Rows)
            {
                var newitem = new EPGItem();
                newitem.StartDate = (DateTime)dr[0];
                newitem.EndDate = (DateTime)dr[1];
                // Duration is derived from the two columns, so a row whose end is two seconds
                // before its start becomes an open-ended item.
                newitem.Duration = newitem.EndDate - newitem.StartDate;
                newitem.ServiceId = (Int32)dr[2];
                chitems.Add(newitem);
            }
            myadapter.Dispose();
            var uiResult = Calculate(chitems);
            string connStr2 = @"Provider=Microsoft.Jet.OLEDB.4.0; Data Source="".\""; Extended Properties=""text;HDR=No;FMT=Delimited""";//指定CSV
            string sql2 = "select * from out" + Convert.ToString(testNum) + ".csv";
            var ds2 = new DataTable();
            OleDbDataAdapter myadapter2 = new OleDbDataAdapter(sql2, connStr2);
            myadapter2.Fill(ds2);
            // Walks out{testNum}.csv, keeping in i the group number from its first column and in j
            // the running row count within that group.
            int i = 0;
            int j = 0;
            foreach (DataRow dr2 in ds2.Rows)
            {
                if (i != (Int32)dr2[0])
                {
                    i = (Int32)dr2[0];
                    j = 0;
                }
                j++;
            }
            myadapter2.Dispose();
        }
        /// <summary>
        /// Reads chin{testNum}.csv and starts a new channel list whenever the service id differs
        /// from the previous row's, so rows must be grouped by service.
        /// </summary>
        public void TestCalculate2(int testNum)
        {
            List<List<EPGItem>> list = new List<List<EPGItem>>();
            string connStr = @"Provider=Microsoft.Jet.OLEDB.4.0; Data Source="".\""; Extended Properties=""text;HDR=No;FMT=Delimited""";//指定CSV
            string sql = "select * from chin" + Convert.ToString(testNum) + ".csv";
            var ds = new DataTable();
            OleDbDataAdapter myadapter = new OleDbDataAdapter(sql, connStr);
            myadapter.Fill(ds);
            Int64 chid = -1;
            foreach (DataRow dr in ds.Rows)
            {
                var newitem = new EPGItem();
                newitem.StartDate = (DateTime)dr[0];
                newitem.EndDate = (DateTime)dr[1];
                newitem.Duration = newitem.EndDate - newitem.StartDate;
                newitem.ServiceId = (Int32)dr[2];
                if (chid != newitem.ServiceId)
                {
                    list.Add(new List<EPGItem>());
                    chid = newitem.ServiceId;
                }
                list.Last().Add(newitem);
            }
            myadapter.Dispose();
            // The fixed current time has hour 3, so the window starts at 03:00 of that day and
            // secsInRestDay is 680400.
            var uiResult = Calculate(list, new DateTime(2012,1,1,3,30,30));
            string connStr2 = @"Provider=Microsoft.Jet.OLEDB.4.0; Data Source="".\""; Extended Properties=""text;HDR=No;FMT=Delimited""";//指定CSV
            string sql2 = "select * from chout" + Convert.ToString(testNum) + ".csv";
            var ds2 = new DataTable();
            OleDbDataAdapter myadapter2 = new OleDbDataAdapter(sql2, connStr2);
            myadapter2.Fill(ds2);
            // Same per-group walk as in TestCalculate1, over chout{testNum}.csv.
            int i = 0;
            int j = 0;
            foreach (DataRow dr2 in ds2.Rows)
            {
                if (i != (Int32)dr2[0])
                {
                    i = (Int32)dr2[0];
                    j = 0;
                }
                j++;
            }
            myadapter2.Dispose();
        }
        #endregion
    }
}
