/*
 * Orders failed-recording entries by channel, descending, the exact reverse of the ascending
 * channel comparer. Entries are grouped by broadcastingType as CS, then BS, then Analog, then any
 * other type. Inside a group, CompareChannelNumber ranks higher channel numbers first using the
 * device manager from the shared factory instance. Ties go to
 * CompareCommon.FailRecordStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト チャンネル降順比較
    /// </summary>
    public class ObrinixFailedRecordChannelDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            // A non-ObrinixFailRecord item casts to null and then compares equal to anything.
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Both records need desiredMatchingID because its serviceId feeds the channel lookups.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null || failx.FailRecord.desiredMatchingID == null || faily.FailRecord.desiredMatchingID == null ) {
                return 0;
            }

            // Device services are resolved from each record's DeviceId once, up front. A null
            // result makes the channel step report a tie.
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            Obrinix.Business.DeviceService xds = dm.GetDeviceServiceFromAllDeviceByID(failx.FailRecord.DeviceId);
            Obrinix.Business.DeviceService yds = dm.GetDeviceServiceFromAllDeviceByID(faily.FailRecord.DeviceId);
            int compareReturnValue = 0;
            
            switch ( failx.FailRecord.broadcastingType ) {
                // An Analog x sorts after BS or CS, before any other type, and is ranked by
                // channel against another Analog.
                case ( int )BroadcastingType.Analog:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.Analog ) {
                        compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                        if ( compareReturnValue != 0 ) {
                            return compareReturnValue;
                        }

                        return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                    } else if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.BS || faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        return 1;
                    }
                    return -1;
                // A BS x sorts after CS, is ranked by channel against BS, and sorts before Analog
                // or other types.
                case ( int )BroadcastingType.BS:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        return 1;
                    }
                    else if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.BS ) {
                        compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                        if ( compareReturnValue != 0 ) {
                            return compareReturnValue;
                        }

                        return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                    }
                    return -1;
                // A CS x comes first against every other type, and only a CS pair reaches the
                // channel comparison.
                case ( int )BroadcastingType.CS:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                        if ( compareReturnValue != 0 ) {
                            return compareReturnValue;
                        }

                        return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                    }
                    return -1;
                // Other types sort after Analog, BS and CS. Any two of them are ranked by channel
                // even when their type values differ.
                default:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.Analog ||
                         faily.FailRecord.broadcastingType == ( int )BroadcastingType.BS ||
                         faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        return 1;
                    }

                    compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                    if ( compareReturnValue != 0 ) {
                        return compareReturnValue;
                    }

                    return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
            }
        }

        /// <summary>
        /// Uses the same lookups as the ascending comparer with the signs swapped, so the larger
        /// channel or branch yields -1. With no device manager or device service, both channels
        /// stay 0 and the result is 0.
        /// </summary>
        private int CompareChannelNumber(IDeviceManager dm, Obrinix.Business.DeviceService xds, Obrinix.Business.DeviceService yds, Obrinix.Common.FailRecord x, Obrinix.Common.FailRecord y)
        {
            int xch = 0; int xbrh = 0;
            int ych = 0; int ybrh = 0;

            if (dm != null && xds != null && yds != null)
            {
                xch = dm.GetChannelNo(xds, (BroadcastingType)x.broadcastingType, x.desiredMatchingID.serviceId);
                ych = dm.GetChannelNo(yds, (BroadcastingType)y.broadcastingType, y.desiredMatchingID.serviceId);
            }

            // Reducing modulo 1000 keeps the last three digits. Channels 1230 and 230 both give
            // 230 and go on to the branch check.
            xch %= 1000;
            ych %= 1000;
            if (xch > ych)
            {
                return -1;
            }
            else if (xch < ych)
            {
                return 1;
            }

            if (dm != null)
            {
                if (xds != null && yds != null)
                {
                    Channel xch2 = dm.GetChannel(xds, (BroadcastingType)x.broadcastingType, x.desiredMatchingID.serviceId);
                    if (xch2 != null)
                    {
                        // Only the last digit of branchNumber is used, and a channel that is not
                        // found keeps 0. So branch 15, reduced to 5, comes before branch 3.
                        xbrh = xch2.branchNumber % 10;
                    }

                    Channel ych2 = dm.GetChannel(yds, (BroadcastingType)y.broadcastingType, y.desiredMatchingID.serviceId);
                    if (ych2 != null)
                    {
                        ybrh = ych2.branchNumber % 10;
                    }

                    if (xbrh > ybrh)
                    {
                        return -1;
                    }
                    else if (xbrh < ybrh)
                    {
                        return 1;
                    }

                    return 0;
                }

                return 0;
            }

            return 0;
        }
    }
}
