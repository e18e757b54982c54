/*
 * Maps an integer count to either a Visibility or an image path for bindings. With the parameter
 * "copyCounttext" it only reports whether the count is exactly one. With any other parameter it
 * returns a component resource path, chosen by the count and by the light or dark theme that
 * AppSettingMgr reports, or null when no image applies. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
	/// <summary>
	/// Vec@[ʂVisibleƂ
	/// </summary>
	public class CopyCountConverter : IValueConverter
	{
		/// <summary>
		/// l]
		/// </summary>
		/// <param name="value">]@l</param>
		/// <param name="targetType">]@^Cv</param>
		/// <param name="parameter">p[^</param>
		/// <param name="culture">P[</param>
		/// <returns>]l</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Preconditions: value is a boxed int and parameter is non-null, because both are used
			// directly.
			int copyCount = (int)value;
			String parameterString = parameter.ToString();
			//e[h\̏ꍇ̓Visiblia

			if (parameterString.Equals("copyCounttext"))
			{
				if (copyCount == 1)
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}

			// Negative counts leave early, before the theme setting is read.
			if (copyCount < 0)
			{
				return null;
			}

			// Any theme mode other than Light takes the dark resource dictionary.
			if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
			{
				// Count 1 maps to icon_move_last, and a count n from 2 to 10 maps to
				// icon_move_(n-1); for example, 4 gives icon_move_3.png. Zero and counts above 10
				// fall through to null.
				switch (copyCount)
				{
				case 1:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_last.png";
				case 2:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_1.png";
				case 3:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_2.png";
				case 4:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_3.png";
				case 5:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_4.png";
				case 6:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_5.png";
				case 7:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_6.png";
				case 8:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_7.png";
				case 9:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_8.png";
				case 10:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_move_9.png";
				}
			}
			else
			{
				// Same numbering as the light branch, but the paths are under
				// UIPartsDictionary_Dark.
				switch (copyCount)
				{
				case 1:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_last.png";
				case 2:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_1.png";
				case 3:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_2.png";
				case 4:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_3.png";
				case 5:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_4.png";
				case 6:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_5.png";
				case 7:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_6.png";
				case 8:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_7.png";
				case 9:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_8.png";
				case 10:
					return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoPlugin/icon_move_9.png";
				}
			}

			// Reached for a count of zero or a count above 10.
			return null;
		}

		/// <summary>
		/// ̋tϊ
		/// </summary>
		/// <param name="value">]l</param>
		/// <param name="targetType">]^Cv</param>
		/// <param name="parameter">p[^</param>
		/// <param name="culture">P[</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter: any attempt to convert back throws.
			throw new System.NotSupportedException();
		}
	} // End of class.
} // End of namespace.
