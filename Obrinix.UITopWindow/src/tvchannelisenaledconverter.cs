/*
 * Returns true only when the bound value is a ChannelItem; null or a value of any other type gives
 * false.
 */
using System;
using System.Windows.Data;

namespace Obrinix.UITopWindow
{
	public class TVChannelIsEnaledConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool ret = true;
			var currentChannel = value as Obrinix.Presentation.ComDef.ChannelItem;
			if (currentChannel == null)
			{
				ret = false;
			}

			return ret;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return targetType;
		}
	}
}
