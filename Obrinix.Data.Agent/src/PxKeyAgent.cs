/*
 * Runs one key download at a time through DtcpIpKey and reports its outcome as a DownloadCompleted
 * event on the UI context. The monitor field serves as the busy flag. A per-download token lets a
 * finishing download clear that flag only while no newer download has replaced it. Failures are
 * translated into the exception carried by the event.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Pixela.DMx;
using Obrinix.Common;
using PxProxyInfo = Pixela.DMx.ProxyInfo;
using PxProtocolType = Pixela.DMx.ProtocolType;

namespace Obrinix.Data.Agent
{
    internal sealed class PxKeyAgent : Obrinix.Common.Utility.EventRaiserBase, IKeyAgent
    {
        private IAsyncMonitor monitor;
        /// <summary>
        /// Identity of the latest download; each callback compares the token it captured with this
        /// before touching monitor.
        /// </summary>
        private object downloadToken;

        public PxKeyAgent()
        {
        }

        public event EventHandler<Obrinix.Common.AsyncEventWithNoDataArgs> DownloadCompleted;

        public bool IsDownloading
        {
            get
            {
                return monitor != null;
            }
        }

        public bool HasKey
        {
            get
            {
                return DtcpIpKey.HasKey;
            }
        }

        /// <summary>
        /// The proxy is converted before the busy check, and a second call while monitor is still
        /// set throws InvalidOperationException.
        /// </summary>
        public void DownloadKeyAsync(Common.Proxy proxy)
        {
            var pxProxy = PxUtility.GetProxy(proxy);

            if (IsDownloading)
            {
                throw new InvalidOperationException();
            }

            var token = new object();
            downloadToken = token;

            DtcpIpKey.BeginDownloadKey(pxProxy, result =>
            {
                try
                {
                    DtcpIpKey.EndDownloadKey(result);
                }
                catch (KeyServerException e)
                {
                    // KeyServerException is mapped by error type: InvalidTime becomes
                    // InvalidTimeZoneException, Others is passed on unchanged, and every other
                    // type is wrapped in InvalidOperationException with the type name appended.
                    if (e.ErrorType == KeyServerErrorType.InvalidTime)
                    {
                        OnDownloadKeyCompletedRaised(new InvalidTimeZoneException("DtcpIpKey.EndDownloadKey exception\n" + e.Message + " " + e.ErrorType.ToString("G")), false, token);
                    }
                    else if (e.ErrorType == KeyServerErrorType.Others)
                    {
                        OnDownloadKeyCompletedRaised(e, false, token);
                    }
                    else
                    {
                        OnDownloadKeyCompletedRaised(new InvalidOperationException("DtcpIpKey.EndDownloadKey exception\n" + e.Message + " " + e.ErrorType.ToString("G")), false, token);
                    }
                    return;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation reports no error and sets the cancelled flag.
                    OnDownloadKeyCompletedRaised(null, true, token);
                    return;
                }
                catch (Exception e)
                {
                    OnDownloadKeyCompletedRaised(new InvalidOperationException("DtcpIpKey.EndDownloadKey exception\n" + e.Message), false, token);
                    return;
                }
                finally
                {
                    // Clears this download's monitor on every path, success included, before any
                    // outcome is reported.
                    if (downloadToken == token)
                    {
                        monitor = null;
                    }
                }
                // Reached only when EndDownloadKey returned without throwing.
                OnDownloadKeyCompletedRaised(null, false, token);
            }, null, out monitor);
        }

        public void CancelDownloadKeyAsync()
        {
            if (monitor != null)
            {
                monitor.Cancel();
                // Clearing here makes IsDownloading false at once. For example, cancel download A,
                // then start download B: if A's callback runs afterwards, its token differs from
                // B's, so it leaves B's monitor in place, yet it still raises its own completed
                // event.
                monitor = null;
            }
        }

        private void OnDownloadKeyCompletedRaised(Exception e, bool isCancelld, object token)
        {
            // The event is raised on the UI context at Background priority, and the monitor is
            // cleared there too if it still belongs to this download.
            Task.Factory.ExecuteOnUIContext(() =>
            {
                if (downloadToken == token)
                {
                    monitor = null;
                }
                this.FireEvent(DownloadCompleted, new Obrinix.Common.AsyncEventWithNoDataArgs(e, isCancelld, null));
            }, DispatcherPriority.Background);
        }
    }
}
