/*
 * Defines the entries of a date-change combo box and the observable list that holds them; each
 * EPGDateItem keeps a DateTime together with two display strings.
 */
using System;
using System.Collections.ObjectModel;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// 日時変更コンボ表示要素データクラス
    /// </summary>
    public class EPGDateItem
    {
        private DateTime _itemDateTime;
        /// <summary>
        /// The strings start empty rather than null. No property raises change notices, so edits to
        /// an item already in the list do not reach bindings, while adding or removing items does.
        /// </summary>
        private string _itemDateTimeString = string.Empty;
        private string _itemShowString = string.Empty;

        public DateTime ItemDateTime
        {
            get { return _itemDateTime; }
            set { _itemDateTime = value; }
        }

        public string ItemDateTimeString
        {
            get { return _itemDateTimeString; }
            set { _itemDateTimeString = value; }
        }

        public string ItemShowString
        {
            get { return _itemShowString; }
            set { _itemShowString = value; }
        }
    }

    /// <summary>
    /// 日時変更リストクラス
    /// </summary>
    public class EPGDateItemList : ObservableCollection<EPGDateItem>
    {
    }
}
