using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Presentation.AppSettingPlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.AppSetting
{
    public class AppSettingViewModelTests
    {
        public AppSettingViewModelTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void SaveSettingImmediately_StoresTheExportFolderThatTheProgramReadsBack()
        {
            // The settings window passes itself; the view model only keeps it as an owner.
            var viewModel = new AppSettingViewModel(null);

            // What the export sheet saves once a folder is chosen.
            viewModel.SaveSettingImmediately(new List<object> { new AppSettingHDDExportPath { ExportPath = "/tmp/obrinix-export" } });

            string path;
            Assert.True(AppSettingMgr.GetInstance().GetAppSettingHDDExportPath(out path));
            Assert.Equal("/tmp/obrinix-export", path);
        }

        /// <summary>Stands for what receives the plugin manager's messages to all; only the settings plugin loads under Mono.</summary>
        class Receiver : IPlayController
        {
            public readonly List<Tuple<EVENTID, object[]>> Received = new List<Tuple<EVENTID, object[]>>();

            public VNTERRORCODE SentPlayerCommandFromMgr(EVENTID eventId, ref object[] outVar)
            {
                Received.Add(Tuple.Create(eventId, outVar));
                return VNTERRORCODE.DEFVNTERR_OK;
            }
        }

        /// <summary>
        /// A change the settings dialog applies goes to all the panels, through the plugin manager
        /// the settings plugin was given at start, under the name the panels handle; the current
        /// programmes' change carries the broadcast kinds. A change no panel handles goes nowhere.
        /// </summary>
        [Fact]
        public void SettingChanged_IsHandedOnToThePanels()
        {
            var mgr = (PluginManager)PluginManager.Instance;
            var receiver = new Receiver();
            mgr.SetControllerValue(receiver);
            var plugin = new AppSettingPluginViewMode();
            plugin.SetUIPluginMgr(mgr);
            var viewModel = new AppSettingViewModel(null);
            // As the settings window passes the view model's changes on (AppSettingWnd.SettingChanged).
            viewModel.SettingValueChanged += plugin.HandOnSettingChanged;

            // What ApplySettings raises once it has saved these settings (it names the settings
            // window, which does not load under Mono).
            viewModel.RaiseEvent(AppSettingValueChanged.CurrentEPG);
            viewModel.RaiseEvent(AppSettingValueChanged.SetMySearch);

            var received = Assert.Single(receiver.Received);
            Assert.Equal(EVENTID.EVENTID_appCurrentEPGChanged, received.Item1);
            Assert.Equal(ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl, Assert.IsType<List<BroadcastingType>>(received.Item2[0]));
        }
    }
}
