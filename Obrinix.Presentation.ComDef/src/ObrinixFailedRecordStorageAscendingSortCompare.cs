/*
 * Orders failed-recording entries by recording destination, ascending. Device services are looked
 * up by DeviceId through the device manager from the shared factory instance. Entries are then
 * ranked by whether the device and its Properties exist, by IsNetworkDms, by DeviceIndex, and by
 * whether recordDestinationID is CompareCommon.STORAGE_ID_HDD. Every tie, and every pair of
 * devices that are not network devices, goes to
 * CompareCommon.FailRecordStartDateTimeAscendingSortCompare.
 */
using System;
using System.Collections;
using Obrinix.Business;
using Obrinix.Data;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 記録先昇順比較
    /// </summary>
    public class ObrinixFailedRecordStorageAscendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // With no device manager there is nothing to rank by, so start time alone decides.
            if ( dm == null ) {
                return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
            }

            Obrinix.Business.DeviceService xds = dm.GetDeviceServiceFromAllDeviceByID(failx.FailRecord.DeviceId);
            Obrinix.Business.DeviceService yds = dm.GetDeviceServiceFromAllDeviceByID(faily.FailRecord.DeviceId);

            // An entry whose device is not found sorts before one whose device is found.
            if ( xds == null ) {
                if ( yds == null ) {
                    return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                }

                return -1;
            } else if ( yds == null ) {
                return 1;
            }

            // The same rule applies to missing Properties: the entry without them comes first.
            if ( xds.Properties == null ) {
                if ( yds.Properties == null ) {
                    return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                }

                return -1;
            } else if ( yds.Properties == null ) {
                return 1;
            }

            // Network devices sort ahead of other devices. For network devices, the lower DeviceIndex comes
            // first.
            if ( xds.Properties.IsNetworkDms != yds.Properties.IsNetworkDms ) {
                return xds.Properties.IsNetworkDms ? -1 : 1;
            }
            if ( xds.Properties.IsNetworkDms ) {
                if ( failx.DeviceIndex < faily.DeviceIndex ) {
                    return -1;
                } else if ( failx.DeviceIndex > faily.DeviceIndex ) {
                    return 1;
                }

                // On the same network device, a non-HDD destination sorts before HDD.
                if ( CompareCommon.STORAGE_ID_HDD == failx.FailRecord.recordDestinationID ) {
                    if ( CompareCommon.STORAGE_ID_HDD == faily.FailRecord.recordDestinationID ) {
                        return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                    }
                    return 1;
                } else if ( CompareCommon.STORAGE_ID_HDD == faily.FailRecord.recordDestinationID ) {
                    return -1;
                }

                return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
            }

            // Two devices that are not network devices are not compared by index or destination.
            return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
        }
    }
}
