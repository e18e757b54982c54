using System;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;
using Pixela.DMx;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// The key of the protected storage media (SeeQVault) for PxSqvMoveAgent: its status, its
    /// download and its activation, reported through the same two events as the disc keys.
    /// </summary>
    internal sealed class PxNsmKeyHelper : EventRaiserBase
    {
        private IAsyncMonitor monitor;

        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;

        public event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        /// <summary>Reports whether the key is held: NoError, else NotReady (not downloaded).</summary>
        public void GetKeyStatusAsync(byte[] p1, byte[] p2)
        {
            DiscKeyStatus status = NsmKey.HasKey ? DiscKeyStatus.NoError : DiscKeyStatus.NotReady;
            FireEventOnUIContext(KeyStatusLoaded, new AsyncEventWithDataArgs<DiscKeyStatus>(status));
        }

        /// <summary>Downloads the key; the result comes through KeyStatusUpdated.</summary>
        public void DownloadKeyAsync()
        {
            if (monitor != null)
            {
                return;
            }
            NsmKey.BeginDownloadKey(null, ar =>
            {
                Exception err = null;
                bool cancelled = false;
                try
                {
                    NsmKey.EndDownloadKey(ar);
                }
                catch (KeyServerException)
                {
                    err = new WritingException(WritingEvent.PATCH_KEY_DL_DENY);
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                }
                catch (System.Exception)
                {
                    err = new WritingException(WritingEvent.ERR);
                }
                finally
                {
                    monitor = null;
                }
                FireEventOnUIContext(KeyStatusUpdated, new AsyncEventWithNoDataArgs(err, cancelled, null));
            }, null, out monitor);
        }

        public void ActivateKeyAsync(byte[] p1, byte[] p2)
        {
            this.NotifyKeyUse();
        }

        public void DeActivateKeyAsync(byte[] p1, byte[] p2)
        {
            this.NotifyKeyUse();
        }

        public void DeActivateKeyAllAsync(byte[] p1, byte[] p2)
        {
            this.NotifyKeyUse();
        }

        /// <summary>A key that isn't held can be neither activated nor deactivated.</summary>
        private void NotifyKeyUse()
        {
            Exception err = NsmKey.HasKey ? null : new WritingException(WritingEvent.ERR_NO_USABLE);
            FireEventOnUIContext(KeyStatusUpdated, new AsyncEventWithNoDataArgs(err, false, null));
        }
    }
}
