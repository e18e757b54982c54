/*
 * Orders recording schedules by recording destination, descending. It resolves each schedule's
 * device service from DeviceId through the device manager of the shared factory instance, and puts
 * entries with a known device and Properties first. Network devices are ranked by DeviceIndex and
 * then by storageId. Pairs that tie, and pairs of devices that are not network devices, are
 * ordered by CompareCommon.ScheduleStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;
using Obrinix.Business;
using Obrinix.Data;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 記録先降順比較
    /// </summary>
    public class ObrinixScheduleStorageDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            // Non-ObrinixRecordingSchedule items cast to null and compare equal.
            ObrinixRecordingSchedule schedx = x as ObrinixRecordingSchedule; ObrinixRecordingSchedule schedy = y as ObrinixRecordingSchedule;

            if ( schedx == null || schedy == null || schedx.RecordingSchedule == null || schedy.RecordingSchedule == null ) {
                return 0;
            }

            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // With no device manager, start time alone orders the pair.
            if ( dm == null ) {
                return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
            }

            Obrinix.Business.DeviceService xds = dm.GetDeviceServiceFromAllDeviceByID(schedx.RecordingSchedule.DeviceId);
            Obrinix.Business.DeviceService yds = dm.GetDeviceServiceFromAllDeviceByID(schedy.RecordingSchedule.DeviceId);

            // A schedule whose device is not found sorts after one whose device is found. Two
            // unfound devices fall back to start time.
            if ( xds == null ) {
                if ( yds == null ) {
                    return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
                }

                return 1;
            } else if ( yds == null ) {
                return -1;
            }

            // Missing Properties are handled the same way and push that entry later.
            if ( xds.Properties == null ) {
                if ( yds.Properties == null ) {
                    return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
                }

                return 1;
            } else if ( yds.Properties == null ) {
                return -1;
            }

            // Network devices sort after devices that are not network devices, the reverse of
            // the ascending storage sorts. For network devices, the higher DeviceIndex sorts
            // first, then the higher storageId.
            if ( xds.Properties.IsNetworkDms != yds.Properties.IsNetworkDms ) {
                return xds.Properties.IsNetworkDms ? 1 : -1;
            }

            if ( xds.Properties.IsNetworkDms ) {
                if ( schedx.DeviceIndex < schedy.DeviceIndex ) {
                    return 1;
                } else if ( schedx.DeviceIndex > schedy.DeviceIndex ) {
                    return -1;
                }

                // For example, on the same network device, storageId 2 sorts before storageId 1.
                if ( schedx.RecordingSchedule.storageId < schedy.RecordingSchedule.storageId ) {
                    return 1;
                } else if ( schedx.RecordingSchedule.storageId > schedy.RecordingSchedule.storageId ) {
                    return -1;
                }

                return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
            }

            // Two devices that are not network devices skip the index and storageId checks.
            return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
