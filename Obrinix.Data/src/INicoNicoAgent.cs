/*
 * Contract of the INicoNicoAgent returned by IDataFactory.NicoNico, tied to WPF controls: Start
 * takes a UserControl panel and NicoDisplayPanel is a Grid. Channel lists reach callers as
 * ObservableCollection<NicoChannel> through Updated and FilterUpdated. A NicoNicoStatus comes
 * through Notify, and a bool comes through EnableChanged.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Obrinix.Common;
using System;

namespace Obrinix.Data
{
    public interface INicoNicoAgent
    {
        event System.EventHandler<AsyncEventWithDataArgs<NicoNicoStatus>>                        Notify;
        event System.EventHandler<AsyncEventWithDataArgs<bool>>                                  EnableChanged;
        event System.EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>>     Updated;
        event System.EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>>     FilterUpdated;

        void Stop();
        void Start(UserControl panel);
        bool IsEnabled { get; set; }
        int  AppNicoChannelNumber { get; set; }
        Grid NicoDisplayPanel { get; set; }
        string NicoChannelName { get; set; }
        ObservableCollection<NicoChannel> NicoChannelCollection { get; set; }
        void GetNicoChannels();
    }
}
