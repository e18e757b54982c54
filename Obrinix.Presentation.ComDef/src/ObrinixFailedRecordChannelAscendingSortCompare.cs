/*
 * Orders failed-recording entries by channel, ascending. Compare first groups entries by
 * broadcastingType: types other than Analog, BS and CS come first, then Analog, then BS, then CS.
 * Within one group, CompareChannelNumber looks up each entry's channel through the device manager
 * from the shared factory instance. Equal channels fall back to
 * CompareCommon.FailRecordStartDateTimeAscendingSortCompare.
 */
using System;
using System.Collections;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト チャンネル昇順比較
    /// </summary>
    public class ObrinixFailedRecordChannelAscendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            // Items that are not ObrinixFailRecord become null here, and the guard below treats
            // them as equal to everything.
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // desiredMatchingID is checked because CompareChannelNumber reads its serviceId for
            // both sides.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null || failx.FailRecord.desiredMatchingID == null || faily.FailRecord.desiredMatchingID == null ) {
                return 0;
            }

            // Both device services are looked up by each record's DeviceId before the switch.
            // Either may be null, and CompareChannelNumber then treats the channels as equal.
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            Obrinix.Business.DeviceService xds = dm.GetDeviceServiceFromAllDeviceByID(failx.FailRecord.DeviceId);
            Obrinix.Business.DeviceService yds = dm.GetDeviceServiceFromAllDeviceByID(faily.FailRecord.DeviceId);
            int compareReturnValue = 0;

            switch ( failx.FailRecord.broadcastingType ) {
                // An Analog x is compared by channel against another Analog, sorts before BS or
                // CS, and sorts after any other type.
                case ( int )BroadcastingType.Analog:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.Analog ) {
                        compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                        if ( compareReturnValue != 0 ) {
                            return compareReturnValue;
                        }

                        return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                    } else if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.BS || faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        return -1;
                    }
                    return 1;
                // A BS x sorts before CS, is compared by channel against BS, and sorts after
                // Analog or any other type.
                case ( int )BroadcastingType.BS:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        return -1;
                    }
                    else if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.BS ) {
                        compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                        if ( compareReturnValue != 0 ) {
                            return compareReturnValue;
                        }

                        return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                    }
                    return 1;
                // A CS x sorts after every other type and is only compared by channel against
                // another CS.
                case ( int )BroadcastingType.CS:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                        if ( compareReturnValue != 0 ) {
                            return compareReturnValue;
                        }

                        return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                    }
                    return 1;
                // Any other type of x sorts before Analog, BS and CS. Two such entries are
                // compared by channel even if their type values differ.
                default:
                    if ( faily.FailRecord.broadcastingType == ( int )BroadcastingType.Analog || 
                         faily.FailRecord.broadcastingType == ( int )BroadcastingType.BS ||
                         faily.FailRecord.broadcastingType == ( int )BroadcastingType.CS ) {
                        return -1;
                    }

                    compareReturnValue = CompareChannelNumber(dm, xds, yds, failx.FailRecord, faily.FailRecord);
                    if ( compareReturnValue != 0 ) {
                        return compareReturnValue;
                    }

                    return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
            }
        }

        /// <summary>
        /// Returns -1, 0 or 1 by comparing channel numbers, then branch numbers. A missing device
        /// manager or device service leaves both channels at 0 and makes the result 0.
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

            // Only the last three digits count. For example, 1011 and 11 both become 11 and tie
            // here, so the comparison moves on to the branch number.
            xch %= 1000;
            ych %= 1000;
            if (xch > ych)
            {
                return 1;
            }
            else if (xch < ych)
            {
                return -1;
            }

            if (dm != null)
            {
                if (xds != null && yds != null)
                {
                    Channel xch2 = dm.GetChannel(xds, (BroadcastingType)x.broadcastingType, x.desiredMatchingID.serviceId);
                    if (xch2 != null)
                    {
                        // Branch numbers are compared by their last digit, so 12 and 2 tie. A
                        // channel that is not found keeps branch 0.
                        xbrh = xch2.branchNumber % 10;
                    }

                    Channel ych2 = dm.GetChannel(yds, (BroadcastingType)y.broadcastingType, y.desiredMatchingID.serviceId);
                    if (ych2 != null)
                    {
                        ybrh = ych2.branchNumber % 10;
                    }

                    if (xbrh > ybrh)
                    {
                        return 1;
                    }
                    else if (xbrh < ybrh)
                    {
                        return -1;
                    }

                    return 0;
                }

                return 0;
            }

            return 0;
        }
    }
}
