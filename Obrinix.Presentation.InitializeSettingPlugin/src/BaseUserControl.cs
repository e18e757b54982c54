using System;
using System.Windows.Controls;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// control interface
    /// </summary>
    public interface IInitializeSettingViewMode 
    {
        /// <summary>
        /// End Async event
        /// </summary>
        event EventHandler<Common.AsyncEventWithDataArgs<InitializeSettingEndObject>> InitialEndEvent;

        /// <summary>
        /// show control on UI
        /// </summary>
        UserControl Control { get; set; }

        /// <summary>
        /// return  last panel  ID
        /// </summary>
        PanelID BackPanelID { get; set; }

        /// <summary>
        /// Show
        /// </summary>
        void Show();

        /// <summary>
        /// PanelMessage
        /// </summary>
        object PanelMessage { get; set; }

        /// <summary>
        /// UnRegiste ViewMode Event
        /// </summary>
        void UnRegistreViewModeEvent();


        /// <summary>
        /// 获取ISManager
        /// </summary>
        IInitialSettingManager ISManager { get; }
    }

    /// <summary>
    /// Basic Turn to next Panel interface
    /// </summary>
    public interface IInitialSettingPanel
    {
        /// <summary>
        /// Back panel ID
        /// </summary>
        PanelID BackPanelID { get; set; }

        /// <summary>
        /// Settable here, unlike the read-only ISManager of IInitializeSettingViewMode, so whoever
        /// creates a panel can hand it the manager.
        /// </summary>
        IInitialSettingManager ISManager { get; set; }
    }
}
