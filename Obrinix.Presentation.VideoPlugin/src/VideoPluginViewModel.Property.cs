/*
 * Keeps VideoCollection in step with the devices' title lists and renews title validity periods.
 * PrePareHandler subscribes to VideoCollectUpdate and VideoCollectComplete, then loads the titles
 * of every current device; devices found later arrive through dm_TitleLoadedEvent. Each update
 * goes through SetVideoCollection, which merges by device id and title id, and then through
 * SetStatusDescription, which tells the view to recount, regroup and refresh. DoUpdateValidPeriod
 * (the user command) and PreUpdateValidPeriod (the timer) share the isValidPeriodUpdating flag.
 * Each attaches a one-shot completion handler and hands a queue to UpdateValidPeriodQueue, which
 * renews one item per manager completion event and finally searches the local device again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// The title list the view binds to, and how the title services' results reach it.
    /// </summary>
    public partial class VideoPluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        /// <summary>Raised when a run of UpdateValidPeriod has gone through all its titles.</summary>
        public event Action UpdateValidPeriodCompletedEvent;

        /// <summary>Raised when VideoCollection has changed; the view sorts and filters again.</summary>
        public event RefreshDataCompletedEventHandler RefreshDataCompletedEvent;

        /// <summary>Raised with VideoCollection when the group headers must be built again.</summary>
        public event Action<ObservableCollection<ObrinixRecord>> RefreshGroupHeadInfoEvent;

        /// <summary>Tells the view the item count of a navigation filter.</summary>
        private ItemCountChangedEventHandler itemCountChangedHandler;

        /// <summary>Tells the view to refresh its status after a device stopped.</summary>
        private Action<bool> refreshStatusHandler;

        /// <summary>The titles of all devices.</summary>
        public ObservableCollection<ObrinixRecord> VideoCollection
        {
            // There is no setter, so the instance is never swapped; the view follows the
            // collection's own change notifications.
            get { return this._videoCollection; }
        }

        public ObservableCollection<VideoFilterItem> VideoFilterList
        {
            get { return this._videoFilterList; }
            set
            {
                // The notification is raised on every assignment, even when the same instance is
                // assigned again.
                this._videoFilterList = value;
                this.NotifyPropertyChanged("VideoFilterList");
            }
        }

        /// <summary>
        /// Assigned once by UpdateDeviceInforForUI while it is null; after that the list is edited
        /// in place.
        /// </summary>
        public ObservableCollection<DeviceFilterItem> DeviceInforForUI
        {
            get { return this._deviceInforForUI; }
            set
            {
                this._deviceInforForUI = value;
                this.NotifyPropertyChanged("DeviceInforForUI");
            }
        }

        public string RefreshButtonTooTipTetxt
        {
            get { return this._refreshButtonTooTipTetxt; }
            set
            {
                this._refreshButtonTooTipTetxt = value;
                this.NotifyPropertyChanged("RefreshButtonTooTipTetxt");
            }
        }

        public string VideoDataStatusDes
        {
            get { return this._videoDataStatusDes; }
            set
            {
                // SetStatusDescription writes this on every call: the empty-list resource text
                // when VideoCollection is empty, otherwise an empty string.
                this._videoDataStatusDes = value;
                this.NotifyPropertyChanged("VideoDataStatusDes");
            }
        }

        /// <summary>False until the first title load after ShowPluginUI has completed.</summary>
        public bool IsStartUpCollectDataCompleted { get; set; }

        public ITelemetry Telemetry
        {
            get
            {
                // The telemetry object is created on first access and then reused; the "PluginId"
                // property is added once, when it is created, so every later use carries it.
                return LazyInitializer.EnsureInitialized(ref this._telemetry, () =>
                {
                    var t = Common.Telemetry.Telemetry.CreateTelemetry();
                    t.Properties.Add("PluginId", "Video");
                    return t;
                });
            }
        }

        /// <summary>
        /// Joins the title services' results to VideoCollection and loads the titles of the
        /// devices known now; devices found later come through dm_TitleLoadedEvent.
        /// </summary>
        private void PrePareHandler()
        {
            // AppData is passed on only when it is a DeviceService; otherwise SetVideoCollection
            // looks the device up by each new record's DeviceId.
            this.VideoCollectUpdate += (s, e) =>
            {
                if (e == null || e.Data == null)
                {
                    return;
                }
                // No explicit delete list is given here, so only records whose deleted flag is set
                // leave the collection.
                bool changed = this.SetVideoCollection(e.Data, null, e.AppData as DeviceService);
                this.SetStatusDescription(changed);
            };

            this.VideoCollectComplete += (s, e) =>
            {
                this.IsStartUpCollectDataCompleted = true;
                // Passing false updates only the status text; no count, group-header or refresh
                // event is raised at completion.
                this.SetStatusDescription(false);
                // Home takes its unplayed titles from the loaded list.
                object[] outVar;
                // The returned values in outVar are not used.
                this._uiPluginMgr.SendMassMessage(PLUGINID.HOME, new object[] { this._videoCollection }, out outVar, EVENTID.EVENTID_recordfilechanged);
            };

            // The device filter is built before any titles are requested, so it already lists
            // every current device.
            this.UpdateDeviceInforForUI();

            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dm != null)
            {
                // ToList enumerates a snapshot of the device collection rather than the live
                // collection.
                foreach (DeviceService ds in dm.CurrentDeviceCollection.ToList())
                {
                    this.GetVideoList(ds, DATALOADMODE.ALL_LOAD);
                }
            }
        }

        /// <summary>A device's titles are loaded: the list takes them from the device.</summary>
        private void dm_TitleLoadedEvent(object sender, AsyncEventWithDataArgs<DeviceEventData> e)
        {
            // An error, a cancellation or a missing device drops the event without touching the
            // filter or the list.
            if (e == null || e.Error != null || e.Cancelled || e.Data == null || e.Data.ds == null)
            {
                return;
            }
            this.UpdateDeviceInforForUI();
            this.GetVideoList(e.Data.ds, DATALOADMODE.ALL_LOAD);
        }

        /// <summary>
        /// Merges titles into VideoCollection: a title marked deleted, or listed in deletedRecords,
        /// leaves it; a title already held (same device and id) is replaced; any other is added.
        /// Returns whether the collection changed.
        /// </summary>
        private bool SetVideoCollection(IList<Record> records, List<Record> deletedRecords, DeviceService ds = null)
        {
            // Accumulated with |= so that a single removal or merge anywhere marks the whole call
            // as changed.
            bool changed = false;

            if (deletedRecords != null)
            {
                foreach (Record record in deletedRecords)
                {
                    // Explicit deletions are applied before the incoming records are merged.
                    changed |= this.RemoveFromVideoCollection(record);
                }
            }

            if (records != null)
            {
                foreach (Record record in records)
                {
                    if (record == null)
                    {
                        continue;
                    }
                    if (record.deleted)
                    {
                        // This continue skips the changed = true below, so a deleted record that
                        // was not held leaves changed as it was.
                        changed |= this.RemoveFromVideoCollection(record);
                        continue;
                    }

                    int index = this.IndexInVideoCollection(record);
                    if (0 <= index)
                    {
                        ObrinixRecord held = this._videoCollection[index];
                        // When the held wrapper already points at this same instance, it is kept
                        // and only its ChangedCount goes up.
                        if (object.ReferenceEquals(held.Record, record))
                        {
                            held.ChangedCount++;
                        }
                        else
                        {
                            // A new instance for a held title gets a new wrapper with the old
                            // DataType and selection state, so local/online is not worked out
                            // again.
                            ObrinixRecord replacement = new ObrinixRecord(record, held.DataType);
                            replacement.IsSelected = held.IsSelected;
                            this._videoCollection[index] = replacement;
                        }
                    }
                    else
                    {
                        // A new title takes its device from the ds argument, or else from the
                        // device manager by DeviceId.
                        DeviceService device = ds;
                        if (device == null && record.DeviceId != null)
                        {
                            device = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
                        }
                        // A title counts as local when it has no DeviceId, when it carries the
                        // local device id, or when its device is of type LocalDevice. For example,
                        // a title whose DeviceId belongs to no known device is added as Online.
                        bool isLocal = record.DeviceId == null || record.DeviceId.Equals(ApplicationInformation.LocalDeviceId)
                            || (device != null && device.Properties.DeviceType == DeviceType.LocalDevice);
                        this._videoCollection.Add(new ObrinixRecord(record, isLocal ? DataSource.DataSource_Local : DataSource.DataSource_Online));
                    }
                    // Every non-null record that is not deleted sets changed, even when only
                    // ChangedCount moved.
                    changed = true;
                }
            }

            if (changed)
            {
                // DeposeVideoCollection runs once per merge, and only when something changed.
                this._videoCollection.DeposeVideoCollection(null);
            }
            return changed;
        }

        /// <summary>
        /// This is a linear scan matching on both DeviceId and id. It returns the first match, or
        /// -1 when there is none, so merging m records into n titles costs up to n×m comparisons.
        /// </summary>
        private int IndexInVideoCollection(Record record)
        {
            for (int i = 0; i < this._videoCollection.Count; i++)
            {
                Record held = this._videoCollection[i].Record;
                if (held != null && held.DeviceId == record.DeviceId && held.id == record.id)
                {
                    return i;
                }
            }
            return -1;
        }

        private bool RemoveFromVideoCollection(Record record)
        {
            int index = this.IndexInVideoCollection(record);
            if (index < 0)
            {
                return false;
            }
            ObrinixRecord held = this._videoCollection[index];
            this._videoCollection.RemoveAt(index);
            // The wrapper is also taken out of SelectionOrderItems, so the selection order never
            // refers to a title that is no longer listed.
            this.SelectionOrderItems.Remove(held);
            return true;
        }

        /// <summary>
        /// Sets the status text (no titles / none) and tells the view when the list has changed.
        /// </summary>
        private void SetStatusDescription(bool changed)
        {
            this.VideoDataStatusDes = this._videoCollection.Count == 0
                ? GetString.GetResourceFromResourceDictionary("M_VIDEOLIST_01_00") as string
                : string.Empty;

            if (changed)
            {
                // The order is count first, then group headers, then the view refresh that sorts
                // and filters again.
                this.RefreshVideoNaviContentCount();
                if (this.RefreshGroupHeadInfoEvent != null)
                {
                    this.RefreshGroupHeadInfoEvent(this._videoCollection);
                }
                if (this.RefreshDataCompletedEvent != null)
                {
                    this.RefreshDataCompletedEvent(true);
                }
            }
        }

        /// <summary>Redraws the titles' marks after a modify or rename and tells the view.</summary>
        private void UpdateObrinixVideoCollection(bool needSort = false)
        {
            // Unlike SetStatusDescription, this raises no count or group-header update; the
            // needSort value is passed straight to the view.
            this._videoCollection.DeposeVideoCollection(null);
            if (this.RefreshDataCompletedEvent != null)
            {
                this.RefreshDataCompletedEvent(needSort);
            }
        }

        /// <summary>
        /// The device filter: all devices, then each current device. Once made, the list is
        /// changed in place, so the box keeps the device chosen while that device is listed.
        /// </summary>
        private void UpdateDeviceInforForUI()
        {
            var items = new ObservableCollection<DeviceFilterItem>();
            // The "all devices" entry carries an empty device id. It appears in every rebuilt
            // list, so the diff below always keeps it.
            items.Add(new DeviceFilterItem(GetString.GetResourceFromResourceDictionary("W_G_COMMON_FILTER_01") as string, string.Empty));

            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dm != null)
            {
                foreach (DeviceService ds in dm.CurrentDeviceCollection.ToList())
                {
                    if (ds != null && ds.Properties != null)
                    {
                        items.Add(new DeviceFilterItem(ds.Properties.Name, ds.Properties.Id));
                    }
                }
            }
            // Only the first call assigns a new list; later calls diff by DeviceId, so the bound
            // list instance stays the same.
            if (this.DeviceInforForUI == null)
            {
                this.DeviceInforForUI = items;
                return;
            }
            // ToList takes the stale entries first, so removing them does not alter the sequence
            // being enumerated. Entries are compared by id only, so a kept device keeps its
            // original name.
            foreach (DeviceFilterItem gone in this.DeviceInforForUI.Where(o => !items.Any(n => n.DeviceId == o.DeviceId)).ToList())
            {
                this.DeviceInforForUI.Remove(gone);
            }
            // New devices are appended at the end, so the list order can differ from the device
            // manager's order.
            foreach (DeviceFilterItem added in items.Where(n => !this.DeviceInforForUI.Any(o => o.DeviceId == n.DeviceId)))
            {
                this.DeviceInforForUI.Add(added);
            }
        }

        /// <summary>The list's selection is kept on the titles, so it survives a re-sort.</summary>
        private void SetObrinixVideoCollectionIsSelectedProperty(List<ObrinixRecord> selectedRecords)
        {
            foreach (ObrinixRecord record in this._videoCollection)
            {
                // A null list clears the selection from every title.
                record.IsSelected = selectedRecords != null && selectedRecords.Contains(record);
            }
        }

        /// <summary>Tells the view how many titles the list holds.</summary>
        private void RefreshVideoNaviContentCount()
        {
            if (this.itemCountChangedHandler != null)
            {
                // Titles without a Record, or marked deleted, are left out, and the count is
                // always reported under the DEVICEALL filter.
                int count = this._videoCollection.Count(r => r.Record != null && !r.Record.deleted);
                this.itemCountChangedHandler(count, PLUGINID.VIDEO, FILTERLISTID.DEVICEALL);
            }
        }

        /// <summary>
        /// Renews the validity period of the given local titles one after another, then raises
        /// UpdateValidPeriodCompletedEvent.
        /// </summary>
        private void UpdateValidPeriod(List<ObrinixRecord> records)
        {
            // An empty or all-null input gives an empty queue, and UpdateValidPeriodQueue then
            // raises the completion event at once.
            var queue = new Queue<object>();
            foreach (ObrinixRecord record in records)
            {
                if (record != null && record.Record != null)
                {
                    queue.Enqueue(record.Record);
                }
            }
            this.UpdateValidPeriodQueue(queue);
        }

        /// <summary>The "update validity" command of the list on the selected titles.</summary>
        public void DoUpdateValidPeriod(List<ObrinixRecord> records)
        {
            // A rejected call raises no completion event and leaves the flag unchanged.
            if (records == null || records.Count == 0 || this.isValidPeriodUpdating)
            {
                return;
            }

            this.isValidPeriodUpdating = true;
            // The handler is declared first, so the lambda can refer to itself to unsubscribe.
            Action handle = null;
            handle = () =>
            {
                this.UpdateValidPeriodCompletedEvent -= handle;
                this.isValidPeriodUpdating = false;
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                // After all titles are processed, the first local device is searched again with
                // true passed to SearchVideoList.
                if (dm != null && dm.LocalDeviceCollection.Count != 0)
                {
                    this.SearchVideoList(dm.LocalDeviceCollection.First(), true);
                }
            };
            this.UpdateValidPeriodCompletedEvent += handle;
            this.UpdateValidPeriod(records);
        }

        /// <summary>
        /// Run by the validity timer: renews the local titles whose validity ends within a day.
        /// </summary>
        private void PreUpdateValidPeriod()
        {
            using (MethodInOut mio = new MethodInOut("[223507][VideoPluginViewModel] PreUpdateValidPeriod()"))
            {
                // The same flag as DoUpdateValidPeriod, so a timer run and a user run never
                // overlap.
                if (this.isValidPeriodUpdating)
                {
                    mio.Result("root (isValidPeriodUpdating)");
                    return;
                }

                // Only contents whose validity ends within one day are taken.
                var contents = ObrinixValidPeridManager.GetInstance().GetNearEexpirationContents(TimeSpan.FromDays(1));
                if (contents == null || contents.Count == 0)
                {
                    mio.Result("root (no content)");
                    return;
                }

                this.isValidPeriodUpdating = true;
                Action handle = null;
                handle = () =>
                {
                    this.UpdateValidPeriodCompletedEvent -= handle;
                    this.isValidPeriodUpdating = false;
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    if (dm != null && dm.LocalDeviceCollection.Count != 0)
                    {
                        this.SearchVideoList(dm.LocalDeviceCollection.First(), true);
                    }
                };
                this.UpdateValidPeriodCompletedEvent += handle;
                // The contents are copied into a new queue, which this chain then consumes.
                this.UpdateValidPeriodQueue(new Queue<object>(contents));
                mio.Result();
            }
        }

        private void UpdateValidPeriodQueue(Queue<object> queue)
        {
            // When the queue is empty, the chain ends; the completion handler clears the flag and
            // detaches itself.
            if (queue.Count == 0)
            {
                if (this.UpdateValidPeriodCompletedEvent != null)
                {
                    this.UpdateValidPeriodCompletedEvent();
                }
                return;
            }

            ObrinixValidPeridManager manager = ObrinixValidPeridManager.GetInstance();
            EventHandler<AsyncEventWithDataArgs<Record>> handler = null;
            // The result in e is ignored, so a failed renewal still moves on to the next item.
            handler = (s, e) =>
            {
                manager.UpdateValidPeriodAsyncCompleted -= handler;
                this.UpdateValidPeriodQueue(queue);
            };
            // Attached before the request, so a completion raised during the call itself is not
            // missed. For example, with items A and B: A is sent, its completion detaches the
            // handler and sends B, B's completion finds the queue empty and raises
            // UpdateValidPeriodCompletedEvent.
            manager.UpdateValidPeriodAsyncCompleted += handler;

            object next = queue.Dequeue();
            // Record items use the Record overload; any other queued object goes to the object
            // overload.
            Record record = next as Record;
            if (record != null)
            {
                manager.UpdateValidPeriod(record);
            }
            else
            {
                manager.UpdateValidPeriod(next);
            }
        }
    }
}
