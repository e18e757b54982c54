/*
 * Orders video records by where they are stored. The IComparer form serves non-generic lists and
 * the IComparer<ObrinixRecord> form serves generic ones, and both follow the same ladder of
 * checks. Each call first ranks missing rows, records and device IDs. It then resolves both device
 * IDs through the device manager from ObrinixPCommonFactory, and ranks unknown devices and missing
 * properties. Network DMS devices are then ranked by the row's DeviceIndex and by whether
 * storageId equals the HDD constant. Whenever a step cannot separate the two rows,
 * CompareCommon.VideoStartDateTimeAscendingSortCompare decides by air date.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Obrinix.Common;
using System.Windows.Forms;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Sorts by storage device. Missing device data sorts first. Among network DMS devices,
    /// DeviceIndex decides, then non-HDD storage comes before HDD. Ties are broken by air date.
    /// </summary>
    public class ObrinixVideoStorageAscendingSortCompare : IComparer
    {
        public int Compare(Object x, Object y)
        {
            // The as casts turn any argument that is not an ObrinixRecord into null, so such
            // objects sort with the null rows below.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;

            // Null sorts first: (null, row) gives -1, (row, null) gives 1, and two nulls compare
            // as equal.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Rows without a Record sort before rows with one. Two such rows compare as equal
            // without reaching the air-date tie-break.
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

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Only x is checked for a null DeviceId. An empty y ID is treated like null and falls
            // to the air-date order.
            if (obrinixRecordx.Record.DeviceId == null)
            {
                // Example: x has a null ID and y has a non-empty ID, so x sorts first with -1. If
                // y's ID is also null or is empty, air date decides.
                if (obrinixRecordy.Record.DeviceId == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else if (String.Empty == obrinixRecordy.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    return -1;
                }
            }
                          
            // The device manager is fetched from the factory instance on every comparison, so a
            // sort repeats this lookup for each pair it compares. The resulting order reflects the
            // devices known at that moment.
            IDeviceManager idm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Without a device manager, devices cannot be told apart, so only air date is used.
            if (idm == null)
            {
                return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
            }

            // Both IDs are resolved even when they are equal. The DeviceService objects are used
            // only for their Properties below.
            DeviceService xDevice = idm.GetDeviceServiceFromAllDeviceByID(obrinixRecordx.Record.DeviceId);
            DeviceService yDevice = idm.GetDeviceServiceFromAllDeviceByID(obrinixRecordy.Record.DeviceId);
            // A device not found by ID sorts before a known one.
            if (xDevice == null)
            {
                if (yDevice == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (yDevice == null)
                {
                    return 1;
                }
            }

            // A device found without Properties sorts before one that has them, because its
            // IsNetworkDms and DeviceType cannot be read.
            if (xDevice.Properties == null)
            {
                if (yDevice.Properties == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (yDevice.Properties == null)
                {
                    return 1;
                }
            }

            // A network DMS on x sorts before a y on NT99510_DEVELOP_BOARD.
            if (xDevice.Properties.IsNetworkDms)
            {
                //except hdd
                if (yDevice.Properties.DeviceType == DeviceType.NT99510_DEVELOP_BOARD)
                {
                    // This return happens before DeviceIndex is read, so an x on a network DMS
                    // precedes such a y whatever their indexes are.
                    return -1;
                }

                // DeviceIndex is read from the ObrinixRecord rows, not from the DeviceService.
                // Example: x index 1 and y index 3 give -1, while 3 and 1 give 1. A y that is
                // neither a network DMS nor the develop board is also ranked here by index.
                if (obrinixRecordx.DeviceIndex < obrinixRecordy.DeviceIndex)
                {
                    return -1;
                }
                else if (obrinixRecordx.DeviceIndex > obrinixRecordy.DeviceIndex)
                {
                    return 1;
                }

                // On the same device index, a row stored on HDD comes after a row that is not.
                if (CompareCommon.STORAGE_ID_HDD == obrinixRecordx.Record.storageId)
                {
                    // When both rows have the same HDD status, neither return fires and control
                    // falls through to the air-date comparison at the end.
                    if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                    {
                        //好想不需要判断
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                    {
                        return -1;
                    }
                    else
                    {
                        //一样不需要判断
                    }
                }
            }
            else
            {
                //only hdd
                if (yDevice.Properties.DeviceType == DeviceType.NT99510_DEVELOP_BOARD ||
                    !yDevice.Properties.IsNetworkDms)
                {
                    // When x is not a network DMS, it ties with an NT99510_DEVELOP_BOARD y or
                    // another y that is not a network DMS, and air date decides. Against a
                    // network DMS, x sorts after it.
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    // Reached when y is a network DMS other than the develop board, so x sorts
                    // after it.
                    return 1;
                }
            }

            // Only the network DMS branch gets here, once DeviceIndex is equal and both rows have
            // the same HDD status.
            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// Generic twin of the storage comparer above, with identical rules.
    /// </summary>
    public class ObrinixVideoStorageAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// Takes typed records, so no cast is needed and only true null references reach the null
        /// checks below. The remaining steps match the non-generic Compare one for one.
        /// </summary>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            } 
            
            // Example: a row with a Record compared against one without gives 1, whatever devices
            // either row refers to.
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

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            //设备id
            if (obrinixRecordx.Record.DeviceId == null)
            {
                // With both IDs null, air date alone orders the rows, so rows without a device ID
                // keep air-date order among themselves.
                if (obrinixRecordy.Record.DeviceId == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else if (String.Empty == obrinixRecordy.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else 
                {
                    return -1;
                }
            }

            // Read on each call, as in the non-generic class. A null manager reduces the whole
            // comparison to air date.
            IDeviceManager idm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (idm == null)
            {
                return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
            }

            DeviceService xDevice = idm.GetDeviceServiceFromAllDeviceByID(obrinixRecordx.Record.DeviceId);
            DeviceService yDevice = idm.GetDeviceServiceFromAllDeviceByID(obrinixRecordy.Record.DeviceId);
            // Example: x's ID is not found and y's is found, so x gets -1 and sorts before y.
            if (xDevice == null)
            {
                if (yDevice == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (yDevice == null)
                {
                    return 1;
                }
            }

            if (xDevice.Properties == null)
            {
                if (yDevice.Properties == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (yDevice.Properties == null)
                {
                    return 1;
                }
            }

            // From here a pair is decided by device type, then DeviceIndex, then HDD status, then
            // air date, in that order.
            if (xDevice.Properties.IsNetworkDms)
            {
                //except hdd
                if (yDevice.Properties.DeviceType == DeviceType.NT99510_DEVELOP_BOARD)
                {
                    return -1;
                }

                if (obrinixRecordx.DeviceIndex < obrinixRecordy.DeviceIndex)
                {
                    return -1;
                }
                else if (obrinixRecordx.DeviceIndex > obrinixRecordy.DeviceIndex)
                {
                    return 1;
                }

                // Example: with equal indexes, x on the HDD storage ID and y not gives 1, so y
                // comes first.
                if (CompareCommon.STORAGE_ID_HDD == obrinixRecordx.Record.storageId)
                {
                    if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                    {
                        //好想不需要判断
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                    {
                        return -1;
                    }
                    else
                    {
                        //一样不需要判断
                    }
                }
            }
            else
            {
                //only hdd
                if (yDevice.Properties.DeviceType == DeviceType.NT99510_DEVELOP_BOARD ||
                    !yDevice.Properties.IsNetworkDms)
                {
                    // x is not a network DMS, and y is either the develop board or also not a
                    // network DMS, so air date decides.
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return 1;
                }
            }

            // Reached only from the network DMS branch, once device type, DeviceIndex and HDD
            // status all tie.
            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }
}
