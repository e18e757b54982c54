/*
 * Keeps one shared schedule collection and classifies an EPGItem against it.
 * UpdateRecordingCollection stores the latest reservation collection, and GetEgpItemStatus scans
 * it for a schedule matching the programme. The single instance is created lazily on the first
 * Instance read. Until a collection is stored, every lookup returns None.
 */
using Obrinix.Common;
using Obrinix.Common.Utility;
using System;
using System.Collections.ObjectModel;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 
    ///     EpgItemのステータス管理
    /// </summary>
    public class EpgItemStatusManager
    {
        /// <summary>
        /// The private constructor leaves Instance as the only way to obtain an object.
        /// </summary>
        private EpgItemStatusManager(){}

        private static EpgItemStatusManager _instance;

        /// <summary>
        /// インスタンスの取得
        /// </summary>
        public static EpgItemStatusManager Instance
        {
            get
            {
                if(null == _instance)
                {
                    _instance = new EpgItemStatusManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 番組表リストステータス
        /// </summary>
        public ObservableCollection<ObrinixRecordingSchedule> ObrinixRecordingCollection
        {
            get;
            set;
        }

        public EpgItemStatus GetEgpItemStatus(EPGItem epgItem)
        {
            EpgItemStatus retStatus = EpgItemStatus.None;

            if (null != ObrinixRecordingCollection && null != epgItem)
            {
                DateTime tmpDataTime = new DateTime();
                foreach (var item in ObrinixRecordingCollection)
                {
                    // Each schedule's start string is parsed and converted with
                    // CovertDateTimeToJDataTime before the exact comparison with StartDate.
                    tmpDataTime = OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(item.RecordingSchedule.startDateTime));

                    // All four keys must match. The loop does not stop at a match, so when several
                    // schedules match, the last one decides.
                    if (item.RecordingSchedule.serviceId == epgItem.ServiceId &&
                        item.RecordingSchedule.broadcastingType == (int)epgItem.BroadcastingType &&
                        tmpDataTime == epgItem.StartDate &&
                        item.RecordingSchedule.eventId == epgItem.EventId)                        
                    {
                        if (item.RecordingSchedule.recordingFlag == 1)
                        {
                            retStatus = EpgItemStatus.Recording;
                        }
                        else
                        {
                            // A conflictId of 2 or more counts as low priority, while 0 or 1
                            // counts as high; for example, conflictId 3 gives Reserved_LowPrioty.
                            if (2 <= item.RecordingSchedule.conflictId)
                            {
                                retStatus = EpgItemStatus.Reserved_LowPrioty;
                            }
                            else
                            {
                                retStatus = EpgItemStatus.Reserved_HighPrioty;
                            }
                        }
                    }
                }
            }

            return retStatus;
        }

        /// <summary>
        /// 予約コレクション比較用リストを更新する
        /// </summary>
        public void UpdateRecordingCollection(ObservableCollection<ObrinixRecordingSchedule> recordingCollection)
        {
            // The collection is stored by reference, so later edits to it are seen by
            // GetEgpItemStatus without another update.
            this.ObrinixRecordingCollection = recordingCollection;
        }
    }
}
