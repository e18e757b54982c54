/*
 * A selection panel with an area list and Setting and Cancel buttons. Once loaded, it focuses the
 * Setting button and registers the three controls with a focus manager. The control's KeyDown
 * handler forwards each key press to that manager through a private event. A separate handler
 * reports a pick by raising AreaDoubleClick.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Documents;
using Obrinix.Presentation.ComDef;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public partial class ISDeviceAreaSelectPanel : UserControl
    {
        event KeyDownEventHandler<KeyEventArgs> KeyDownEvent;
        ObrinixSettingFocusManager _focusManager = new ObrinixSettingFocusManager();

        public ISDeviceAreaSelectPanel()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                this.SettingButton.Focus();
                List<ObrinixSettingFocusElement> focuselementlist = new List<ObrinixSettingFocusElement>();
                focuselementlist.Add(new ObrinixSettingFocusElement(2, 0, this.AreaList));
                focuselementlist.Add(new ObrinixSettingFocusElement(1, 1, this.SettingButton));
                focuselementlist.Add(new ObrinixSettingFocusElement(1, 2, this.CancelButton));
                _focusManager.CreateRule(focuselementlist, null);
                // Removing before adding keeps the handler subscribed once, even if Loaded fires
                // again when the control is re-attached.
                this.KeyDownEvent -= _focusManager.KeyDownHandler;
                this.KeyDownEvent += _focusManager.KeyDownHandler;
            };
        }

        public EventHandler<AsyncEventWithNoDataArgs> AreaDoubleClick;
        void DeviceAreaSelectNextHandler(object sender, RoutedEventArgs e)
        {
            // Subscribers receive null event args, so they must not read them.
            if (this.AreaDoubleClick != null)
                this.AreaDoubleClick(this, null);
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.KeyDownEvent != null)
            {
                // The event's delegate takes the args by ref, so a handler may replace e for the
                // caller.
                this.KeyDownEvent(sender, ref e);
            }
        }
    }
}
