/*
 * Menu control that lists selectable devices under one top-level header (LevelHeader) and reports
 * choices through OnMenuItemClickEvent: null for header or top-level clicks, and a DeviceId for a
 * device entry not already selected. The play status drives three header images, and each status
 * shows exactly one of them, with storyboards for the connecting and connected states. Public
 * helpers let the owner toggle the submenu from a shortcut, query whether it is open, clear or
 * check the header focus rectangle, and get the header control. Image clicks are recorded through
 * ImprovementTools and Telemetry.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System;
using System.Linq;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using Obrinix.Common.Telemetry;

namespace Obrinix.UITopWindow
{
	public partial class BRAVIAPlayOptionMenu : UserControl
	{
		#region Events
		public event LevelHeaderMenuClick OnMenuItemClickEvent;
		public event BraviaMenuOpened LevelHeaderMenuOpenedEvent;
		#endregion

		public ITelemetry Telemetry { get; set; }

		public BRAVIAPlayOptionMenu()
		{
			InitializeComponent();
			// Forwards submenu opening to LevelHeaderMenuOpenedEvent.
			LevelHeader.SubmenuOpened += OnSubMenuOpened;
		}

		public void ClearMenuFocusStatus()
		{
			MenuItem CurrentMenu = LevelHeader;
			Rectangle rectFocuse = null;
			// Hides the first Rectangle found in the header's visual tree; nothing happens if the
			// template has none.
			rectFocuse = (Rectangle)VisualTreeUtilities.FindVisualChild<Rectangle>(CurrentMenu);
			if (rectFocuse != null)
				rectFocuse.Visibility = Visibility.Hidden;
		}

		void OnSubMenuOpened(object sender, RoutedEventArgs e)
		{			
			if (LevelHeaderMenuOpenedEvent != null)
				LevelHeaderMenuOpenedEvent();
		}

		#region Event
		/// <summary>
		/// Runs when a key-frame animation completes: it stops the blue storyboard and leaves
		/// BlueImage visible and fully opaque, with the other two images hidden.
		/// </summary>
		private void DoubleAnimationUsingKeyFrames_Completed(object sender, EventArgs e)
		{
			Storyboard storyBoard = (Storyboard)this.FindResource("BlueImageStoryboard");
			storyBoard.Stop(BlueImage);

			BlueImage.Visibility = Visibility.Visible;
			BlueImage.Opacity = 1;
			NormalImage.Visibility = Visibility.Hidden;
			BlueLightImage.Visibility = Visibility.Hidden;
			BlueLightImage.Opacity = 0;
		}

		public void OnBraviaPlayStatusChanged(BRAVIAPlayStatus braviaplayStatus)
		{
			switch (braviaplayStatus)
			{
				case BRAVIAPlayStatus.Connecting: // BRAVIA面接続中
					BlueImage.Visibility = Visibility.Visible;
					NormalImage.Visibility = Visibility.Hidden;
					BlueLightImage.Visibility = Visibility.Hidden;

					Storyboard storyBoard = (Storyboard)this.FindResource("BlueImageStoryboard");
					// Begun as controllable (second argument true) so the later Stop calls on
					// BlueImage can halt it; WPF ignores Stop on a storyboard begun as
					// non-controllable.
					storyBoard.Begin(BlueImage, true);
					break;
				case BRAVIAPlayStatus.OnCompletedConnecting: // BRAVIA面接続成功
					BlueImage.Visibility = Visibility.Hidden;
					NormalImage.Visibility = Visibility.Hidden;
					BlueLightImage.Visibility = Visibility.Visible;

					// The connecting animation is stopped before the connected animation starts,
					// so only one runs at a time.
					Storyboard NormalImageStoryBoard = (Storyboard)this.FindResource("BlueImageStoryboard");
					NormalImageStoryBoard.Stop(BlueImage);

					Storyboard BlueLightStoryboard = (Storyboard)this.FindResource("BlueLightImageStoryBoard");
					BlueLightStoryboard.Begin(BlueLightImage, true);
					break;
				case BRAVIAPlayStatus.Normal: // デフォルト値
					BlueImage.Visibility = Visibility.Hidden;
					NormalImage.Visibility = Visibility.Visible;
					BlueLightImage.Visibility = Visibility.Hidden;

					Storyboard NormalImageStoryboard = (Storyboard)this.FindResource("BlueImageStoryboard");
					NormalImageStoryboard.Stop(BlueImage);

					Storyboard BlueLightImageStoryboard = (Storyboard)this.FindResource("BlueLightImageStoryBoard");
					BlueLightImageStoryboard.Stop(BlueLightImage);
					break;
				// Failure, like Normal, returns to NormalImage and stops both storyboards; any
				// unlisted status is handled the same way.
				case BRAVIAPlayStatus.ConnectedFailed: // BRAVIA面接続失敗
				default:
					BlueImage.Visibility = Visibility.Hidden;
					NormalImage.Visibility = Visibility.Visible;
					BlueLightImage.Visibility = Visibility.Hidden;

					Storyboard NormalImageStory = (Storyboard)this.FindResource("BlueImageStoryboard");
					NormalImageStory.Stop(BlueImage);

					Storyboard BlueLightImageStory = (Storyboard)this.FindResource("BlueLightImageStoryBoard");
					BlueLightImageStory.Stop(BlueLightImage);
					break;
			}
		}

		public void SetLocalDeviceIsEnableProperty(bool isBraviaPlaying)
		{
		}

		public void OpenBraviaMenuFromShortKey()
		{
			// Toggles the submenu, and focuses the header only when the submenu has just opened.
			LevelHeader.IsSubmenuOpen = !LevelHeader.IsSubmenuOpen ? true : false;
			if (LevelHeader.IsSubmenuOpen)
				LevelHeader.Focus();
		}

		public bool GetSubMenuIsOpendProperty()
		{
			return LevelHeader.IsSubmenuOpen;
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			//parse the selected device info
			MenuItem strHeader = e.OriginalSource as MenuItem;
			if (null != strHeader)
			{
				// A click on the header itself or on a top-level item reports null and stops here.
				if (strHeader.Role == MenuItemRole.TopLevelHeader)
				{
					#region "一番左メニューのHeader"
					//Header 部分が押下された場合 (menuitem role が toplevelheaderであるとき)
					if (OnMenuItemClickEvent != null)
						OnMenuItemClickEvent(null);
					return;
					#endregion
				}
				else if (strHeader.Role == MenuItemRole.TopLevelItem)
				{
					#region "それ以外左メニューの項目"
					if (OnMenuItemClickEvent != null)
						OnMenuItemClickEvent(null);
					return;

					#endregion
				}
			}
			// Otherwise the clicked item's Header is taken as a BraviaDevice, and the event fires
			// with its DeviceId only when the device is not already selected, so choosing the
			// current device again does nothing.
			if (0 < LevelHeader.Items.Count)
			{
				BraviaDevice selectedMenuItem = (e.OriginalSource as MenuItem).Header as BraviaDevice;
				if (selectedMenuItem != null && !selectedMenuItem.IsSelected)
				{
					if (OnMenuItemClickEvent != null)
						OnMenuItemClickEvent(selectedMenuItem.DeviceId);
				}
			}
		}

		private void BRAVIAMenu_KeyDown(object sender, KeyEventArgs e)
		{
			// There is only a default branch, so no key is handled here.
			switch (e.Key)
			{
				default:
					break;
			}
		}

		private void SetSelectedProperty(DirectKey Direct)
		{
			// If no item is selected, nCurrentIndex stays 0 and the move starts from the first
			// item.
			int nCurrentIndex = 0;
			int nChangeIndex = 0;
			for (int nCount = 0; nCount < LevelHeader.Items.Count; nCount++)
			{
				if ((LevelHeader.Items[nCount] as BraviaDevice).IsSelected)
				{
					nCurrentIndex = nCount;
					break;
				}
			}
			switch (Direct)
			{
				case DirectKey.Left:
					// Wraps around: with 3 items and index 0 selected, Left gives (0 - 1 + 3) % 3
					// = 2. A target whose container has StaysOpenOnClick is skipped by one more
					// step. With zero items, the modulo divides by zero.
					nChangeIndex = (nCurrentIndex - 1 + LevelHeader.Items.Count) % LevelHeader.Items.Count;

					DependencyObject previousInTabOrderObject = LevelHeader.ItemContainerGenerator.ContainerFromIndex(nChangeIndex);
					MenuItem previousInTabOrder = previousInTabOrderObject as MenuItem;
					if (previousInTabOrder != null)
					{
						if (previousInTabOrder.StaysOpenOnClick)
						{
							nChangeIndex = (nChangeIndex - 1 + LevelHeader.Items.Count) % LevelHeader.Items.Count;
						}
					}
					(LevelHeader.Items[nCurrentIndex] as BraviaDevice).IsSelected = false;					
					(LevelHeader.Items[nChangeIndex] as BraviaDevice).IsSelected = true;
					break;
				case DirectKey.Right:
					// Adding Count here does not change the result: with 3 items and index 2, (2 +
					// 1 + 3) % 3 = 0, the same as (2 + 1) % 3.
					nChangeIndex = (nCurrentIndex + 1 + LevelHeader.Items.Count) % LevelHeader.Items.Count;
					DependencyObject nextInTabOrderObject = LevelHeader.ItemContainerGenerator.ContainerFromIndex(nChangeIndex);
					MenuItem nextInTabOrder = nextInTabOrderObject as MenuItem;
					if (nextInTabOrder != null)
					{
						if (nextInTabOrder.StaysOpenOnClick)
						{
							nChangeIndex = (nChangeIndex + 1 + LevelHeader.Items.Count) % LevelHeader.Items.Count;
						}
					}
					(LevelHeader.Items[nCurrentIndex] as BraviaDevice).IsSelected = false;					
					(LevelHeader.Items[nChangeIndex] as BraviaDevice).IsSelected = true;
					break;
			}
		}
		
		private void BRAVIAMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Only clicks whose original source is an Image are recorded, and Telemetry must be
			// assigned before such a click because it is used without a null check.
			Image img = e.OriginalSource as Image;
			if (img == null)
				return;

			ImprovementTools.SubmitEventAsync("VideoPlayer", "Click", "Throw");

			Telemetry.TrackEvent("VideoPlayerThrow", TriggerType.Event, "PluginId", "TopWindow");
		}
		#endregion

		public Control GetMenuHeader()
		{
			return LevelHeader as Control;
		}

		public bool IsTabFocused()
		{
			bool result = false;
			DependencyObject visual = LevelHeader;
			// True only when the template part named PART_FocuseFace exists and is Visible.
			Rectangle rectFocuse = VisualTreeUtilities.FindVisualChildByName(visual, "PART_FocuseFace") as Rectangle;
			if (rectFocuse != null)
			{
				if (rectFocuse.Visibility == Visibility.Visible)
				{
					result = true;
				}
			}
			return result;
		}
	}
}
