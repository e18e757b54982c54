/*
 * Gives the upper layers access to the NicoNico live broadcast features through a single lazily
 * created instance that hands every property and call to a data-layer agent. The constructor
 * subscribes to the agent's three events. Both list events (Updated and FilterUpdated) go into the
 * one Updated event, and status messages go into Notify. Events are raised again with a null
 * sender, so subscribers get their data only from the event args.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Obrinix.Business.Impl
{
    /// <summary>
    /// にこにこ生放送を扱うビジネスロジック層のサービスです
    /// </summary>
    public class NicoNicoService : EventRaiserBase, INicoNicoService
    {
        public event EventHandler<AsyncEventWithDataArgs<NicoNicoStatus>> Notify;
        public event EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>> Updated;

        static NicoNicoService instance;
        public static INicoNicoService Instance
        {
            // The first access creates the instance and later accesses return the same one, so the
            // agent subscriptions in the constructor are made only once.
            get { instance = instance ?? new NicoNicoService(); return instance; }
        }

        Data.INicoNicoAgent agent;
        /// <summary>
        /// Private, so the only way to get an instance is through Instance.
        /// </summary>
        private NicoNicoService()
        {
            agent = Data.DataFactoryGetter.Instance.NicoNico;
            agent.Notify += new EventHandler<AsyncEventWithDataArgs<NicoNicoStatus>>(agent_Notify);
            agent.Updated += new EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>>(agent_Update);
            // FilterUpdated shares the same handler as Updated, so listeners cannot tell a filter
            // change from a full list update.
            agent.FilterUpdated += new EventHandler<AsyncEventWithDataArgs<ObservableCollection<NicoChannel>>>(agent_Update);
        }

        void agent_Update(object sender, AsyncEventWithDataArgs<ObservableCollection<NicoChannel>> e)
        {
            // When nobody has subscribed, the agent's event is simply dropped.
            if (Updated != null) Updated(null, e);
        }

        void agent_Notify(object sender, AsyncEventWithDataArgs<NicoNicoStatus> e)
        {
            if (Notify != null) Notify(null, e);
        }

        /// <summary>
        /// にこにこ生放送の機能を使用するか取得・設定します
        /// </summary>
        public bool IsEnabled
        {
            // Like the other properties here, the value lives only in the agent, and this service
            // keeps no copy.
            get { return agent.IsEnabled; }
            set { agent.IsEnabled = value; }
        }

        public int AppNicoChannelNumber
        {
            get { return agent.AppNicoChannelNumber; }
            set { agent.AppNicoChannelNumber = value; }
        }

        /// <summary>
        /// にこにこ生放送のステータスメッセージを表示するUIControlを取得・設定します
        /// </summary>
        public Grid NicoDisplayPanel
        {
            get { return agent.NicoDisplayPanel; }
            set { agent.NicoDisplayPanel = value; }
        }

        /// <summary>
        /// にこにこ生放送の検索チャンネルを取得・設定します
        /// </summary>
        public string NicoChannelName
        {
            get { return agent.NicoChannelName; }
            set { agent.NicoChannelName = value; }
        }

        /// <summary>
        /// にこにこ生放送のチャンネル一覧を取得・設定します
        /// </summary>
        public ObservableCollection<NicoChannel> NicoChannelCollection
        {
            get { return agent.NicoChannelCollection; }
            set { agent.NicoChannelCollection = value; }
        }

        /// <summary>
        /// にこにこ生放送のチャンネルを読み込みます
        /// </summary>
        public void GetNicoChannels()
        {
            // Hands the call straight to the agent, with no extra state or checks here.
            agent.GetNicoChannels();
        }
    }
}
