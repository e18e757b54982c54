/*
 * Drives the initial-setup wizard by turning panel IDs into view models and handing each panel's
 * control to a host through `_transferEvent`. Each view model is created on the first visit to its
 * panel, cached in `_viewModeDictionary`, and reused on later visits. All view models share one
 * `InitializeSettingModel`. `LoadFirstPanel` must run first, because it builds the `endHandler`
 * that every later view model subscribes to. End-of-setup results from the view models or from
 * `InitializeSettingEnd` reach the host through `_initializesetendEvent`, and panel changes and
 * the exit mode are sent to telemetry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using Obrinix.Common;
using System.Windows;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public class InitialSettingManager : IInitialSettingManager
    {
        /// <summary>
        /// 初始设定模块
        /// </summary>
        private InitializeSettingModel _isModule;

        /// <summary>
        /// Receives the control of the panel to display. With no subscriber,
        /// `TransferToNextOrBackPanel` still creates and caches view models but shows nothing and
        /// leaves `ActiveID` unchanged.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<UserControl>> _transferEvent;

        /// <summary>
        /// Maps the flag to `IS_SET_SUCCESS` or `IS_SET_FAIL` and raises `_initializesetendEvent`;
        /// it does nothing when no one is subscribed.
        /// </summary>
        public void InitializeSettingEnd(bool _isSuccess)
        {
            InitializeSetEndCode code = InitializeSetEndCode.IS_SET_FAIL;
            if (_isSuccess)
            {
                code = InitializeSetEndCode.IS_SET_SUCCESS; 
            }
            if (_initializesetendEvent != null)
            {
                _initializesetendEvent(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(code), null, false, null, null));
            }
        }
        /// <summary>
        /// Cache of one view model per panel. Entries are added only in `CreateSettingPanel` and
        /// never removed, so revisiting a panel reuses its view model and its state.
        /// </summary>
        private Dictionary<PanelID, IInitializeSettingViewMode> _viewModeDictionary = new Dictionary<PanelID, IInitializeSettingViewMode>();
        private PanelID _startid = PanelID.IS_WelcomPanel;
        public PanelID StartID
        {
            get
            {
                return this._startid;
            }
            set
            {
                this._startid = value;
            }
        }
        /// <summary>
        /// Updated only when a panel is actually handed to `_transferEvent`; it supplies the
        /// "CurrentPanel" value in navigation telemetry.
        /// </summary>
        private PanelID _activeID = PanelID.IS_WelcomPanel;
        public PanelID ActiveID
        {
            get
            {
                return this._activeID;
            }
            set
            {
                this._activeID = value;
            }
        }
        private Obrinix.Common.Telemetry.ITelemetry _telemetry;
        public Obrinix.Common.Telemetry.ITelemetry Telemetry
        {
            get
            {
                // Built once on first access, tagged with `PluginId`, and shared by every later
                // telemetry call from this manager.
                return LazyInitializer.EnsureInitialized(ref _telemetry, () =>
                {
                    var telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                    telemetry.Properties.Add("PluginId", "InitializeSetting");
                    return telemetry;
                });
            }
        }

        /// <summary>
        /// The model created here is passed to every view model, so all panels read and write the
        /// same setup state.
        /// </summary>
        public InitialSettingManager(PanelID id)
        {
            this._startid = id;
            this._isModule = new InitializeSettingModel();
        }

        /// <summary>
        /// 全チャンネル情報リスト（Key：放送メディア）
        /// </summary>
        public Dictionary<BroadcastingType, List<Presentation.ComDef.ChannelItem>> ChannelCol { get; set; }

        /// <summary>
        /// Raised with `IS_SET_SUCCESSNOCLOSE` when a finish panel is first created, with the
        /// relayed data from a view model's end event, and from `InitializeSettingEnd`.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> _initializesetendEvent;

        /// <summary>
        /// Entry point for the wizard. It must be called before any navigation, because view models
        /// subscribe `endHandler` when they are created; one created earlier would subscribe a null
        /// handler. For example, LoadFirstPanel(IS_WelcomPanel) navigates with to = from =
        /// IS_WelcomPanel and a boxed `true` as the panel message.
        /// </summary>
        public void LoadFirstPanel(PanelID id)
        {
            // Relays a view model's end result unchanged to this manager's own subscribers.
            endHandler = new EventHandler<Obrinix.Common.AsyncEventWithDataArgs<InitializeSettingEndObject>>((s, e) =>
            {
                //Close this Plugin,transfer infomation to uplever.
                if (_initializesetendEvent != null)
                {
                    this._initializesetendEvent(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(e.Data, null, false, null, null));
                }
            });
            this.TransferToNextOrBackPanel(new PanelMessageArgs(id, id, true));
        }

        /// <summary>
        /// TransferToNextOrBackPanel
        /// </summary>
        public void TransferToNextOrBackPanel(object obj)
        {
            IInitializeSettingViewMode mode = null;
            PanelID tempCurrentPanel = PanelID.IS_InvalidedPanel;
            PanelID tempFromPanelID = PanelID.IS_InvalidedPanel;
            Object panelMessage = null;

            // Any other argument type leaves the target as `IS_InvalidedPanel`.
            // `CreateSettingPanel` maps no view model to that ID, so the call then shows nothing.
            PanelMessageArgs args = obj as PanelMessageArgs;
            if (args != null)
            {
                tempCurrentPanel = args._panelToID;
                tempFromPanelID = args._panelFromID;
                panelMessage = args.OtherObject;
            }

            if (_viewModeDictionary != null)
            {
                // Linear search for a cached view model whose key is the target panel.
                foreach (KeyValuePair<PanelID, IInitializeSettingViewMode> t in _viewModeDictionary)
                {
                    // IDが一致する場合
                    if (t.Key == tempCurrentPanel)
                    {
                        mode = t.Value;
                        if (tempFromPanelID != PanelID.IS_InvalidedPanel)
                        {
                            mode.BackPanelID = t.Value.BackPanelID;
                        }
                        // A null message keeps the message the cached view model already holds;
                        // only a non-null one replaces it.
                        if (panelMessage == null)
                        {
                            break;
                        }
                        mode.PanelMessage = panelMessage;
                        break;
                    }
                }
            }
            // To Create New One
            if (mode == null)
            {
                // First visit to this panel: build, configure and cache its view model. The result
                // is null for an ID with no case.
                mode = CreateSettingPanel(tempCurrentPanel, tempFromPanelID, panelMessage);
            }
            if (_transferEvent != null && mode != null && mode.Control != null)
            {
                // Logged before `_activeID` changes, so the event records both panels. For
                // example, going from Welcome to DeviceSearch sends CurrentPanel=IS_WelcomPanel
                // and NextPanel=IS_DeviceSearchPanel.
                this.Telemetry.TrackEvent("EasySettingNext", Obrinix.Common.Telemetry.TriggerType.Click, "CurrentPanel", this._activeID.ToString(), "NextPanel", tempCurrentPanel.ToString());
                _activeID = tempCurrentPanel;
                _transferEvent(this, new AsyncEventWithDataArgs<UserControl>(mode.Control, null, false, null, null));
                // `Show` runs only after the host has received the control.
                mode.Show();
            }
        }

        /// <summary>
        /// 根据ID创建其对应的ViewModel
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private IInitializeSettingViewMode CreateSettingPanel(PanelID id, PanelID fromid, Object obj)
        {
            IInitializeSettingViewMode result = null;

            // Each case builds a view model bound to this manager and the shared model; unknown
            // IDs fall to default and return null.
            switch (id)
            {
                case PanelID.IS_WelcomPanel:
                    result = new ISWelcomeViewModel(this, this._isModule);
                    break;

                case PanelID.IS_DeviceSearchPanel:
                    result = new ISDeviceSearchViewModel(this, this._isModule);
                    break;

                case PanelID.IS_DeviceSelectPanel:
                    result = new ISDeviceSelectViewModel(this, this._isModule);
                    break;

                case PanelID.IS_DeviceInitialSetPanel:
                    result = new ISDeviceInitialSetViewModel(this, this._isModule);
                    break;

                case PanelID.IS_DeviceInitialSetFinishPanel:
                    result = new ISDeviceInitialSetFinishViewModel(this, this._isModule);
                    // Runs only on the first creation of this panel, since later visits use the
                    // cache. It tells the host setup succeeded without closing the plugin, then
                    // records the device value in the model.
                    if (_initializesetendEvent != null)
                    {
                        _initializesetendEvent(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(InitializeSetEndCode.IS_SET_SUCCESSNOCLOSE), null, false, null, null));
                        _isModule.AddRecordDeviceValue();
                    }
                    break;

                case PanelID.IS_DeviceAreaSelectPanel:
                    result = new ISDeviceAreaSelectViewModel(this, this._isModule);
                    break;

                case PanelID.IS_DeviceChannelScanPanel:
                    result = new ISDeviceChannelScanViewModel(this, this._isModule);
                    break;
                
                case PanelID.IS_DeviceBSCSScanPanel:
                    result = new ISDeviceBSCSScanViewModel(this, this._isModule); 
                    break;

                // Same end notification and device recording as the device-finish case, for the
                // finish panel reached in the tuner path.
                case PanelID.IS_InitialSettingFinishPanel:
                    result = new ISInitialSettingFinishViewModel(this, this._isModule);
                    if (_initializesetendEvent != null)
                    {
                        _initializesetendEvent(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(new InitializeSettingEndObject(InitializeSetEndCode.IS_SET_SUCCESSNOCLOSE), null, false, null, null));
                        _isModule.AddRecordDeviceValue();
                    }
                    break;
                default:
                    break;
            }
            if (result != null)
            {
                // `fromid` becomes the panel the Back action returns to, and `obj` becomes the
                // initial panel message.
                result.BackPanelID = fromid;
                result.PanelMessage = obj;
                // `Add` cannot meet a duplicate key here, because this method runs only after the
                // cache lookup missed.
                _viewModeDictionary.Add(id, result);
                result.InitialEndEvent += endHandler;
            }
            return result;
        }

        
        /// <summary>
        /// Assigned in `LoadFirstPanel`. Every view model created afterwards subscribes it to its
        /// `InitialEndEvent`.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> endHandler;

        /// <summary>
        /// UnRegisterAllEvent
        /// </summary>
        public void UnRegisterAllEvent()
        {
            if (_viewModeDictionary != null)
            {
                
                foreach (KeyValuePair<PanelID, IInitializeSettingViewMode> t in _viewModeDictionary)
                {
                    t.Value.UnRegistreViewModeEvent();
                    t.Value.InitialEndEvent -= endHandler;
                }
            }
        }

        /// <summary>
        /// Returns true only when the finish panel has been visited and its `IsSetFinishSetup` is
        /// false; in that case it also queues `SetFinishSetup`. For example, with no finish panel
        /// cached, `isNeedCallExit` stays true and the method returns false.
        /// </summary>
        public bool IsNeedCallFinishSetup()
        {
            bool isNeedCallExit = true;
            if (_viewModeDictionary != null)
            {
                foreach (KeyValuePair<PanelID, IInitializeSettingViewMode> t in _viewModeDictionary)
                {
                    if (t.Key == PanelID.IS_InitialSettingFinishPanel)
                    {
                        ISInitialSettingFinishViewModel inmode = t.Value as ISInitialSettingFinishViewModel;
                        if (inmode != null)
                        {
                            isNeedCallExit = inmode.IsSetFinishSetup;
                            if (!isNeedCallExit)
                            {
                                // Queued on the current thread's dispatcher, so `SetFinishSetup`
                                // runs after this method has already returned true.
                                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)(()=>{
                                    inmode.SetFinishSetup();
                                }));
                            }
                        }
                        break;
                    }
                }
            }
            return !isNeedCallExit;
        }

        /// <summary>
        /// Reports how the wizard ended, based on which finish panel was visited. The tuner finish
        /// panel takes precedence over the device-only one, and nothing is sent when neither was
        /// reached.
        /// </summary>
        public void WritePhilatelistEnd()
        {
            if (_viewModeDictionary != null)
            {
                string tunderType = null;
                if (_viewModeDictionary.ContainsKey(PanelID.IS_InitialSettingFinishPanel))
                {
                    tunderType = "WithTuner";
                }
                else if (_viewModeDictionary.ContainsKey(PanelID.IS_DeviceInitialSetFinishPanel))
                {
                    tunderType = "WithoutTuner";
                }

                if (tunderType != null)
                {
                    Obrinix.Presentation.ComDef.ImprovementTools.SubmitEventAsync("EasySetting", "Exit", tunderType);
                    this.Telemetry.TrackEvent("EasySettingExit", "Mode", tunderType);
                }
            }
        }
    }
}
