/*
 * Value converter that turns a DeviceService into display text: the parameter chooses between a
 * status message and a return-button label, each built from the device's Properties.Name followed
 * by a fixed suffix.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Obrinix.Business;

namespace Obrinix.UITopWindow
{
	public class BraviaPageContentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string sParameter = (string)parameter;

			DeviceService tmpDevice = (DeviceService)value;
			// A null device gives empty text, as does any parameter other than the two handled
			// keys.
			if (tmpDevice == null)
				return string.Empty;

			switch (sParameter)
			{
				case "message":
					return tmpDevice.Properties.Name + "で再生しています";
				case "returnButton":
					return tmpDevice.Properties.Name + "で再生をやめる";					
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// One-way only: converting back always returns null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
