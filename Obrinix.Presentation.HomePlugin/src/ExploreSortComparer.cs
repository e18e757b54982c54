/*
 * Provides chainable comparers that sort network EPG items, EPG search results and records by
 * date, score, channel, title or content class. Each concrete comparer supplies only an ascending
 * comparison of one key. The shared base flips its sign for descending order and, on a tie, defers
 * to an optional inner comparer. Comparers can therefore be nested to sort by one key and then by
 * another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using static Obrinix.Presentation.ComDef.EPGItem;
using Obrinix.Presentation.ComDef;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// Links comparers into a chain: the component is the tie-breaker and may be null to end the
    /// chain.
    /// </summary>
    public abstract class SimpleComparerBase<T> : IComparer<T>
    {
        private IComparer<T> _Component;

        private ListSortDirection _Direction;

        protected SimpleComparerBase(IComparer<T> component, ListSortDirection direction)
        {
            this._Component = component;
            this._Direction = direction;
        }

        /// <summary>
        /// The direction applies only to the CompareInner result, and a tie is passed to the
        /// component unchanged, so each link keeps its own direction. For example, a descending
        /// score comparer wrapping an ascending title comparer puts higher scores first and, among
        /// equal scores, sorts titles in ascending order.
        /// </summary>
        public int Compare(T simpleItem1, T simpleItem2)
        {
            var i = this.CompareInner(simpleItem1, simpleItem2);
            if (this._Direction == ListSortDirection.Descending)
            {
                i = -i;
            }

            if (i == 0 && this._Component != null)
            {
                i = this._Component.Compare(simpleItem1, simpleItem2);
            }

            return i;
        }

        /// <summary>
        /// Each subclass implements this as the ascending order of its single key; the base handles
        /// direction and ties.
        /// </summary>
        protected abstract int CompareInner(T simpleItem1, T simpleItem2);
    }

    /// <summary>
    /// Netepg时间比较
    /// </summary>
    public class NetEPGDateComparer : SimpleComparerBase<NetEPGItem>
    {
        public NetEPGDateComparer(IComparer<NetEPGItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(NetEPGItem x, NetEPGItem y)
        {
            // ComparerDate is compared as text under invariant culture rules, not as a parsed
            // date.
            return string.Compare(x.ComparerDate, y.ComparerDate, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// Netepg分数比较
    /// </summary>
    public class NetEPGScoreComparer : SimpleComparerBase<NetEPGItem>
    {
        public NetEPGScoreComparer(IComparer<NetEPGItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(NetEPGItem x, NetEPGItem y)
        {
            // The order comes from Score's own CompareTo, so ascending puts lower scores first.
            return x.Score.CompareTo(y.Score);
        }
    }

    /// <summary>
    /// Netepg频道比较
    /// </summary>
    public class NetEPGChannelComparer : SimpleComparerBase<NetEPGItem>
    {
        public NetEPGChannelComparer(IComparer<NetEPGItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(NetEPGItem x, NetEPGItem y)
        {
            // Packs broadcasting type, channel number and branch into one integer so that type
            // dominates, then channel, then branch, with a negative branch counted as 0. For
            // example, type 1, channel 12, branch 3 gives 100000 + 120 + 3 = 100123, while channel
            // 12 with branch -1 of the same type gives 100120 and sorts before it.
            int xChannelKey = 100000 * (int)x.Item.BroadcastingType + 10 * x.Channel.channelNumber +
                              (0 <= x.Channel.branchNumber ? x.Channel.branchNumber : 0);
            int yChannelKey = 100000 * (int)y.Item.BroadcastingType + 10 * y.Channel.channelNumber +
                              (0 <= y.Channel.branchNumber ? y.Channel.branchNumber : 0);
            return xChannelKey.CompareTo(yChannelKey);
        }
    }

    /// <summary>
    /// Netepg标题比较
    /// </summary>
    public class NetEPGTitleComparer : SimpleComparerBase<NetEPGItem>
    {
        public NetEPGTitleComparer(IComparer<NetEPGItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(NetEPGItem x, NetEPGItem y)
        {
            return string.Compare(x.Item.Title, y.Item.Title, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// Netepg分类比较
    /// </summary>
    public class NetEPGClassifyComparer : SimpleComparerBase<NetEPGItem>
    {
        public NetEPGClassifyComparer(IComparer<NetEPGItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(NetEPGItem x, NetEPGItem y)
        {
            // Items with an empty ContentList sort after items with content in ascending order,
            // and before them in descending order because the base negates the result. When both
            // items have content, only the first descriptor's level-1 nibble is compared, so 2
            // against 5 gives -3.
            var i = 0;
            List<ContentDescriptor> xContents = x.Item.ContentList;
            List<ContentDescriptor> yContents = y.Item.ContentList;
            if (xContents.Count == 0)
            {
                if (yContents.Count == 0)
                {
                    i = 0;
                }
                else
                {
                    i = 1;
                }
            }
            else
            {
                if (yContents.Count == 0)
                {
                    i = -1;
                }
                else
                {
                    long nibbleDifference = xContents[0].ContentNibbleLevel1 - yContents[0].ContentNibbleLevel1;
                    i = Convert.ToInt32(nibbleDifference);
                }
            }
            return i;
        }
    }

    /// <summary>
    /// EpgSearch时间比较
    /// </summary>
    public class MySearchDateComparer : SimpleComparerBase<EPGSearchItem>
    {
        public MySearchDateComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem x, EPGSearchItem y)
        {
            // DuringTime is compared as text under invariant culture rules rather than as a parsed
            // time.
            return string.Compare(x.DuringTime, y.DuringTime, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// EpgSearch频道比较
    /// </summary>
    public class MySearchChannelComparer : SimpleComparerBase<EPGSearchItem>
    {
        public MySearchChannelComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem x, EPGSearchItem y)
        {
            // ChannelNumber is a string compared character by character, so "10" sorts before "9".
            return string.Compare(x.ChannelNumber, y.ChannelNumber, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// EpgSearch标题比较
    /// </summary>
    public class MySearchTitleComparer : SimpleComparerBase<EPGSearchItem>
    {
        public MySearchTitleComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem x, EPGSearchItem y)
        {
            return string.Compare(x.EpgItem.Title, y.EpgItem.Title, StringComparison.InvariantCulture);
        }
    }

    /// <summary>
    /// EpgSearch分类比较
    /// </summary>
    public class MySearchClassifyComparer : SimpleComparerBase<EPGSearchItem>
    {
        public MySearchClassifyComparer(IComparer<EPGSearchItem> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(EPGSearchItem x, EPGSearchItem y)
        {
            // Uses the same ordering as NetEPGClassifyComparer, applied to the EPG item inside the
            // search result.
            var i = 0;
            List<ContentDescriptor> xContents = x.EpgItem.ContentList;
            List<ContentDescriptor> yContents = y.EpgItem.ContentList;
            if (xContents.Count == 0)
            {
                if (yContents.Count == 0)
                {
                    i = 0;
                }
                else
                {
                    i = 1;
                }
            }
            else
            {
                if (yContents.Count == 0)
                {
                    i = -1;
                }
                else
                {
                    long nibbleDifference = xContents[0].ContentNibbleLevel1 - yContents[0].ContentNibbleLevel1;
                    i = Convert.ToInt32(nibbleDifference);
                }
            }
            return i;
        }
    }

    /// <summary>
    /// 时间比较
    /// </summary>
    public class UnPlayDateComparer : SimpleComparerBase<ObrinixRecord>
    {
        public UnPlayDateComparer(IComparer<ObrinixRecord> component, ListSortDirection direction)
            : base(component, direction)
        {
        }

        protected override int CompareInner(ObrinixRecord x, ObrinixRecord y)
        {
            // StartDateTime is compared as text under invariant culture rules, not parsed into a
            // date.
            return string.Compare(x.StartDateTime, y.StartDateTime, StringComparison.InvariantCulture);
        }
    }
}
