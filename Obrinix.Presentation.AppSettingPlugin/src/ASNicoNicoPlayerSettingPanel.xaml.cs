/*
 * Forwards channel combo box edits from a list of channels to subscribers, and drives the busy
 * spinner shown while channels are searched. A selection change is walked up to its ListViewItem,
 * and the row's DisplayChannel is raised through UIComboBoxChanged under the NicoNicoPlayerService
 * category. Callers bracket their own programmatic updates with the Lock/Release pairs so those
 * changes are not echoed back as user edits. SetAnimationForSearch_Begin and _End share one
 * RotateTransform between the terrestrial digital and BS images. The rotation is stopped only by
 * the End call whose type matches the last broadcasting type in the device manager's table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using ObrinixElevateWarpper;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// 品質組み込みのSettingPalnel
    /// </summary>
    public partial class ASNicoNicoPlayerSettingPanel : UserControl
    {
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

        /// <summary>
        /// Payload nests the broadcasting type and the edited DisplayChannel under the category
        /// key.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>>> UIComboBoxChanged;

        /// <summary>
        /// While true, every combo box selection change is dropped before any row lookup.
        /// </summary>
        private bool _bIsChannelComboBoxChanged = false;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ASNicoNicoPlayerSettingPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pair with ReleaseChannelComboBoxChanged around code that changes combo box selections
        /// itself.
        /// </summary>
        public void LockChannelComboBoxChanged()
        {
            _bIsChannelComboBoxChanged = true;
        }

        public void ReleaseChannelComboBoxChanged()
        {
            _bIsChannelComboBoxChanged = false;
        }

        #region Combobox Changed

        /// <summary>
        /// Supplies the terrestrial digital broadcasting type to the shared handler.
        /// </summary>
        private void TDComboBoxValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            comboBoxValue_SelectionChanged(BroadcastingType.TerrestrialDigital, sender, e);
        }

        private void comboBoxValue_SelectionChanged(BroadcastingType bct, object sender, SelectionChangedEventArgs e)
        {
            ListViewItem item = GetListViewItem(sender);
            // The flags are tested first, so while either lock is held the row's IsLoaded is never
            // read.
            if (IsChannelChangedFromData || _bIsChannelComboBoxChanged ||         // when data changed from SetChannel(), ignore the event.
                !item.IsLoaded)       // when ListView is loading, ignore the event.
            {
                return;
            }

            // A row whose DataContext is not a DisplayChannel raises nothing.
            DisplayChannel dc = item.DataContext as DisplayChannel;
            if (dc != null)
            {
                KeyValuePair<BroadcastingType, DisplayChannel> kvp = new KeyValuePair<BroadcastingType, DisplayChannel>(bct, dc);
                KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>> param = new KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>(AppSettingCategoryID.NicoNicoPlayerService, kvp);

                UIComboBoxChanged.Invoke(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>>(param));
            }
        }

        /// <summary>
        /// Walks up the visual tree from the combo box to its containing row; a sender that is not
        /// a UIElement yields null.
        /// </summary>
        private ListViewItem GetListViewItem(object sender)
        {
            UIElement ui = sender as UIElement;
            if (ui == null) return null;
            return VisualTreeUtilities.FindVisualParent<ListViewItem>(ui);
        }
        #endregion Combobox Changed


        /// <summary>
        ///　更新中のAnimation
        /// </summary>
        public void SetAnimationForSearch_Begin(bool isanimation, char type)
        {
            DoubleAnimation dAnimationOpacity = null;
            // Created once and given to both images, so a single animation rotates whichever
            // spinner is visible.
            if (_rtf == null)
            {
                _rtf = new RotateTransform();
                SearchingImageTD.RenderTransform = _rtf;
                SearchingImageTD.RenderTransformOrigin = new Point(0.5, 0.5);
                SearchingImageBS.RenderTransform = _rtf;
                SearchingImageBS.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            switch (type)
            {
                case 'T':
                    // The image is made visible only when isanimation is false; with true its
                    // visibility is left unchanged and only the rotation is restarted.
                    if (!isanimation)
                    {
                        SearchingImageTD.Visibility = Visibility.Visible;
                    }
                    break;
                case 'B':
                    if (!isanimation)
                    {
                        SearchingImageBS.Visibility = Visibility.Visible;
                    }
                    break;
                default:
                    break;
            }
            // Both "not found" texts are hidden whatever the type, clearing results from an
            // earlier search.
            NoExistSearchingTextBlockTD.Visibility = Visibility.Hidden;
            NoExistSearchingTextBlockBS.Visibility = Visibility.Hidden;

            // Angle runs 0 to 360 each second, repeating forever. SnapshotAndReplace replaces any
            // running rotation, so repeated Begin calls do not stack.
            dAnimationOpacity = new DoubleAnimation();
            dAnimationOpacity.From = 0;
            dAnimationOpacity.To = 360;
            dAnimationOpacity.Duration = TimeSpan.FromSeconds(1);
            dAnimationOpacity.FillBehavior = FillBehavior.Stop;
            dAnimationOpacity.RepeatBehavior = RepeatBehavior.Forever;
            _rtf.BeginAnimation(RotateTransform.AngleProperty, dAnimationOpacity, HandoffBehavior.SnapshotAndReplace);
        }
        private RotateTransform _rtf = null;

        /// <summary>
        /// 更新後のAnimation。
        /// </summary>
        public void SetAnimationForSearch_End(bool isExist, char type = 'T')
        {
            // Example: End(false, 'B') hides the BS spinner and shows the BS "not found" text; any
            // other character changes no visibility.
            switch (type)
            {
                case 'T':
                    SearchingImageTD.Visibility = Visibility.Hidden;
                    if (!isExist) NoExistSearchingTextBlockTD.Visibility = Visibility.Visible;
                    else NoExistSearchingTextBlockTD.Visibility = Visibility.Hidden;
                    break;
                case 'B':
                    SearchingImageBS.Visibility = Visibility.Hidden;
                    if (!isExist) NoExistSearchingTextBlockBS.Visibility = Visibility.Visible;
                    else NoExistSearchingTextBlockBS.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }

            // The last entry in this list decides which type still owns the spinner; an empty
            // list, or a last entry that is neither type, leaves 'B'.
            List <BroadcastingType> list = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl;
            char typeCurrent = 'B';
            if (list.Count > 0)
            {
                switch (list[list.Count - 1])
                {
                    case BroadcastingType.TerrestrialDigital:
                        typeCurrent = 'T';
                        break;
                    case BroadcastingType.BS:
                        typeCurrent = 'B';
                        break;
                    default:
                        break;
                }
            }
            // Example: with a table of [TerrestrialDigital, BS], End(..., 'T') hides the TD image
            // but keeps rotating, while End(..., 'B') removes the animation by passing null,
            // returning the angle to its base value.
            if (type == typeCurrent)
            {
                _rtf.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }

        /// <summary>
        /// Second suppression flag, set through LockChannelChangedFromData; checked together with
        /// _bIsChannelComboBoxChanged.
        /// </summary>
        private bool IsChannelChangedFromData = false;

        public void LockChannelChangedFromData()
        {
            IsChannelChangedFromData = true;
        }

        public void ReleaseChannelChangedFromData()
        {
            IsChannelChangedFromData = false;
        }
    }
}
