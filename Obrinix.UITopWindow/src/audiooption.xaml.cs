/*
 * Option picker control: callers fill its single list with one of several string-item collections
 * and label it, and each selection change is reported through OnOptionChangedEvent with the new
 * index. OK and Cancel both hide the control and clear the list, and becoming visible moves focus
 * to the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// AudioOption.xaml の相互作用ロジック
    /// </summary>
    public partial class AudioOption : UserControl
    {
        public delegate void OptionChangedHandler(object sender, int selectedindex);
        /// <summary>
        /// Raised with the sender list and the selected index; not raised for -1.
        /// </summary>
        public event OptionChangedHandler OnOptionChangedEvent;

        public AudioOption()
        {
            this.InitializeComponent();


            this.VideoAndTvOptionList.SelectionChanged += VideoAndTvOptionList_SelectionChanged;
        }

        private void VideoAndTvOptionList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Index -1 means no selection, such as after ItemsSource is cleared by OK or Cancel,
            // so nothing is reported.
            if (-1 == VideoAndTvOptionList.SelectedIndex)
            {
                return;
            }

            if (OnOptionChangedEvent != null)
            {
                OnOptionChangedEvent(sender, VideoAndTvOptionList.SelectedIndex);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            // Clearing the source drops the items and selection, so a caller must set a source
            // again before showing the control.
            VideoAndTvOptionList.ItemsSource = null;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Same as Cancel: the chosen index was already reported when the selection changed.
            this.Visibility = Visibility.Collapsed;
            VideoAndTvOptionList.ItemsSource = null;
        }

        /// <summary>
        /// Each overload only swaps the list's items; the index passed to OnOptionChangedEvent
        /// refers to whichever collection was set last.
        /// </summary>
        public void SetListBoxItemSource(ObservableCollection<VideoComponentInfoString> source)
        {
            VideoAndTvOptionList.ItemsSource = source;
        }

        public void SetListBoxItemSource(ObservableCollection<PlayerInfoString> source)
        {
            VideoAndTvOptionList.ItemsSource = source;
        }

        public void SetListBoxItemSource(ObservableCollection<LanguageInfoString> source)
        {
            VideoAndTvOptionList.ItemsSource = source;
        }

        public void SetListBoxItemSource(ObservableCollection<DualMonoesInfoString> source)
        {
            VideoAndTvOptionList.ItemsSource = source;
        }

        public void SetListBoxItemSource(ObservableCollection<NicoNicoPlayerStateInfoString> source)
        {
            VideoAndTvOptionList.ItemsSource = source;
        }

        public void SetContent(string content)
        {
            OptionContent.Text = content;
        }

        public ListBox GetListBox()
        {
            return VideoAndTvOptionList;
        }

        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            // Entries pair a router direction and a number with a control: right for the list,
            // down for OK and Cancel.
            List<ObrinixFocusElement> list = new List<ObrinixFocusElement>()
            {
                new ObrinixFocusElement((int)FiveWayRouter.RouterDirection.right,43,VideoAndTvOptionList),
                new ObrinixFocusElement((int)FiveWayRouter.RouterDirection.down,44,OKButton),
                new ObrinixFocusElement((int)FiveWayRouter.RouterDirection.down,45,CancelButton),
            };

            return list;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Checks the Visibility property, not the new IsVisible value, so focus is set only
            // when this control itself is Visible.
            if (Visibility == System.Windows.Visibility.Visible)
            {
                VideoAndTvOptionList.Focus();
            }
        }
    }
}
