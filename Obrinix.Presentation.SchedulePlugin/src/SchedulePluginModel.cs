/*
 * Deletes a batch of failed-recording entries one at a time, each through the fail-recording
 * service of the device it belongs to. Each call handles the first entry of the list. The answer
 * handler removes that entry, raises FailRecordDeleted for it and calls the method again with what
 * is left. STB devices send a token with each request, and error codes 4200 and -4 bring up a
 * login dialog followed by a retry. The _IsStopDelete flag is shared across the chain and decides
 * which sender the final completion event carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Business;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.SchedulePlugin
{
    class SchedulePluginModel
    {
        #region Deleted异常录画管理

        /// <summary>
        /// Set when an entry's device is not found or a delete reports an error; when the list runs
        /// empty, completion is then raised with a null sender instead of this model.
        /// </summary>
        private bool _IsStopDelete = false;
        public event EventHandler<AsyncEventWithDataArgs<KeyValuePair<FailRecord, AsyncEventWithDataArgs<RecNgListDeleteResponse>>>> FailRecordDeleted;
        public event EventHandler<AsyncEventWithNoDataArgs> FailRecordDeletedComplete;
        public void DeleteFailRecord(List<FailRecord> failrcList)
        {
            _IsStopDelete = false;
            // The chain removes entries as it goes, so it works on a copy and leaves the caller's
            // list as it was.
            List<FailRecord> lst = new List<FailRecord>();
            foreach (FailRecord fr in failrcList)
            {
                lst.Add(fr);
            }
            DeleteFailRecordEx(lst);
        }
        private void DeleteFailRecordEx(List<FailRecord> failrcListT)
        {
            // An empty list ends the chain; for example, three clean deletes give three
            // FailRecordDeleted events and then completion with sender this.
            if (failrcListT.Count == 0)
            {
                if (FailRecordDeletedComplete != null)
                {
                    if (_IsStopDelete)
                        FailRecordDeletedComplete(null, null);
                    else
                        FailRecordDeletedComplete(this, null);
                }
                return;
            }
            IDeviceManager dmodel = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (dmodel == null)
            {
                // Returns without raising FailRecordDeletedComplete.
                return;
            }
            DeviceService dsfind = null;
            // Later entries wait until this entry's answer arrives.
            FailRecord frc = failrcListT.ElementAt(0);
            dsfind = dmodel.GetDeviceServiceFromAllDeviceByID(frc.DeviceId);
            if (dsfind == null)
            {
                // An entry whose device is unknown is skipped without an event, and the batch goes
                // on but is marked as stopped.
                failrcListT.Remove(frc);
                _IsStopDelete = true;
                DeleteFailRecordEx(failrcListT);
                return;
            }
            String token = null;
            if (dsfind.Properties.DeviceType == Common.DeviceType.DEVICE_TYPE_STB)
            {
                // For any other device type the token stays null.
                token = dsfind.RecordingScheduleService.GetStbToken();
            }
            IFailRecordingService fs = dsfind.FailRecordingService;
            if (fs != null)
            {
                // Declared before it is assigned so that the lambda can detach itself; detaching
                // first means a later answer from the same service does not run this handler
                // again.
                EventHandler<AsyncEventWithDataArgs<RecNgListDeleteResponse>> hander = null;
                hander = (s, e) =>
                {
                    fs.Deleted -= hander;
                    if (e != null && e.Error == null && e.Data != null)
                    {
                        //stb重新登录
                        if (e.Data.errorcode == 4200 || e.Data.errorcode == -4)
                        {
                            if (LoginStb(e.Data.errorcode, dsfind, out token))
                            {
                                // The retry reattaches this same handler and sends the same id
                                // with the new token, so its answer is handled here again.
                                fs.Deleted += hander;
                                fs.DeleteAsync(new RecNgListDeleteRequest(frc.id, token));
                                return;
                            }
                            else
                            {
                                // A cancelled login is reported as an empty response without
                                // error, which names no deleted id (the entry stays on the list),
                                // and the batch goes on to the next one.
                                e = new AsyncEventWithDataArgs<RecNgListDeleteResponse>(new RecNgListDeleteResponse(), null, false);
                            }
                        }
                    }
                    if (e.Error != null)
                    {
                        _IsStopDelete = true;
                        // Clearing the list makes the recursive call below end the chain at once,
                        // with a null sender.
                        failrcListT.Clear();
                    }
                    else
                    {
                        failrcListT.Remove(frc);
                    }
                    if (FailRecordDeleted != null)
                    {
                        // The entry is both the sender and the key of the pair, which also carries
                        // the answer.
                        FailRecordDeleted(frc, new AsyncEventWithDataArgs<KeyValuePair<FailRecord, AsyncEventWithDataArgs<RecNgListDeleteResponse>>>(new KeyValuePair<FailRecord, AsyncEventWithDataArgs<RecNgListDeleteResponse>>(frc, e)));
                    }
                    DeleteFailRecordEx(failrcListT);
                    return;
                };
                // Attached before the request is sent, so an answer raised during DeleteAsync is
                // not missed.
                fs.Deleted += hander;
                fs.DeleteAsync(new RecNgListDeleteRequest(frc.id, token));
            }
        }

        /// <summary>
        /// Asks for the STB login again (-4: edit it, 4200: a new one); true with the new token
        /// when the user logged in. (A method of its own, so that the delete's answer handler
        /// compiles where the dialog's type does not load.)
        /// </summary>
        private static bool LoginStb(int errorcode, DeviceService ds, out string token)
        {
            StbLoginDialog dialog = new StbLoginDialog();
            StbLoginDialog.Mode edit = errorcode == -4 ? StbLoginDialog.Mode.EDIT : StbLoginDialog.Mode.NEW;
            MessageReturn mr = dialog.ShowLoginDialog(edit, ds);
            // The token is read even when the login is cancelled, but the caller uses it only when
            // this returns true.
            token = dialog.Token;
            return mr == MessageReturn.OK;
        }
        #endregion
    }
}
