using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// Returns black below 100 and red at 100 or more; a value that is not an Int32 is returned
    /// unchanged.
    /// </summary>
    public class ProgressBarBackgroundConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Int32)
            {
                if ((int)value < 100)
                {
                    return Brushes.Black;//blue is more suitable to show the progress UI, but the blend ProgressBar has already used it.
                }
                else
                {
                    return Brushes.Red;
                }
            }

            return value;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // One-way only; converting back always yields null.
            return null;
        }
    }
}
