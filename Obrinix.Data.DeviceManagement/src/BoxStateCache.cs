/*
 * Keeps one shared, in-memory box status object per device ID in a static dictionary that a
 * ReaderWriterLock guards. Add creates a default entry for an ID once, and getBoxState returns the
 * stored instance for that ID. cloneBoxStatus builds a fresh default object and copies the
 * source's status values into it, giving callers a separate snapshot. All three members are
 * static, so every caller in the process shares the same table and lock.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    class BoxStateCache
    {
        /// <summary>
        /// The lock protects only the dictionary's membership; it does not protect the fields of
        /// the objects stored in it.
        /// </summary>
        private static System.Threading.ReaderWriterLock rwl = new System.Threading.ReaderWriterLock();
        /// <summary>
        /// Maps each device ID to its status object, and each entry stays in the table once added.
        /// </summary>
        private static Dictionary<string, BoxStatusListGetResponse> tbl = new Dictionary<string, BoxStatusListGetResponse>();

        public static void Add(string deviceId)
        {
            // A timeout of -1 waits indefinitely, and the key check happens inside the writer lock
            // so two concurrent Add calls for one ID create a single entry.
            rwl.AcquireWriterLock(-1);
            try
            {
                // Adding a duplicate ID is ignored and keeps the existing object with its current
                // values.
                if (!tbl.ContainsKey(deviceId))
                {
                    tbl[deviceId] = createBoxStatus();
                }
            }
            finally
            {
                rwl.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns the stored instance itself, not a copy, so changes made by the caller are seen
        /// by every other reader; use cloneBoxStatus for a snapshot.
        /// </summary>
        public static BoxStatusListGetResponse getBoxState(string deviceId)
        {
            rwl.AcquireReaderLock(-1);
            try
            {
                // An ID that was never passed to Add makes the indexer throw KeyNotFoundException,
                // and the finally block still releases the reader lock.
                return tbl[deviceId];
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Allocates every nested status object up front, so cloneBoxStatus can assign fields on
        /// the result without null checks.
        /// </summary>
        private static BoxStatusListGetResponse createBoxStatus()
        {
            BoxStatusListGetResponse boxStatusList = new BoxStatusListGetResponse
            {
                powerStatus = new BoxStatusListGetResponse.PowerStatus(),
                tuningStatus = new BoxStatusListGetResponse.TuningStatus(),
                BCASCardInsertStatus = new BoxStatusListGetResponse.BcasCardInsertStatus(),
                externalHDDStatus = new BoxStatusListGetResponse.ExternalHDDStatus(),
                tvTimerInfoStatus = new BoxStatusListGetResponse.TvTimerInfoStatus(),
                dtvChannelList = new BoxStatusListGetResponse.GenerationHolder(),
                bsChannelList = new BoxStatusListGetResponse.GenerationHolder(),
                csChannelList = new BoxStatusListGetResponse.GenerationHolder(),
                tvTimerList = new BoxStatusListGetResponse.GenerationHolder(),
                recContentsList = new BoxStatusListGetResponse.GenerationHolder(),
                EMMMail = new BoxStatusListGetResponse.GenerationHolder(),
                boardListCS1 = new BoxStatusListGetResponse.GenerationHolder(),
                boardListCS2 = new BoxStatusListGetResponse.GenerationHolder(),
                boardMessageCS1 = new BoxStatusListGetResponse.GenerationHolder(),
                boardMessageCS2 = new BoxStatusListGetResponse.GenerationHolder(),
                recNgList = new BoxStatusListGetResponse.GenerationHolder(),
                dtvChannelLogo = new BoxStatusListGetResponse.GenerationHolder(),
                bsChannelLogo = new BoxStatusListGetResponse.GenerationHolder(),
                csChannelLogo = new BoxStatusListGetResponse.GenerationHolder(),
                tvTimerInfoStatusForMultiTuner = new BoxStatusListGetResponse.TvTimerInfoStatusForMultiTuner()
            };

            // A new entry starts with this card status of 1, while the other numeric fields keep
            // their type defaults.
            boxStatusList.BCASCardInsertStatus.status = 1;
            boxStatusList.tvTimerInfoStatus.nextId = string.Empty;
            boxStatusList.tvTimerInfoStatus.nowId = string.Empty;
            // Empty arrays instead of null let cloneBoxStatus call Clone and Length on them
            // without checks.
            boxStatusList.tvTimerInfoStatusForMultiTuner.nowId = new string[0];
            boxStatusList.tvTimerInfoStatusForMultiTuner.nextId = new string[0];
            boxStatusList.tvTimerInfoStatusForMultiTuner.nowRs = new Obrinix.Common.RecordingSchedule[0];
            boxStatusList.tvTimerInfoStatusForMultiTuner.nextRs = new Obrinix.Common.RecordingSchedule[0];

            // A fresh status object reports errorcode 0.
            boxStatusList.errorcode = 0;
            return (boxStatusList);
        }

        /// <summary>
        /// Returns null for a null source; otherwise it returns a new object whose nested objects
        /// and arrays are separate from the source's.
        /// </summary>
        public static BoxStatusListGetResponse cloneBoxStatus(BoxStatusListGetResponse src)
        {
            BoxStatusListGetResponse dst = null;
            if (null != src)
            {
                // Locking the source instance gives a consistent copy only with writers that lock
                // the same instance while they update it.
                lock (src)
                {
                    dst = createBoxStatus();
                    dst.powerStatus.status = src.powerStatus.status;
                    dst.tuningStatus.networkId = src.tuningStatus.networkId;
                    dst.tuningStatus.transportStreamId = src.tuningStatus.transportStreamId;
                    dst.tuningStatus.serviceId = src.tuningStatus.serviceId;
                    dst.tuningStatus.status = src.tuningStatus.status;
                    dst.BCASCardInsertStatus.status = src.BCASCardInsertStatus.status;
                    dst.externalHDDStatus.status = src.externalHDDStatus.status;
                    dst.externalHDDStatus.generation = src.externalHDDStatus.generation;
                    dst.tvTimerInfoStatus.nextId = src.tvTimerInfoStatus.nextId;
                    dst.tvTimerInfoStatus.nowId = src.tvTimerInfoStatus.nowId;
                    dst.dtvChannelList.generation = src.dtvChannelList.generation;
                    dst.bsChannelList.generation = src.bsChannelList.generation;
                    dst.csChannelList.generation = src.csChannelList.generation;
                    dst.tvTimerList.generation = src.tvTimerList.generation;
                    dst.recContentsList.generation = src.recContentsList.generation;
                    dst.EMMMail.generation = src.EMMMail.generation;
                    dst.boardListCS1.generation = src.boardListCS1.generation;
                    dst.boardListCS2.generation = src.boardListCS2.generation;
                    dst.boardMessageCS1.generation = src.boardMessageCS1.generation;
                    dst.boardMessageCS2.generation = src.boardMessageCS2.generation;
                    dst.recNgList.generation = src.recNgList.generation;
                    dst.dtvChannelLogo.generation = src.dtvChannelLogo.generation;
                    dst.bsChannelLogo.generation = src.bsChannelLogo.generation;
                    dst.csChannelLogo.generation = src.csChannelLogo.generation;
                    // Cloning the string arrays means that replacing an element in the copy leaves
                    // the source's array unchanged.
                    dst.tvTimerInfoStatusForMultiTuner.nowId = (string[])src.tvTimerInfoStatusForMultiTuner.nowId.Clone();
                    dst.tvTimerInfoStatusForMultiTuner.nextId = (string[])src.tvTimerInfoStatusForMultiTuner.nextId.Clone();
                    // A new array of the same length is allocated, and CopyTo then fills it from
                    // index 0. For example, a source with 2 entries yields a new 2-element array.
                    dst.tvTimerInfoStatusForMultiTuner.nowRs = new Obrinix.Common.RecordingSchedule[src.tvTimerInfoStatusForMultiTuner.nowRs.Length];
                    src.tvTimerInfoStatusForMultiTuner.nowRs.CopyTo(dst.tvTimerInfoStatusForMultiTuner.nowRs, 0);
                    dst.tvTimerInfoStatusForMultiTuner.nextRs = new Obrinix.Common.RecordingSchedule[src.tvTimerInfoStatusForMultiTuner.nextRs.Length];
                    src.tvTimerInfoStatusForMultiTuner.nextRs.CopyTo(dst.tvTimerInfoStatusForMultiTuner.nextRs, 0);
                    dst.errorcode = src.errorcode;
                }
            }
            return dst;
        }
    }
}
