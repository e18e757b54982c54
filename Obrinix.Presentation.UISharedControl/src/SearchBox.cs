using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 検索コンボボックス
    /// </summary>
    public class SearchBox : ComboBox
    {
        /// <summary>
        /// The box's template (its text box, clear button and list) is its theme style.
        /// </summary>
        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        /// <summary>
        /// SearchToggleButtonTemplate化完了用Delegate
        /// </summary>
        public delegate void SearchTextBoxIntializeCompleteEventHandler();

        /// <summary>
        /// SearchTextBox初期化終了 次のイベント
        /// </summary>
        public event SearchTextBoxIntializeCompleteEventHandler SearchTextBoxIntializeCompleteEvent;



        /// <summary>
        /// 自動ロードTimer
        /// </summary>
        private DispatcherTimer _Timer;

        /// <summary>
        /// ChildTextBoxを取得或いは設定。
        /// </summary>
        private SearchTextBox _ChildTextBox;

        /// <summary>
        /// ChildToggleButtonを取得或いは設定。
        /// </summary>
        private SearchToggleButton _ChildToggleButton;

        /// <summary>
        /// SearchTextBoxを取得或いは設定。
        /// </summary>
        public SearchTextBox ChildTextBox
        {
            get { return this._ChildTextBox; }
            set { this._ChildTextBox = value; }
        }

        /// <summary>
        /// SearchToggleButtonを取得或いは設定。
        /// </summary>
        public SearchToggleButton ChildToggleButton
        {
            get { return this._ChildToggleButton; }
            set { this._ChildToggleButton = value; }
        }

        /// <summary>
        /// IsPopupShow プロパティ。
        /// </summary>
        public static readonly DependencyProperty IsPopupShowProperty =
            DependencyProperty.Register("IsPopupShow", typeof(bool), typeof(SearchBox));

        /// <summary>
        /// IsPopupShowを取得或いは設定。
        /// </summary>
        public bool IsPopupShow
        {
            get { return (bool)GetValue(IsPopupShowProperty); }
            set { SetValue(IsPopupShowProperty, value); }
        }


        /// <summary>
        /// SearchTextBoxのInitializeComplete.
        /// </summary>
        public void SearchTextBoxIntializeComplete()
        {
            // The handler unsubscribes itself so the completion event is passed on only once per
            // subscription.
            this.ChildTextBox.SearchTextBoxIntializeCompleteEvent -= new SearchTextBox.SearchTextBoxIntializeCompleteEventHandler(this.SearchTextBoxIntializeComplete);

            if (this.SearchTextBoxIntializeCompleteEvent != null)
            {
                this.SearchTextBoxIntializeCompleteEvent();
            }

        }


        /// <summary>
        /// TemplateBind化
        /// </summary>
        public override void OnApplyTemplate()
        {

        }

        /// <summary>
        /// ポップアップを閉じるタイマーを開始する
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
 
            base.OnMouseLeave(e);

            // The timer is created lazily and reused; Start on a running timer restarts the 2.5
            // second countdown.
            if (_Timer == null)
            {
                _Timer = new DispatcherTimer();
                _Timer.Interval = TimeSpan.FromSeconds(2.5);
                _Timer.Tick += SetIsPopupShowProperty;
            }

            _Timer.Start();
        }

        /// <summary>
        /// 选择变化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The text box mirrors the selected item and the caret moves to the end. Even with
            // nothing added, both popup flags are still cleared. The base handler is called last,
            // so SelectionChanged is raised.
            if (e.AddedItems.Count > 0)
            {
                this.ChildTextBox.Text = e.AddedItems[0].ToString();
                this.ChildTextBox.SelectionStart = this.ChildTextBox.Text.Length;//光标定位
            }
            this.IsPopupShow = false;
            this.ChildTextBox.IsPopupShow = false;
            base.OnSelectionChanged(e);
        }
        
    
        /// <summary>
        /// プロパティ設定
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void SetIsPopupShowProperty(object sender, EventArgs e)
        {
            // Both popup flags are cleared together because the box and its text box each track
            // popup state. The timer stops so this runs once per mouse leave.
            this.IsPopupShow = false;
            this.ChildTextBox.IsPopupShow = false;
            if (_Timer != null)
            {
                _Timer.Stop();
            }
        }

        /// <summary>
        /// ポップアップを閉じるタイマーを停止する
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {

            // イベントが開始する
            base.OnMouseEnter(e);
            // Re-entering before the timer fires cancels the pending close.
            if (_Timer != null)
            {
                _Timer.Stop();
            }
            
        }
        public bool IsDefaultText = true;
    }
}
