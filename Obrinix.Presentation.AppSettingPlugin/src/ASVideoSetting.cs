/*
 * Backs a WPF video settings panel for EPG highlight colors and an opacity percentage. Two value
 * converters turn a bound value into a percentage string and a bool into a text color name. The
 * user control maps each of thirteen genre combo boxes to a genre enum, turns the selected index
 * into a color enum and raises UIChanged with that pair under the EPG highlight color category. On
 * load it finds the opacity control's up and down repeat buttons and its text box in the visual
 * tree, so the buttons step the percentage, stopping at 64 going down and 100 going up.
 * IsDataPreparingChanged starts true and blocks UIChanged until it is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Obrinix.Presentation.ComDef;
using Obrinix.Common;

using System.Diagnostics.CodeAnalysis;


namespace Obrinix.Presentation.AppSettingPlugin
{
	/// <summary>
	/// Formats a bound opacity value as a percentage string for display.
	/// </summary>
	public class OpacityConverter : System.Windows.Data.IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            // A null value shows as "64%", the same floor the down button stops at.
            string defaultValue = "64%";
            if (value == null)
            {
                return defaultValue;
            }

            string stringValue = value.ToString();

            // Text that already has a percent sign is passed through unchanged, so "80%" stays
            // "80%" rather than becoming "80%%".
            if (stringValue.Contains('%'))
            {
                return stringValue;
            }
		
			// Any other value gets the sign appended, for example 80 becomes "80%".
			defaultValue = value.ToString() + "%";
			
			return defaultValue;
		}

		/// <summary>
		/// No reverse conversion is done; the method returns null for any input.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}

	/// <summary>
	/// Maps a bool to a color name for a text block's foreground: true gives "Black" and false
	/// gives "Gray".
	/// </summary>
	public class TextBlockForegroundConverter : System.Windows.Data.IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            // Null is treated like true; any other value must be a bool, because the cast unboxes
            // it.
            if (value == null || (bool)value)
            {
                return "Black";
            }
            else
            {
                return "Gray";
            }
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}

	/// <summary>
	/// ASVideoSetting.xaml 的交互逻辑
	/// </summary>
	public partial class ASVideoSetting : UserControl
	{
		/// <summary>
		/// Every genre combo box is wired to its own handler here. The search for the opacity
		/// buttons waits for Loaded, when the opacity control's visual children exist.
		/// </summary>
		public ASVideoSetting()
		{
			this.InitializeComponent();
            
			News_CBox.SelectionChanged += new SelectionChangedEventHandler(News_CBox_SelectionChanged);
			Sports_CBox.SelectionChanged += new SelectionChangedEventHandler(Sports_CBox_SelectionChanged);
			Information_CBox.SelectionChanged += new SelectionChangedEventHandler(Information_CBox_SelectionChanged);
			Drama_CBox.SelectionChanged += new SelectionChangedEventHandler(Drama_CBox_SelectionChanged);
			Music_CBox.SelectionChanged += new SelectionChangedEventHandler(Music_CBox_SelectionChanged);
			Variety_CBox.SelectionChanged += new SelectionChangedEventHandler(Variety_CBox_SelectionChanged);
			Movies_CBox.SelectionChanged += new SelectionChangedEventHandler(Movies_CBox_SelectionChanged);
			Animation_CBox.SelectionChanged += new SelectionChangedEventHandler(Animation_CBox_SelectionChanged);
			Documentary_CBox.SelectionChanged += new SelectionChangedEventHandler(Documentary_CBox_SelectionChanged);
			Theatre_CBox.SelectionChanged += new SelectionChangedEventHandler(Theatre_CBox_SelectionChanged);
			Hobby_CBox.SelectionChanged += new SelectionChangedEventHandler(Hobby_CBox_SelectionChanged);
            Welfare_CBox.SelectionChanged += new SelectionChangedEventHandler(Welfare_CBox_SelectionChanged);
			Others_CBox.SelectionChanged += new SelectionChangedEventHandler(Others_CBox_SelectionChanged);
            this.Loaded += new RoutedEventHandler(ASVideoSetting_Loaded);
		}

        /// <summary>
        /// Looks up every RepeatButton and the "OpacityText" box inside OpacityCrl and keeps them
        /// in fields. The Click handlers use those fields to read and write the percentage.
        /// </summary>
        private void ASVideoSetting_Loaded(object sender, RoutedEventArgs e)
        {
            //注册slider的button事件处理Click
            List<RepeatButton> rptButList = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<RepeatButton>(this.OpacityCrl);
            ////取得slider的数值文本框对象
            optTextBox = VisualTreeUtilities.FindVisualChildByName(this.OpacityCrl, "OpacityText") as OpacityTextBox;
            // If the tree search returns no list, no buttons are wired and clicks do nothing here.
            if (rptButList != null)
            {
                foreach (RepeatButton btn in rptButList)
                {
                    // Buttons are matched by name, and any other repeat button inside the control
                    // is left alone.
                    if (("Up_RepeatBtn") == btn.Name)
                    {
                        UpButton = btn;
                        UpButton.Click += new RoutedEventHandler(UpButton_Click);
                    }
                    else if (("Down_RepeatBtn") == btn.Name)
                    {
                        DownButton = btn;
                        DownButton.Click += new System.Windows.RoutedEventHandler(DownButton_Click);
                    }
                }
            }
            
        }

        /// <summary>
        /// Reads the number from the text, lowers it by one only while it is above 64, then writes
        /// it back with a percent sign. For example "65%" becomes "64%", and "64%" stays "64%". A
        /// value already below 64 is rewritten unchanged.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            if (optTextBox != null)
            {
                int num = OpacityTextBox.GetNumberInt(optTextBox.Text);
                if (num > 64)
                {
                    --num;
                }
                optTextBox.Text = String.Format("{0}%",num.ToString());
                // Writing TextBoxValue as well keeps the opacity control's own value in step with
                // the edited text.
                OpacityCrl.TextBoxValue = optTextBox.Text; //同步文本值
            }
        }

        /// <summary>
        /// Raises the number by one only while it is below 100. For example "99%" becomes "100%",
        /// and "100%" stays.
        /// </summary>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            if (optTextBox != null)
            {
                int num = OpacityTextBox.GetNumberInt(optTextBox.Text);
                if (num < 100)
                {
                    ++num;
                }
                optTextBox.Text = String.Format("{0}%",num.ToString());
                OpacityCrl.TextBoxValue = optTextBox.Text; //同步文本值
            }
        }
        /// <summary>
        /// Raised with a category ID paired with the new setting value. It is a plain delegate
        /// field, so callers assign or combine handlers directly.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;

        private RepeatButton UpButton;
        private RepeatButton DownButton;
        private OpacityTextBox optTextBox;

        /// <summary>
        /// Turns a combo box index into a color. Indexes 0 to 5 give Blue, Cyan, Green, Orange,
        /// Pink and Red, so the item order in each box must match. Any other index, including -1
        /// when nothing is selected, falls back to Red.
        /// </summary>
        private AppSettingGenerColorEnum ConvertColorIndexIntoEnum(int selectedIndex)
        {
            AppSettingGenerColorEnum ASGEnum = AppSettingGenerColorEnum.Red;

            if (selectedIndex < 0 || selectedIndex > 5)
            {
                return ASGEnum;
            }
            switch (selectedIndex)
            {
                case 0:
                    {
                        ASGEnum = AppSettingGenerColorEnum.Blue;
                        break;
                    }
                case 1:
                    {
                        ASGEnum = AppSettingGenerColorEnum.Cyan;
                        break;
                    }
                case 2:
                    {
                        ASGEnum = AppSettingGenerColorEnum.Green;
                        break;
                    }
                case 3:
                    {
                        ASGEnum = AppSettingGenerColorEnum.Orange;
                        break;
                    }
                case 4:
                    {
                        ASGEnum = AppSettingGenerColorEnum.Pink;
                        break;
                    }
                case 5:
                    {
                        ASGEnum = AppSettingGenerColorEnum.Red;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return ASGEnum;
        }
        /// <summary>
        /// Shared by all thirteen genre handlers. Nothing is reported while data is being prepared
        /// or when no handler is attached.
        /// </summary>
        private void UIColorComBoValueChanged(AppSettingEPGHighColorEnum selectType, int selectIndex)
        {
            if (IsDataPreparingChanged || UIChanged == null)
            {
                return;
            }

            //build new KeyValuePair to contain the selected index enum for entity
            KeyValuePair<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum> EPGSelectKVP = new KeyValuePair<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>(selectType, ConvertColorIndexIntoEnum(selectIndex));
            // The genre and color pair is boxed as the object value under the EPG highlight color
            // category, so a receiver must cast it back to that KeyValuePair type.
            UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(new KeyValuePair<AppSettingCategoryID, object>(
                                                                                                        AppSettingCategoryID.EPGHighightColorID, EPGSelectKVP), null, false, null, null));
        }

        /// <summary>
        /// The sender is the combo box this handler was attached to in the constructor, so the cast
        /// finds its current selection.
        /// </summary>
        private void News_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.NewsID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Sports_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.SportsID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Information_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.InformationID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Drama_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.DramaID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Music_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.MusicID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Variety_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.VarietyID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Movies_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.MoviesID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Animation_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.AnimationID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Documentary_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.DocumentaryID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Theatre_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.TheatreID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Hobby_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.HobbyID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        private void Welfare_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.WelfareID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }

        private void Others_CBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UIColorComBoValueChanged(AppSettingEPGHighColorEnum.OthersID, (sender as System.Windows.Controls.ComboBox).SelectedIndex);
        }
        
        #region this class private declare interface
        /// <summary>
        /// Starts true, so selections made while the panel is being filled do not raise UIChanged.
        /// Changes are reported only after it is set to false.
        /// </summary>
        public bool IsDataPreparingChanged = true;
        #endregion
    }

}
