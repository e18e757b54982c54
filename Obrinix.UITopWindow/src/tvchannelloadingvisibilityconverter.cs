/*
 * Gives Visible only while the media type is TV and no current channel is set; every other case is
 * Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
	public class TVChannelLoadingVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values == null)
			{
				return Visibility.Collapsed;
			}

			// A null array or any unresolved binding value collapses the result instead of
			// reaching the casts below.
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == DependencyProperty.UnsetValue)
				{
					return Visibility.Collapsed;
				}
			}


			var ret = Visibility.Collapsed;
			// Expects the media type first and the current channel second.
			var playMediaType = (PlayMediaType)values[0];
			var currentChannel = values[1] as ChannelItem;

			if (playMediaType == PlayMediaType.TV && currentChannel == null)
			{
				ret = Visibility.Visible;
			}

			return ret;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return targetTypes;
		}
	}
}
