/*
 * Sends title modify and delete requests to a device's title service and passes the results on
 * through this model's events. Both paths find the device the same way: a record with a null
 * DeviceId goes to the first local device, and any other record is looked up by its id. Each
 * request subscribes a handler before the async call, and that handler removes itself when it
 * runs. Deletion works through a list one record at a time. The handler for each response removes
 * the finished record and calls DeleteRecordEx again, so the next request goes out only after the
 * previous response. The _DeleteStop field carries the stop state across these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common;
using Obrinix.Business;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Setting.WebApi;


namespace Obrinix.Presentation.VideoPlugin
{
    internal class VideoPluginModel
    {
        #region TitleModify

        public event EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> TitleModify;

        /// <summary>
        /// recordOrigin identifies which title to change. Only title, protectFlag, newFlag,
        /// IsFavorite and IsWatchLater are taken from modifyRecord. If there is no device manager,
        /// device or title service, the method returns without raising TitleModify.
        /// </summary>
        public void ModifyRecord(Record recordOrigin, Record modifyRecord)
        {
            DeviceService ds = null;
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dm == null)
            {
                return;
            }
            if (recordOrigin.DeviceId == null)
            {
                // LINQ First() throws when the local device collection is empty.
                ds = dm.LocalDeviceCollection.First();
            }
            else
            {
                ds = dm.GetDeviceServiceFromAllDeviceByID(recordOrigin.DeviceId);
            }

            if (ds == null)
            {
                return;
            }

            ITitleService service = ds.TitleService;
            if (service != null)
            {
                EventHandler<AsyncEventWithDataArgs<TitleUpdateResponse>> handler = null;
                // The handler is first set to null so the lambda can refer to itself when it
                // unsubscribes. It detaches before forwarding. Otherwise each call would add
                // another handler, and every later Modified event would be forwarded once per
                // earlier call.
                handler = (s, e) =>
                {
                    service.Modified -= handler;

                    if (this.TitleModify != null)
                    {
                        this.TitleModify(s, e);
                    }
                };
                // The handler is attached before ModifyAsync starts, so a response cannot arrive
                // before anyone is listening.
                service.Modified += handler;

                service.ModifyAsync(new TitleModifyRequest(recordOrigin, modifyRecord.title, modifyRecord.protectFlag, modifyRecord.newFlag,modifyRecord.IsFavorite, modifyRecord.IsWatchLater));
            }
        }

        #endregion

        #region TitleDelete
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<Record, AsyncEventWithDataArgs<TitleDeleteResponse>>>> TitleDelete;
        public event EventHandler<AsyncEventWithNoDataArgs> TitleDeleteComplete;
		/// <summary>
		/// Set to true when the last record handled was skipped because its device was not found,
		/// or when the service returned null data. When the list runs out, it decides whether
		/// TitleDeleteComplete gets this or null as sender. Before any deletion it is false.
		/// </summary>
		private bool _DeleteStop;
        /// <summary>
        /// 削除を行う
        /// </summary>
        /// <param name="recordlist"></param>
		public void DeleteRecord(List<Record> recordlist)
        {
			List<Record> delrecordlist = new List<Record>();
			foreach (Record item in recordlist)
            {
					delrecordlist.Add(item);
            }
			DeleteRecordEx(delrecordlist);
                
        }
		private void DeleteRecordEx(List<Record> recordlist)
        {
            using (MethodInOut m = new MethodInOut("[220433] DeleteRecordEx(recordList) recordList.Count={0}"
                                                    , recordlist == null ? "(null)" : recordlist.Count.ToString()
														))
            {
                try
                {
					// This is where the recursion ends. The event args are always null, and the
					// sender tells the outcome. For example, with two records where the first
					// deletes and the second's device is missing, the second pass sets _DeleteStop
					// to true, and the final empty call raises TitleDeleteComplete(null, null).
					if (recordlist.Count == 0)
                    {
                        if (this.TitleDeleteComplete != null)
                        {

                            if (_DeleteStop == true)
                            {
                                m.Info("this.TitleDeleteComplete(null, null) _DeleteStop is true"
                                    );
                                this.TitleDeleteComplete(null, null);
                            }
                            else
                            {
                                m.Info("this.TitleDeleteComplete(null, null) _DeleteStop is false"
                               );
                                this.TitleDeleteComplete(this, null);
                            }
                        }
                        else
                        {
                            m.Info("xxx this.TitleDeleteComplete == null"
                               );

                        }
                        m.Result("root (recordlist.Count == 0)"
                                                        );
                        return;

                    }
                    DeviceService ds = null;
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    if (dm == null)
                    {
                        // Returning here raises neither TitleDelete nor TitleDeleteComplete.
                        m.Result("root (null == dm)"
                                                        );
                        return;
                    }
                    //一番上のアイテムをライブラリから削除
                    Record record = recordlist.ElementAt(0);
                    // The record at index 0 is the one deleted in this pass. The response handler
                    // captures it so it can remove the same instance later.
                    if (record.DeviceId == null)
                    {
                        m.Info("(record.DeviceId == null)"
                            );
                        ds = dm.LocalDeviceCollection.First();
                    }
                    else
                    {
                        m.Info("(record.DeviceId != null)"
                            );

                        ds = dm.GetDeviceServiceFromAllDeviceByID(record.DeviceId);

                    }
                    // The record is dropped without a request or a TitleDelete event, and
                    // processing moves on to the next record at once. A later record that finds
                    // its device sets _DeleteStop back to false.
                    if (ds == null)
                    {
                        _DeleteStop = true;
                        recordlist.Remove(record);
                        DeleteRecordEx(recordlist);
                        m.Result("root (null == dsfind)"
                                                        );
                        return;
                    }
                    _DeleteStop = false;
                    ITitleService service = ds.TitleService;
                    // If the title service is null, the else branch only logs. No request is sent,
                    // the list is not shortened, and TitleDeleteComplete is not raised.
                    if (service != null)
                    {
                        m.Info("(ts != null)"
                            );

                        EventHandler<AsyncEventWithDataArgs<TitleDeleteResponse>> handler = null;
                        // A response with null Data clears every remaining record, so the next
                        // DeleteRecordEx call immediately raises completion with a null sender. A
                        // response with data first clears chapter info for a local-device record,
                        // then removes the record. TitleDelete fires in both cases with the record
                        // paired with the original response args.
                        handler = (s, e) =>
                        {
                            using (MethodInOut m2 = new MethodInOut("[220433] DeleteRecordEx() - handler (ts.Deleted)"))
                            {
                                try
                                {
                                    service.Deleted -= handler;
                                    if (e.Data == null)
                                    {
                                        m2.Info("(e.Data == null)"
                                            );
                                        _DeleteStop = true;
                                        recordlist.Clear();
                                    }
                                    else
                                    {
                                        m2.Info("(e.Data != null)"
                                            );

                                        DeleteHddRecordChapter(record);
                                        recordlist.Remove(record);

                                    }
                                    if (this.TitleDelete != null)
                                    {
                                        m2.Info("(this.TitleDelete())"
                                            );
                                        this.TitleDelete(this, new AsyncEventWithDataArgs<KeyValuePair<Record, AsyncEventWithDataArgs<TitleDeleteResponse>>>(new KeyValuePair<Record, AsyncEventWithDataArgs<TitleDeleteResponse>>(record, e), null));
                                    }

                                    m2.Info("(DeleteRecordEx())"
                                                                    );
                                    // Calling again from inside the handler is what makes the
                                    // deletes run one after another. The next request starts on
                                    // whatever thread raised Deleted.
                                    DeleteRecordEx(recordlist);

                                }
                                catch (Exception ex)
                                {
                                    m2.Error(ex);
                                    throw;
                                }
                                m2.Result("");
                            }
                        };
                        // The handler is attached before DeleteAsync, as in ModifyRecord, so a
                        // fast response is not missed.
                        service.Deleted += handler;
                        m.Info("ts.DeleteAsync(record) record.id={0}"
                                                         , record == null ? "(null)" : record.id);

                        service.DeleteAsync(record);
                    }
                    else
                    {
                        m.Info("xxx (ts == null)"
                          );
                    }
                }
                catch (Exception ex)
                {
                    m.Error(ex);
                    throw;
                }
                m.Result("");
            }
        }

        /// <summary>
        /// HDDの番組を削除するならチャプターの情報を消す処理をPCから命令を送る
        /// </summary>
        /// <param name="record"></param>
        private void DeleteHddRecordChapter(Record record)
        {
            // Runs only for records whose DeviceId equals ApplicationInformation.LocalDeviceId.
            // Any exception, including one from First() on an empty collection, is swallowed, so
            // chapter cleanup cannot stop the delete chain.
            if (record.DeviceId != null && record.DeviceId.Equals(ApplicationInformation.LocalDeviceId))
            {
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                if (dm == null)
                {
                    return;
                }
                try
                {
                    DeviceService ds = dm.LocalDeviceCollection.First();
                    ds.PcMoveService.DeleteChapterAsync(record);
                }
                catch (Exception)
                {
                    //何もしない
                }
            }
        }
        #endregion

    }
}
