/*
 * A host control that runs the initial setting flow. On Loaded it creates an InitialSettingManager
 * for the start panel and shows each panel the manager transfers in ContainerGrid. It relays the
 * manager's end event as InitializeSettingEnd. _settingManager stays null until Loaded has run, so
 * the delegating members must be called afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System.Management;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public partial class InitializeSettingPanelContainer : UserControl
    {
        InitialSettingManager _settingManager;
        private PanelID _startID = PanelID.IS_WelcomPanel;

        public InitializeSettingPanelContainer(PanelID id)
        {
            InitializeComponent();
            _startID = id;
            Loaded += new RoutedEventHandler(InitializeSettingPanelContainer_Loaded);
        }

        public void UnRegisterViewModeEvent()
        {
            if (_settingManager != null)
                _settingManager.UnRegisterAllEvent();
        }

        public Dictionary<Obrinix.Common.BroadcastingType, List<ChannelItem>> GetChanneList()
        {
            if (_settingManager != null)
                return _settingManager.ChannelCol;

            return null;
        }

        void InitializeSettingPanelContainer_Loaded(object sender, RoutedEventArgs _args)
        {
            _settingManager = new InitialSettingManager(_startID);
            _settingManager._transferEvent += SettingManager_transferEvent;

            // The handler is declared as null first so the lambda can refer to itself when it
            // unsubscribes.
            EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> endHandler = null;
            endHandler = (s, e) =>
            {
                if (this.InitializeSettingEnd != null)
                {
                    // A failure code detaches this relay, so later end events from this manager
                    // are not forwarded. The current one is still raised below. The detach only
                    // happens while InitializeSettingEnd has subscribers.
                    if (e.Data.IS_Set_EndCode == InitializeSetEndCode.IS_SET_FAIL)
                        _settingManager._initializesetendEvent -= endHandler;
                }

                if (this.InitializeSettingEnd != null)
                    this.InitializeSettingEnd(this, new AsyncEventWithDataArgs<InitializeSettingEndObject>(e.Data));
            };
            _settingManager._initializesetendEvent += endHandler;

            // Both subscriptions are made before this call, so a transfer or end event raised from
            // it is not missed.
            _settingManager.LoadFirstPanel(_startID);
        }

        void SettingManager_transferEvent(object sender, AsyncEventWithDataArgs<System.Windows.Controls.UserControl> e)
        {
            // Clearing first keeps exactly one panel in the grid; the newly transferred panel
            // replaces the previous one.
            ContainerGrid.Children.Clear();
            ContainerGrid.Children.Add(e.Data);
        }

        public event EventHandler<AsyncEventWithDataArgs<InitializeSettingEndObject>> InitializeSettingEnd;

        public bool IsNeedCallFinishSetup()
        {
            // Dereferences _settingManager without a check, so this requires Loaded to have run.
            return _settingManager.IsNeedCallFinishSetup();
        }

        public void WritePhilatelistEnd()
        {
            _settingManager.WritePhilatelistEnd();
        }
    }
}
