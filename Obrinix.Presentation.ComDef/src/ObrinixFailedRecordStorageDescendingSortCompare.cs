/*
 * Orders failed-recording entries by recording destination, descending. It uses the device manager
 * from the shared factory instance to resolve each entry's device service from its DeviceId. Each
 * step is the reverse of the ascending storage comparer: entries with a known device and
 * Properties come first, then network devices are ranked by DeviceIndex and destination. Ties, and
 * pairs of devices that are not network devices, are ordered by
 * CompareCommon.FailRecordStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;
using Obrinix.Business;
using Obrinix.Data;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 記録先降順比較
    /// </summary>
    public class ObrinixFailedRecordStorageDescendingSortCompare : IComparer     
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
            // Without a device manager, only the start-time comparison is applied.
            if ( dm == null ) {
                return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
            }

            Obrinix.Business.DeviceService xds = dm.GetDeviceServiceFromAllDeviceByID(failx.FailRecord.DeviceId);
            Obrinix.Business.DeviceService yds = dm.GetDeviceServiceFromAllDeviceByID(faily.FailRecord.DeviceId);

            // An entry whose device service is not found sorts after one that has it. Two unfound
            // devices fall back to start time.
            if ( xds == null ) {
                if ( yds == null ) {
                    return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                }

                return 1;
            } else if ( yds == null ) {
                return -1;
            }

            // Missing Properties likewise push the entry later.
            if ( xds.Properties == null ) {
                if ( yds.Properties == null ) {
                    return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                }

                return 1;
            } else if ( yds.Properties == null ) {
                return -1;
            }

            // Network devices sort after other devices, the reverse of the ascending sort. For
            // network devices, the higher DeviceIndex comes first, and HDD sorts before other
            // destinations.
            if ( xds.Properties.IsNetworkDms != yds.Properties.IsNetworkDms ) {
                return xds.Properties.IsNetworkDms ? 1 : -1;
            }
            if ( xds.Properties.IsNetworkDms ) {
                if ( failx.DeviceIndex < faily.DeviceIndex ) {
                    return 1;
                } else if ( failx.DeviceIndex > faily.DeviceIndex ) {
                    return -1;
                }

                // For example, an HDD entry and a non-HDD entry on the same network device at
                // equal DeviceIndex give -1 for the HDD one.
                if ( CompareCommon.STORAGE_ID_HDD == failx.FailRecord.recordDestinationID ) {
                    if ( CompareCommon.STORAGE_ID_HDD == faily.FailRecord.recordDestinationID ) {
                        return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
                    }
                    return -1;
                } else if ( CompareCommon.STORAGE_ID_HDD == faily.FailRecord.recordDestinationID ) {
                    return 1;
                }

                return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
            }

            // Devices that are not network devices skip the index and destination checks.
            return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
