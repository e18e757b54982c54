using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.AppSettingPlugin;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;
using Xunit;

namespace Obrinix.Tests.AppSetting
{
    public class ChannelHandOnTests
    {
        public ChannelHandOnTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        /// <summary>Receives the plugin manager's messages to all, as the player does; Home and the guide do not load under Mono.</summary>
        class Receiver : IPlayController
        {
            public readonly List<EVENTID> Received = new List<EVENTID>();

            public VNTERRORCODE SentPlayerCommandFromMgr(EVENTID eventId, ref object[] outVar)
            {
                Received.Add(eventId);
                return VNTERRORCODE.DEFVNTERR_OK;
            }
        }

        /// <summary>
        /// The channel sheet's Save applies the channels shown, My Channel and the remote's channel
        /// keys under the ids it files them under; the settings plugin hands each on to the panels
        /// as EVENTID_epgModeChanged, on which Home reads its channels again.
        /// </summary>
        [Fact]
        public void ChannelSheetChanges_ReachThePanelsAsTheChannelChange()
        {
            var receiver = new Receiver();
            var mgr = (PluginManager)PluginManager.Instance;
            mgr.SetControllerValue(receiver);
            var plugin = new AppSettingPluginViewMode();
            plugin.SetUIPluginMgr(mgr);
            var viewModel = new AppSettingViewModel(null);
            viewModel.SettingValueChanged += plugin.HandOnSettingChanged;

            viewModel.ApplySettings(null, new Dictionary<AppSettingCategoryID, object>
            {
                { AppSettingCategoryID.AS_24006_ChannelDisplayChannel, new AppNoDisplayChannelList { NoDisplayList = new List<KeyValuePair<BroadcastingType, int>> { new KeyValuePair<BroadcastingType, int>(BroadcastingType.TD, 1024) } } },
                { AppSettingCategoryID.AS_22007_MyChannelList, new AppMyChannelSetting { myChannel = new Dictionary<BroadcastingType, List<int>> { { BroadcastingType.TD, new List<int> { 1024 } } } } },
                { AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, new AppRemoteControlSetting { RC = new Dictionary<BroadcastingType, Dictionary<DigitalKey, int>> { { BroadcastingType.TD, new Dictionary<DigitalKey, int> { { DigitalKey.Zero, 1024 } } } } } },
            });

            Assert.Equal(new[] { EVENTID.EVENTID_epgModeChanged, EVENTID.EVENTID_epgModeChanged, EVENTID.EVENTID_epgModeChanged }, receiver.Received.ToArray());
        }
    }
}
