using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Obrinix.Presentation.UISharedControl
{
	/// <summary>
	/// ϊ
	/// </summary>
	public class TimePercentConverter : IValueConverter
	{
		/// <summary>
		/// l]
		/// </summary>
		/// <param name="value">]@l</param>
        /// <param name="targetType">]@^Cv</param>
        /// <param name="parameter">p[^@R}</param>
        /// <param name="culture">P[</param>
		/// <returns>]l</returns>
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			String parameterString = string.Empty;
			String timeString = string.Empty;
			int timeStringLength = 0;
			
			// Nullۂ̃`FbN
			if (parameter != null)
			{
				// ɋLڂ𒷂Ŕ
				parameterString = parameter.ToString();

				if ( !string.IsNullOrEmpty(parameterString) )
				{
					// `FbNʉ߁lgp
					timeString = value.ToString();
					// If the parameter is set, value must not be null here, or ToString throws.
					timeStringLength = timeString.Length;
				}
			}

			// Without a usable parameter, timeString stays empty and the result is empty text.
			return GetZoomValueText(timeString, parameterString, timeStringLength);
		}

		/// <summary>
		/// ̋tϊ
		/// </summary>
		/// <param name="value">]l</param>
        /// <param name="targetType">]@^Cv</param>
        /// <param name="parameter">p[^</param>
		/// <param name="culture">P[</param>
		/// <returns></returns>
		public Object ConvertBack(Object value, Type targetTypes, Object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		/// <summary>
		/// 捞ԕoɂĕ\e𕶎𕪊Ԃ
		/// </summary>
		/// <param name="value">l</param>
		/// <param name="parameter">p[^</param>
		/// <param name="length">̒</param>
		/// <returns>\e</returns>
		private string GetZoomValueText(string value, string parameter, int length)
		{
			string str = string.Empty;

			if (string.IsNullOrEmpty(value))
			{
				return str;
			}

			switch (parameter)
			{
				// "H", "T" and "B" split a value of up to three digits into hundreds, tens and
				// units. For "100", H gives "1", T gives "0" and B gives "0".
				case "H":
					// ʂ̂
					if (length == 3)
					{
						str = value.Remove(1);
					}
					else
					{
						// Values shorter than three characters have no hundreds digit.
						str = string.Empty;
					}
					break;
				case "T":
					// ʂ̂
					if (length == 3)
					{
						string s = value.Remove(0, 1);
						str = s.Remove(1);
					}
					else if (length == 2)
					{
						// For two characters, the tens digit is the first one: "42" gives "4".
						str = value.Remove(1);
					}
					else
					{
						str = string.Empty;
					}
					break;
				case "B":
					// ʂ̂
					if (length == 3)
					{
						str = value.Remove(0, 2);
					}
					else if (length == 2)
					{
						str = value.Remove(0, 1);
					}
					else
					{
						// A single character, or four or more, is returned whole as the units
						// text.
						str = value;
					}
					break;
				default:
					break;
			}

			return str;
		}
	} // End of class.
} // End of namespace.
