/*
 * A ListBox that keeps its selected item horizontally centered. It scrolls its inner ScrollViewer
 * when the selection changes, when its rendered size changes, or when OnObrinixCurrentEPGShow is
 * called. Each of these goes through ScrollToCenter, which finds the viewer once and sets the
 * offset from the selected index.
 */
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// ListBoxのデフォルト動作をカスタマイズします。
    /// </summary>
    public class ObrinixEPGListBox : ListBox
    {
        /// <summary>
        /// Turns SelectedIndex into a pixel position, so centering is only correct when items
        /// really are this wide.
        /// </summary>
        private const int _itemWidth = 215;
        private ScrollViewer _viewer;

        /// <summary>
        /// 選択が変更されたとき
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ScrollToCenter();
        }

        /// <summary>
        /// サイズが変更しとき
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ScrollToCenter();
        }

        /// <summary>
        /// 現在EPG（Vnt固有のメソッド）が表示されたとき
        /// </summary>
        public void OnObrinixCurrentEPGShow()
        {
            ScrollToCenter();
        }

        /// <summary>
        /// 中央にスクロールさせる
        /// </summary>
        internal void ScrollToCenter()
        {
            // The viewer is looked up lazily and cached. If the visual tree has no ScrollViewer
            // yet, the call does nothing and the search repeats next time.
            if (_viewer == null)
            {
                _viewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(this);
            }

            if (_viewer != null)
            {
                _viewer.ScrollToHorizontalOffset(CalculateHorizentalOffset());
            }
        }

        /// <summary>
        /// 左側にスクロールするポイントを返す
        /// </summary>
        /// <returns></returns>
        private double CalculateHorizentalOffset()
        {
            double offset = 0;
            double selectedPos = this.SelectedIndex * _itemWidth;
            double center = _viewer.ViewportWidth / 2 - 107;

            // Example: SelectedIndex 3 and ViewportWidth 1000 give 645 - (500 - 107) = 252. With
            // no selection, SelectedIndex is -1.
            offset = selectedPos - center;

            return offset;
        }
    }
}
