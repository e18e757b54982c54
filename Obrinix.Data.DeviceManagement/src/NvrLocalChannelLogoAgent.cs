/*
 * A live-mode channel logo agent that only passes its device, optional decoder and
 * per-broadcasting-type cache agents to NvrChannelLogoAgentBase. Fetching is not supported:
 * IsGetting and GetAsync throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// NVRローカルチャネルロゴ取得クラス (LiveMode)
    /// </summary>
    internal sealed class NvrLocalChannelLogoAgent :
                                NvrChannelLogoAgentBase
    {
        public NvrLocalChannelLogoAgent(
            IDevice device,
            IChannelLogoDecoder decoder = null,
            Dictionary<BroadcastingType, ICacheAgent<MemoryStream>> cacheAgentList = null)
                : base(device, decoder, cacheAgentList)
        {
        }
        public override bool IsGetting
        {
            get { throw new NotSupportedException(); }
        }

        public override void GetAsync()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Unlike the other overrides this does not throw; it only writes a log entry and returns.
        /// </summary>
        public override void CancelGetAsync()
        {
            LogUtil.WriteInfo("[NvrLocalChannelLogoAgent] CancelGetAsync() (Invalid operation but not throw NotSupportedException)");
        }
    }
}
