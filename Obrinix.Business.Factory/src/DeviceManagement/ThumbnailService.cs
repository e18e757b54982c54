/*
 * Gives callers thumbnail maps and single thumbnails of a recorded item from one device by
 * forwarding each request to that device's thumbnail agent. Each public method wraps its call in a
 * MethodInOut scope that logs the device name and arguments on entry and a result before leaving.
 * Asynchronous requests return the agent's handle for later cancellation, and their results arrive
 * as agent events that this service re-raises as its own. The agent is taken from the device in
 * the constructor and again in UpdateDevice, each time followed by subscribing to its events.
 */
namespace Obrinix.Business.DeviceManagement
{
    using System;
    using Obrinix.Common;
    using Obrinix.Data;
    using Obrinix.Common.Utility;

    internal class ThumbnailService : EventRaiserBase, IThumbnailService
    {
        static private ILogger logger = LoggerManager.Create(LoggerConfig.Camera);

        /// <summary>
        /// Supplies the name shown in every log line and the agent; UpdateDevice replaces both
        /// together.
        /// </summary>
        private IDevice iDevice = null;
        private IThumbnailAgent agent = null;

        public ThumbnailService(IDevice iDevice)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] ctor({0})", new object[] { iDevice.Properties.Name }))
            {
                // The agent must be assigned before PrepareEventHandler, which subscribes to it.
                this.iDevice = iDevice;
                this.agent = iDevice.ThumbnailAgent;

                PrepareEventHandler();
                mio.Result("");
            }
        }

        public event System.EventHandler<AsyncEventWithDataArgs<int>> GetThumbnailMapProgressUpdated;
        public event System.EventHandler<AsyncEventWithDataArgs<ThumbnailMap>> GetThumbnailMapCompleted;
        public event System.EventHandler<AsyncEventWithDataArgs<Thumbnail>> GetThumbnailCompleted;

        public object GetThumbnailMapAsync(Record record)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] GetThumbnailMapAsync({1})", new object[] { iDevice.Properties.Name, record.title }))
            {
                // The handle is opaque here; callers pass it back to CancelGetThumbnailMapAsync,
                // and results come through GetThumbnailMapCompleted and
                // GetThumbnailMapProgressUpdated.
                object handle = agent.GetThumbnailMapAsync(record);
                mio.Result("");
                return handle;
            }
        }

        public void CancelGetThumbnailMapAsync(object handle)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] CancelGetThumbnailMapAsync()", new object[] { iDevice.Properties.Name }))
            {
                agent.CancelGetThumbnailMapAsync(handle);
                mio.Result("");
            }
        }

        public byte[] GetThumbnail(Record record, string thumbnailId)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] GetThumbnail({1}, {2})", new object[] { iDevice.Properties.Name, record.title, thumbnailId }))
            {
                // The agent may return null; the log then reads "dat.Length=null", while a
                // 2048-byte image logs "dat.Length=2048".
                byte[] dat = agent.GetThumbnail(record, thumbnailId);
                {
                    mio.Result(string.Format("dat.Length={0}", dat == null ? "null" : dat.Length.ToString()));
                    return dat;
                }
            }
        }

        public object GetThumbnailAsync(Record record, string thumbnailId)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] GetThumbnailAsync({1}, {2})", new object[] { iDevice.Properties.Name, record.title, thumbnailId }))
            {
                object handle = agent.GetThumbnailAsync(record, thumbnailId);
                mio.Result("");
                return handle;
            }
        }

        public void CancelGetThumbnailAsync(object handle)
        {
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] CancelGetThumbnailAsync()", new object[] { iDevice.Properties.Name }))
            {
                agent.CancelGetThumbnailAsync(handle);
                mio.Result("");
            }
        }

        public void UpdateDevice(IDevice iDevice)
        {
            // The log shows the current device name first, then the incoming one.
            using (MethodInOut mio = new MethodInOut("[{0}][ThumbnailService] UpdateDevice({1})", new object[] { this.iDevice.Properties.Name, iDevice.Properties.Name }))
            {
                this.iDevice = iDevice;
                this.agent = iDevice.ThumbnailAgent;

                PrepareEventHandler();
                mio.Result("");
            }
        }

        /// <summary>
        /// Each lambda reads the service's event field when the agent raises, so handlers added to
        /// this service later still receive results; every call adds another set of subscriptions
        /// to the current agent.
        /// </summary>
        private void PrepareEventHandler()
        {
            agent.GetThumbnailMapCompleted += (s, e) => { FireEvent(GetThumbnailMapCompleted, e); };
            agent.GetThumbnailCompleted += (s, e) => { FireEvent(GetThumbnailCompleted, e); };
            agent.GetThumbnailMapProgressUpdated += (s, e) => { FireEvent(GetThumbnailMapProgressUpdated, e); };
        }

    }
}
