/*
 * A toggle button inside a SearchBox that registers itself as the owner's ChildToggleButton and
 * receives IsTextEmpty from the text box. A click clears the search: the owner's text box is
 * refocused, emptied and its history dropped, the suggestion popup reopens when the owner has
 * items, and ToggleButtonEvent is raised last.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Obrinix.Presentation.UISharedControl
{
    public class SearchToggleButton : ToggleButton
    {
        #region 静态变量
        /// <summary>
        /// Defaults to true; SearchTextBox writes it whenever its own IsTextEmpty changes.
        /// </summary>
        public static readonly DependencyProperty IsTextEmptyProperty = DependencyProperty.Register("IsTextEmpty", typeof(bool), typeof(SearchToggleButton), new FrameworkPropertyMetadata(true));
        #endregion

        #region 私有变量
        public delegate void ToggleButtonClickEventHanlder();

        private ToggleButtonClickEventHanlder _ToggleButtonClickEvent;

        /// <summary>
        /// Subscriptions use the same compare-exchange retry loop as SearchTextBox's events.
        /// </summary>
        public event ToggleButtonClickEventHanlder ToggleButtonEvent
        {
            add
            {
                ToggleButtonClickEventHanlder handler = _ToggleButtonClickEvent;
                ToggleButtonClickEventHanlder comparand;
                do
                {
                    comparand = handler;
                    ToggleButtonClickEventHanlder newHandler = (ToggleButtonClickEventHanlder)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _ToggleButtonClickEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                ToggleButtonClickEventHanlder handler = _ToggleButtonClickEvent;
                ToggleButtonClickEventHanlder comparand;
                do
                {
                    comparand = handler;
                    ToggleButtonClickEventHanlder newHandler = (ToggleButtonClickEventHanlder)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _ToggleButtonClickEvent, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }

        #endregion

        private SearchBox _Ownner = null;
        public SearchBox Ownner
        {
            get { return _Ownner; }
            set { _Ownner = value; }
        }

        public bool IsTextEmpty
        {
            get { return (bool)GetValue(IsTextEmptyProperty); }
            set { SetValue(IsTextEmptyProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Ownner = Presentation.ComDef.VisualTreeUtilities.FindVisualParent<SearchBox>(this);
            if (null != Ownner)
            {
                Ownner.ChildToggleButton = this;
            }
        }

        /// <summary>
        /// Requires Ownner and its ChildTextBox to be set. Clearing Text runs the text box's
        /// OnTextChanged, which marks it empty and pushes IsTextEmpty back to this button.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            //Delete 时光标需重新聚焦
            Ownner.ChildTextBox.Focus();
            // Focusing first lets the text box's focus handler restore LastSearchHistory before
            // the text and history are cleared, so the box ends up empty.
            Ownner.ChildTextBox.Text = string.Empty;
            Ownner.ChildTextBox.LastSearchHistory = string.Empty;

            // Shows the popup through the text box, which mirrors it to the owner, so
            // ToggleButtonEvent subscribers run with this state in place.
            ListCollectionView view = CollectionViewSource.GetDefaultView(Ownner.ItemsSource) as ListCollectionView;
            if (null != view && view.Count != 0)
            {
                Ownner.ChildTextBox.IsPopupShow = true;
            }

            if (null != _ToggleButtonClickEvent)
            {
                _ToggleButtonClickEvent();
            }
        }
    }
}
