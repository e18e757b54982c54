/*
 * Orders ObrinixRecord entries for a channel-grouped list, ascending. Each entry is judged by its
 * firstRecord when it has one, so a group sorts by its leading record and a plain record sorts by
 * itself. Null entries, and entries whose chosen record has no Record data, sort first. The rest
 * are ranked by broadcastingType: any type other than the three named ones, then OUT_VISION, then
 * IN_VISION_TOKYO_VR, then OUT_VISION_TEST. Within one rank, CompareChannelNumber orders them by
 * channel number.
 */
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixVideoChannelAscendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Returns only -1, 0 or 1, so callers can rely on the exact values as well as the sign.
        /// </summary>
        public int Compare(ObrinixRecord obrinixRecordgx, ObrinixRecord obrinixRecordgy)
        {
            // A null entry precedes any non-null entry, and two nulls are equal.
            if (obrinixRecordgx == null)
            { 
                if (obrinixRecordgy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            { 
                if (obrinixRecordgy == null)
                {
                    return 1;
                }
                else
                { 
                    // firstRecord stands in for the whole group, so the Record tests below look at
                    // the chosen record and not at the group wrapper.
                    ObrinixRecord obrinixRecordx = obrinixRecordgx.firstRecord != null ? obrinixRecordgx.firstRecord : obrinixRecordgx;
                    ObrinixRecord obrinixRecordy = obrinixRecordgy.firstRecord != null ? obrinixRecordgy.firstRecord : obrinixRecordgy;
                    // A chosen record without Record data sorts before one that has it.
                    if (obrinixRecordx.Record == null)
                    {
                        if (obrinixRecordy.Record == null)
                        {
                            return 0;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (obrinixRecordy.Record == null)
                        {
                            return 1;
                        }
                        else
                        {
                            int lCompareResult = 0;
                            // Each case places x against y by type rank, and only a same-rank pair
                            // reaches the channel numbers. Example: x OUT_VISION against y
                            // OUT_VISION_TEST returns -1 here, and with the two swapped the
                            // OUT_VISION_TEST case returns 1, so both calls agree.
                            switch (obrinixRecordx.Record.broadcastingType)
                            {
                                case (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION):
                                    if (obrinixRecordy.Record.broadcastingType == (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION))
                                    {
                                        lCompareResult = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                                        return lCompareResult;
                                    }
                                    else if (obrinixRecordy.Record.broadcastingType == (int)GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_IN_VISION_TOKYO_VR ||
                                            obrinixRecordy.Record.broadcastingType == (int)GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION_TEST) 
                                    {
                                        return -1;
                                    }
                                    else
                                    {
                                        // y has a type outside the three named ones, and those
                                        // unlisted types rank ahead of OUT_VISION.
                                        return 1;
                                    }
                                case (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_IN_VISION_TOKYO_VR):
                                    if (obrinixRecordy.Record.broadcastingType == (int)GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION_TEST)
                                    { 
                                        return -1;
                                    }
                                    else if (obrinixRecordy.Record.broadcastingType == (int)GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_IN_VISION_TOKYO_VR)
                                    {
                                        lCompareResult = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                                        return lCompareResult;
                                    }
                                    else 
                                    {
                                        // Reached for y of OUT_VISION or of any unlisted type,
                                        // both of which rank ahead of IN_VISION_TOKYO_VR.
                                        return 1;
                                    }
                                case (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION_TEST):
                                    if (obrinixRecordy.Record.broadcastingType == (int)GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION_TEST)
                                    {
                                        lCompareResult = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                                        return lCompareResult;
                                    }
                                    else
                                    {
                                        // OUT_VISION_TEST ranks last, so y of any other type comes
                                        // first.
                                        return 1;
                                    }
                                default:
                                    // x has an unlisted type, which ranks ahead of all three named
                                    // types.
                                    if (obrinixRecordy.Record.broadcastingType == (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION) ||
                                        obrinixRecordy.Record.broadcastingType == (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_IN_VISION_TOKYO_VR) ||
                                        obrinixRecordy.Record.broadcastingType == (int)(GlobalDefinition.VideoBroadcastDef.Broadcast_Type.BROADCASTING_TYPE_OUT_VISION_TEST))
                                    {
                                        return -1;
                                    }
                                    else 
                                    {
                                        // Two unlisted types are not told apart by their type
                                        // values, even when those values differ; the channel
                                        // number alone decides.
                                        lCompareResult = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                                        return lCompareResult;
                                    }
                            }
                        }

                    }

                }
 
            }
        }

        /// <summary>
        /// Compares only the lowest four decimal digits of each number. It splits x % 10000 into
        /// its last digit and the rest rounded down to a multiple of ten, then compares the rest
        /// first and the last digit second, which equals comparing x % 10000 directly. Example:
        /// 12345 and 2346 both give 2340 for the rest, then 5 is compared with 6, so the result is
        /// -1. 10001 and 1 both reduce to 1 and compare equal.
        /// </summary>
        private int CompareChannelNumber(int x, int y)
        {
            int xtest = x % 10000;
            int xradio = xtest % 10;
            xtest = xtest - xradio;

            int ytest = y % 10000;
            int yradio = ytest % 10;
            ytest = ytest - yradio;

            //如果test和radio不相等，整理地优先排序
            if (xtest > ytest)
            {
                return 1;
            }
            else if (xtest < ytest)
            {
                return -1;
            }
            else 
            { 
                if (xradio > yradio)
                {
                    return 1;
                }else if (xradio < yradio)
                {
                    return -1;
                }
            }
           

            // Reached only when both the rounded part and the last digit match, that is, when the
            // lowest four digits are the same.
            return 0;
        }
    }
}
