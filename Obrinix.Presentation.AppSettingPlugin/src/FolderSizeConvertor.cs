/*
 * Turns two byte counts from a multi-binding into either a size text or a percentage, depending on
 * the converter parameter. The first value is the part and the second is the whole. Only
 * "ProgressText" and "ProgressValue" produce results.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;


namespace Obrinix.Presentation.AppSettingPlugin
{
    public class FolderSizeConvertor : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string freespacesize = values[0].ToString();
            // Both bound values are unboxed straight to double, so they must arrive as boxed
            // doubles; an int or long source throws InvalidCastException.
            double freespace = (double)values[0];
            double remainspace = (double)values[1];
            string strfreespace = Math.Round(freespace / (1024.0 * 1024.0 * 1024.0), 2).ToString();
            string strtotalspace = Math.Round(remainspace / (1024.0 * 1024.0 * 1024.0), 2).ToString();
            HDDStringFormat(ref strfreespace);
            HDDStringFormat(ref strtotalspace);
            string strRtn = null;
            double dRtn = 0;
            // The parameter must be non-null. Any string other than the two cases leaves dRtn at
            // 0.
            switch(parameter.ToString())
            {
                case "ProgressText":
                    strRtn = Obrinix.Presentation.ComDef.FileSizeUtility.SizeStringFormat(freespace, remainspace);
                    break;
                case "ProgressValue":
                    // The result is a percentage: 25 GB of 100 GB gives 25.0. A zero second value
                    // gives Infinity, or NaN if the first value is also zero.
                    dRtn = freespace / remainspace * 100.0f;
                    break;
            }
            
            // A set string wins; otherwise the double is returned boxed, and it is 0 for unknown
            // parameters.
            if (strRtn != null)
            {
                return strRtn;
            }
            return dRtn;
        }

        /// <summary>
        /// Always returns null, so no value flows back to the sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] objRtn = null;
            return (objRtn);
        }

        /// <summary>
        /// Pads a decimal string to at least two fraction digits: "" becomes "0.00", "3" becomes
        /// "3.00", "3.5" becomes "3.50", and "3.25" is left as is. Only "." counts as the
        /// separator.
        /// </summary>
        private void HDDStringFormat(ref string sizeString)
        {
            if (String.IsNullOrEmpty(sizeString))
            {
                sizeString = "0.00";
                return;
            }
            int dotPos = sizeString.IndexOf(".");
            if (dotPos < 0)
            {
                sizeString += ".00";
                return;
            }
            else if ((sizeString.Length - dotPos) < 3)
            {
                sizeString += "0";
            }
        }

    }
}
