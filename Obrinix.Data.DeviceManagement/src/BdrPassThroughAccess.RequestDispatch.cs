using System;
using System.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    sealed partial class BdrPassThroughAccess
    {
        /// <summary>
        /// Runs one request against the BDR: each request type goes to the handler of this class
        /// that answers it (SBRAS, XSRS or the device's port 60151). The handler's result is the
        /// event's Data; a failure is its Error; a request this class has no handler for fails with
        /// NotSupportedException. appData is passed back as AppData.
        /// </summary>
        private AsyncEventWithDataArgs<object> process(object arg, object appData, CancellationTokenSource cancel)
        {
            using (var _ = new MethodInOut("[{0}][BdrPassThroughAccess] process({1})",
                device.Properties.Name, arg == null ? "null" : arg.GetType().Name))
            {
                object data = null;
                Exception error = null;
                try
                {
                    if (cancel != null)
                    {
                        cancel.Token.ThrowIfCancellationRequested();
                    }
                    data = this.dispatch(arg, appData);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    _.Error(ex, "process");
                    error = ex;
                }
                var cancelled = cancel != null && cancel.IsCancellationRequested;
                _.Result("");
                return new AsyncEventWithDataArgs<object>(cancelled ? null : data, error, cancelled, null, appData);
            }
        }

        private object dispatch(object arg, object appData)
        {
            var channelList = arg as ChannelListGetRequest;
            if (channelList != null)
            {
                return channelList.broadcastingType == (int)BroadcastingType.NetWork_Channel
                    ? this.channelListGetRequestForStb(channelList)
                    : this.channelListGetRequestForBdr(channelList);
            }
            var boxStatus = arg as BoxStatusListGetRequest;
            if (boxStatus != null)
            {
                return this.boxStatusListGetRequest(boxStatus, appData);
            }
            var titleDetail = arg as GetTitleDetailRequest;
            if (titleDetail != null)
            {
                return this.getTitleDetail(device.Properties.IPAddress, titleDetail.xsrsId);
            }
            if (arg is HDDListGetRequest)
            {
                // The internal HDD and the USB HDD, the two destinations getHDDList knows.
                var hdds = new System.Collections.Generic.List<HDDListGetResponse.Hdd>();
                foreach (var destination in new[] { "HDD", "USBHDD" })
                {
                    var hdd = this.getHDDList(device.Properties.IPAddress, destination);
                    if (hdd != null)
                    {
                        hdds.Add(hdd);
                    }
                }
                return new HDDListGetResponse { number = hdds.Count, HDD = hdds.ToArray() };
            }
            var hddInfo = arg as HDDInfoGetRequest;
            if (hddInfo != null)
            {
                // HDD ids as getHDDInfo gives them: 0 the internal HDD, 1 the USB HDD.
                var destination = hddInfo.id == 0 ? "HDD" : "USBHDD";
                return new HDDInfoGetResponse { HDD = this.getHDDInfo(device.Properties.IPAddress, destination) };
            }
            var thumbnailMap = arg as ThumbnailMapGetRequest;
            if (thumbnailMap != null)
            {
                return this.thumbnailMapGet(thumbnailMap.id, appData as Record);
            }
            var thumbnail = arg as RecordedContentThumbnailGetRequest;
            if (thumbnail != null)
            {
                return this.recordedContentThumbnailGet(thumbnail.id, thumbnail.thumbnailEntryId);
            }
            if (arg is RecordContentChpDataRequest)
            {
                // The chapter request carries the record as appData.
                return this.recordContentChpDataRequest((Record)appData);
            }
            throw new NotSupportedException(string.Format("BDR pass-through: {0}", arg == null ? "null" : arg.GetType().Name));
        }
    }
}
