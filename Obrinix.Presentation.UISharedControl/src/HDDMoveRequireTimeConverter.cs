/*
 * Splits a duration text that marks hours, minutes and seconds with 時, 分 and 秒, and returns one
 * piece of it picked by the converter parameter. The piece is the tens digit, the units digit or
 * the unit label of the hour, minute or second part. Convert extracts the three parts and
 * GetTimeInformationValueText maps the parameter to a part and a TimeType. CorrespondingString
 * then cuts out the digit or supplies the label.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Obrinix.Presentation.UISharedControl
{
	/// <summary>
	/// ړvԕϊ
	/// </summary>
	public class HDDMoveRequireTimeConverter : IValueConverter
	{
        /// <summary>
        /// Ten picks the first of two digits and Bits picks the last, while Hour, Minute and Second
        /// replace the part with its unit label.
        /// </summary>
        private enum TimeType{Ten, Bits, Hour, Minute, Second};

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
			String returnString = string.Empty;
			
			// Nullۂ̃`FbN
			if (value == null || parameter == null)
				return returnString;

			// ɋLڂ𒷂Ŕ
			parameterString = parameter.ToString();
			// An empty parameter string returns empty text, just as a null value or parameter
			// does.
			if (string.IsNullOrEmpty(parameterString))
				return returnString;

			// `FbNʉ߁lgp
			timeString = value.ToString();

			// ԏ𕪉𐬕
			string hour = string.Empty;
			string min = string.Empty;
			string sec = string.Empty;

			// A missing marker gives -1 and leaves that part empty.
			int hourIndex = timeString.IndexOf('時');
			int minIndex = timeString.IndexOf('分');
			int secIndex = timeString.IndexOf('秒');

			int offset = 0;
			if (hourIndex >= 0)
			{
				hour = timeString.Substring(0, hourIndex);
				// Skips the marker and the one character after it, as in 時間. Example "01時間23分45秒":
				// hourIndex 2 gives hour "01" and offset 4, minIndex 6 gives min "23" and offset
				// 7, and secIndex 9 gives sec "45".
				offset = hourIndex + 2;
			}
			if (minIndex >= 0)
			{
                // Without an hour marker, offset stays 0, so the minutes are read from the start
                // of the text.
                min = timeString.Substring(offset, minIndex - offset);
                offset = minIndex + 1;
            }
			if (secIndex >= 0)
			{
				sec = timeString.Substring(offset, secIndex - offset);
			}

			// Hour, minute and second texts are passed in the order that
			// GetTimeInformationValueText treats as hourText, minuteText and secondText.
			returnString = GetTimeInformationValueText(parameterString, hour, min, sec);

			return returnString;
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
			// Conversion back yields null instead of throwing.
			return null;
		}

		/// <summary>
		/// l𕶎ɕϊ
		/// </summary>
		/// <param name="parameter">p[^</param>
		/// <param name="hourText">1Ԃo1</param>
		/// <param name="minuteText">1Ԃo2</param>
		/// <param name="secondText">1Ԃo3</param>
		/// <returns>\l</returns>
		private string GetTimeInformationValueText(string parameter, string hourText, string minuteText, string secondText)
		{
			string str = string.Empty;

			// An unknown parameter yields "0" rather than empty text.
			switch (parameter)
			{
				case "H1":
					str = CorrespondingString(TimeType.Ten, hourText);
					break;
				case "H2":
					str = CorrespondingString(TimeType.Bits, hourText);
					break;
				case "Hour":
					str = CorrespondingString(TimeType.Hour, hourText);
					break;
				case "M1":
					str = CorrespondingString(TimeType.Ten, minuteText);
					break;
				case "M2":
					str = CorrespondingString(TimeType.Bits, minuteText);
					break;
				case "Minute":
					str = CorrespondingString(TimeType.Minute, minuteText);
					break;
				case "S1":
					str = CorrespondingString(TimeType.Ten, secondText);
					break;
				case "S2":
					str = CorrespondingString(TimeType.Bits, secondText);
					break;
				case "Second":
					str = CorrespondingString(TimeType.Second, secondText);
					break;
				default:
					str = "0";
					break;
			}

			return str;
		}


        /// <summary>
        /// {ԂʉȒ̔F]
        /// </summary>
        /// <param name="type">^Cv</param>
        /// <param name="value">]l</param>
        /// <returns>]ʕ</returns>
		private string CorrespondingString(TimeType type, string value)
		{
			// Spaces are stripped before the length is measured, so " 5" counts as length 1.
			string ret = value.Replace(" ", "");			
			string str = string.Empty;

			int len = ret.Length;

			// An empty part returns empty text, including for the unit label types.
			if (len >= 1)
			{
				// A single digit has no tens digit: H1 on "5" gives empty text, and H2 gives "5".
				if (len == 1)
				{
					if (type == TimeType.Ten)
						str = string.Empty;
					else
						str = ret;
				}
				else if (len == 2)
				{
					// For "05", Ten gives "0" and Bits gives "5". Parts longer than two characters
					// give empty text for Ten and Bits.
					if (type == TimeType.Ten)
						str = ret.Remove(1);
					else if (type == TimeType.Bits)
						str = ret.Remove(0, 1);
				}


				// Label types override any digit text, so Hour on "01" returns 時間.
				switch (type)
				{
				case TimeType.Hour:
					str = "時間";
					break;
				case TimeType.Minute:
					str = "分";
					break;
				case TimeType.Second:
					str = "秒";
					break;
				}
			}

			return str;
		}
	} // End of class.
} // End of namespace.
