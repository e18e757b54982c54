/*
 * Acts as the clear toggle inside a search box. When it is initialized it finds the SearchBox that
 * contains it. On each click it focuses that box's text field. If the box is marked as showing its
 * default text, or the field is empty, it clears the text and opens the popup, but only when the
 * items view has entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 検索欄内の「クリア」ボタンに使用するトグルボタン
    /// </summary>
    public class SearchImageButton : System.Windows.Controls.Primitives.ToggleButton
    {

        /// <summary>
        /// 所有者情報を保持します
        /// </summary>
        private SearchBox _Ownner;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e); 
            // The visual parent is looked up only once, at initialization, and OnClick uses the
            // stored owner on every click.
            this._Ownner = VisualTreeUtilities.FindVisualParent<SearchBox>(this);
        }

        /// <summary>
        /// クリックされたとき
        /// </summary>
        protected override void OnClick()
        {      
            base.OnClick();
            this._Ownner.ChildTextBox.Focus();
            // For example, with IsDefaultText false and the text "abc", a click only moves the
            // focus and the text stays as it is.
            if (this._Ownner.IsDefaultText || this._Ownner.ChildTextBox.Text == string.Empty)
            {
                this._Ownner.ChildTextBox.Text = string.Empty;
                // The as-cast gives null when the default view is not a ListCollectionView, and in
                // that case the popup stays closed.
                ListCollectionView defaultView = CollectionViewSource.GetDefaultView(this._Ownner.ItemsSource) as ListCollectionView;
                if (defaultView != null && defaultView.Count != 0)
                {
                    this._Ownner.ChildTextBox.IsPopupShow = true;
                }
            }
        }

    }

}
