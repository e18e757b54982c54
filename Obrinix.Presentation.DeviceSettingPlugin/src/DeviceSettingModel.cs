/*
 * Wraps a device's configuration service: the constructor asks the DeviceService for it,
 * ProcessAsync and Cancel pass calls through to it, and its Completed event is re-raised from this
 * model with the model as sender. If the device throws NotSupportedException, the model still
 * works but does nothing.
 */
using System;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    class DeviceSettingModel
    {
        private DeviceService _device;
        private IPassThroughAccess _config;
        private EventHandler<AsyncEventWithDataArgs<Object>> _configCompletedHandler;

        public event EventHandler<AsyncEventWithDataArgs<Object>> Completed;

        public DeviceSettingModel(DeviceService device)
        {
            _device = device;
            Setup();
        }

        public Object ProcessAsync(Object obj, Object arg = null)
        {
            if (_config != null)
            {
                return _config.ProcessAsync(obj, arg);
            }
            // With no config service, this returns a new empty object rather than null, and
            // Completed is never raised.
            return new Object();
        }

        public void Cancel(Object handle)
        {
            if (_config != null)
            {
                _config.Cancel(handle);
            }
        }

        private void Setup()
        {
            try
            {
                _config = _device.CreateConfigService();
                // The handler is kept in a field so UnSetup can detach this same delegate
                // instance. The event args pass through unchanged.
                _configCompletedHandler = (s, e) =>
                {
                    if (Completed != null)
                    {
                        Completed(this, e);
                    }
                };
                _config.Completed += _configCompletedHandler;
            }
            catch (NotSupportedException)
            {
                // サポートしていないことは、処理の必要なし。
            }
        }

        public void UnSetup()
        {
            if (_config != null)
            {
                if (_configCompletedHandler != null)
                {
                    _config.Completed -= _configCompletedHandler;
                }
            }
        }
    }
}
