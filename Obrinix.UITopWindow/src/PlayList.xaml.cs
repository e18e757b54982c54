/*
 * Pop-up sheet that lists records and lets the user choose one to play. A double-click on the list
 * and the OK button both go through PlaySelectedItem. It raises ListBoxItemMouseDoubleClick with
 * the selected ObrinixRecord and hides the sheet. Cancel only hides the sheet. As each list item
 * container loads, the extra information for its record is queued for asynchronous fetch.
 */
namespace Obrinix.UITopWindow
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Obrinix.Presentation.ComDef;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;

    /// <summary>
    /// リスト再生前選択詳細情報シート
    /// </summary>
    public partial class PlayList : UserControl
    {
        /// <summary>
        /// Raised for the OK button as well as for double-clicks, despite its name.
        /// </summary>
        public delegate void PlaylistMouseDoubleClick(ObrinixRecord e);
        public event PlaylistMouseDoubleClick ListBoxItemMouseDoubleClick;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlayList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PlayListItemがダブルクリック
        /// </summary>
        private void PlayListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlaySelectedItem();
        }


        /// <summary>
        /// OKボタンをクリック
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            PlaySelectedItem();
        }

        /// <summary>
        /// 値を取得しTopEventMgrControlにイベント送信
        /// </summary>
        private void PlaySelectedItem()
        {
            if (ListBoxItemMouseDoubleClick != null)
            {
                // Items that are not ObrinixRecord, and an empty selection, raise nothing.
                ObrinixRecord obrinixRecord = PlayListBox.SelectedItem as ObrinixRecord;
                if (obrinixRecord != null)
                {
                    ListBoxItemMouseDoubleClick(obrinixRecord);
                }
            }
            // The sheet is hidden whether or not an event was raised or a record was selected.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// キャンセルボタンをクリック
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }



        public void SetListBoxItemSource(ObservableCollection<ObrinixRecord> observableCollection)
        {
            // The collection is bound directly as ItemsSource, so later changes to it show in the
            // list.
            PlayListBox.ItemsSource = observableCollection;
        }

        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            List<ObrinixFocusElement> shortObrinixFocusElementCollectionC = new List<ObrinixFocusElement>();
            // The numeric arguments are passed unchanged to ObrinixFocusElement. The list box
            // comes first, then the OK button, then the Cancel button.
            shortObrinixFocusElementCollectionC.Add(new ObrinixFocusElement(37, 40, PlayListBox, null, null));
            shortObrinixFocusElementCollectionC.Add(new ObrinixFocusElement(38, 41, OKButton, null, null));
            shortObrinixFocusElementCollectionC.Add(new ObrinixFocusElement(38, 42, CancelButton, null, null));

            return shortObrinixFocusElementCollectionC;
        }

        private void OnListBoxItemLoaded(object sender, RoutedEventArgs e)
        {
            // Runs each time a list item container loads, which may happen more than once for the
            // same record as items scroll.
            ObrinixRecord record = (sender as ListBoxItem).DataContext as ObrinixRecord;

            // Only a request is queued here, and the handler does not wait for it. The
            // CheckOnlyLongInfoAndThumbnail use type is passed to the queue with the record.
            Presentation.UISharedControl.VideoInfoAdditionalQueue.GetInstance().GetAsync(record, Presentation.UISharedControl.VideoInfoAdditionalQueue.UseType.CheckOnlyLongInfoAndThumbnail);
        }
    }
}
