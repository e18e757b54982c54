/*
 * Wraps a device's EPG service to refresh and prune guide data, and reports refresh outcomes
 * through one Completed event. Update checks the device connection, then EpgStoreStart sends a
 * pass-through configuration request. Only after that request succeeds is the EPG update started
 * and its completion forwarded. Both the request handler and the update handler unsubscribe
 * themselves, so each Update call wires up one completion. ClearOldData removes expired events and
 * their dependent rows in one SQL batch, then compacts the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;




namespace Obrinix.Presentation.GuidePlugin.GuidePluginUILogic
{
    public class EPGTransportData : EventRaiserBase
    {
        private DeviceService localds = null;

        public event EventHandler<AsyncEventWithNoDataArgs> Completed;

        private PresentationLog log = new PresentationLog(LoggerConfig.Guide);

        public EPGTransportData(DeviceService ds)
        {
            this.localds = ds;
            log.Info("EPGTransportData construct", this);
        }

        private void UpdateAsyncEventHandler(object sender, AsyncEventWithNoDataArgs @event)
        {
            log.Warning("UpdateAsyncEventHandler IN", this);
            // Unsubscribes before forwarding, so a later update on the same EpgService does not
            // raise Completed again for this call.
            localds.EpgService.Completed -= UpdateAsyncEventHandler;
            base.FireEvent(Completed, @event);
            log.Warning("UpdateAsyncEventHandler OUT", this);
        }
        public void Update()
        {
            // When the device is offline, Completed fires right away with no error and a false
            // flag, and no request is sent.
            if (!ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(this.localds))
            {
                log.Warning("Update offline ds is return", this);
                base.FireEvent(Completed, new AsyncEventWithNoDataArgs(null, false, null));
                return;
            }
            log.Warning("Update IN", this);
            EpgStoreStart();
            log.Warning("Update OUT", this);
        }
        public void CancelUpdate()
        {
            log.Warning("CancelUpdate IN", this);
            // Cancels only an update that is already running. Otherwise nothing happens and no
            // event is raised from here.
            if (localds.EpgService.IsUpdating)
            {
                localds.EpgService.CancelUpdateAsync();
            }
            log.Warning("CancelUpdate OUT", this);
        }
        public void Recover()
        {
            log.Warning("Recover IN", this);
            localds.EpgService.Recover();
            log.Warning("Recover OUT", this);
        }

        public void ClearOldData(DateTime nowdate)
        {
            log.Warning("ClearOldData IN", this);
            // Builds a zero-padded 24-hour timestamp, a four-digit year followed by two-digit
            // fields, in the text form that datetime() compares against end_time.
            string time = string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                    nowdate.Year,
                    nowdate.Month,
                    nowdate.Day,
                    nowdate.Hour,
                    nowdate.Minute,
                    nowdate.Second);
            string order = string.Format("delete from extend where eit_id in (select eit_id from events where datetime('{0}') > end_time);", time);
            order += string.Format("delete from content where eit_id in (select eit_id from events where datetime('{0}') > end_time);", time);
            order += string.Format("delete from audio where eit_id in (select eit_id from events where datetime('{0}') > end_time);", time);
            order += string.Format("delete from series where eit_id in (select eit_id from events where datetime('{0}') > end_time);", time);
            order += string.Format("delete from linked_descs where description_id in (select description_id from events where datetime('{0}') > end_time);", time);
            order += string.Format("delete from ldt_extend where description_id in (select description_id from events where datetime('{0}') > end_time);", time);
            // Events are deleted last because each earlier statement finds its expired rows
            // through a subquery on events. Deleting events first would leave the dependent rows
            // behind.
            order += string.Format("delete from events where eit_id in (select eit_id from events where datetime('{0}') > end_time);", time);
            localds.EpgService.Modify(order);
            // VACUUM is queued asynchronously after the deletes, and its result callback ignores
            // any rows.
            localds.EpgService.ExecuteQueryAsync("VACUUM", new Func<IEnumerator<EpgEvent>, object>((e) => { return null; }));
            log.Warning("ClearOldData OUT", this);
        }

        private void EpgStoreStart()
        {
            log.Warning("EpgStoreStart IN", this);
            IPassThroughAccess pass = localds.CreateConfigService();
            EventHandler<AsyncEventWithDataArgs<object>> handle = null;
            handle = (s, e) => {
                // Removes itself on the first call, so later completions on the same config
                // service do not run it again.
                pass.Completed -= handle;
                log.Warning("EpgStartHandle IN", this);
                if (e != null&&e.Error==null)
                {
                    // Subscribed even when an update is already running, so the completion of that
                    // update is forwarded instead of starting a second one.
                    localds.EpgService.Completed += UpdateAsyncEventHandler;
                    if (!localds.EpgService.IsUpdating)
                    {
                        localds.EpgService.UpdateAsync();
                    }
                }
                else if(e==null)
                {
                    // A null argument is reported as a plain Exception, so callers still receive
                    // an error.
                    base.FireEvent(Completed, new AsyncEventWithNoDataArgs(new Exception(), false, null));
                }
                else
                {
                    base.FireEvent(Completed, new AsyncEventWithNoDataArgs(e.Error, false, null));
                }
                log.Warning("EpgStartHandle OUT", this);
            };
            pass.Completed += handle;
            pass.ProcessAsync(new EpgStoreStartRequest(99, 1), null);
            log.Warning("EpgStoreStart OUT", this);
        }
    }
}
