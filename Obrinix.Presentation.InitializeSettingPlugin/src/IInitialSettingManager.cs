using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// interface of  InitSetting Manager
    /// </summary>
    public interface IInitialSettingManager
    {
        /// <summary>
        /// control event
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<System.Windows.Controls.UserControl>> _transferEvent;

        /// <summary>
        /// The argument is untyped, so the interface does not fix what chooses the next or previous
        /// panel.
        /// </summary>
        void TransferToNextOrBackPanel(object obj);
        /// <summary>
        /// Carries only success or failure. Any finer end state must travel some other way.
        /// </summary>
        void InitializeSettingEnd(bool _isSuccess);

        #region properties

        /// <summary>
        /// window ID 有关 start panel,  该ID有会影响Device接续状态等
        /// </summary>
        PanelID StartID{ get; set; }

        /// <summary>
        /// Save the channel information, only  DTV  mode
        /// </summary>
        Dictionary<BroadcastingType, List<ChannelItem>> ChannelCol { get; set; }
        
        /// <summary>
        ///   active Panel ID
        /// </summary>
        PanelID ActiveID { get; set; }

        /// <summary>
        /// Telemetry handler.
        /// </summary>
        ITelemetry Telemetry { get; }

        #endregion
    }
}
