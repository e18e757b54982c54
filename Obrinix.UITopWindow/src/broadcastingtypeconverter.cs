/*
 * Maps a BroadcastingType to its label from the resource dictionary. With the "TVTooltipBroadCast"
 * parameter the label is for the type that OBRINIXUtil.NextBct returns from the current type and
 * the device manager's bctTbl, instead of for the current one.
 */
using System;
using System.Windows.Data;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    class BroadcastingTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var currentBroadcastingType = (BroadcastingType)value;

            if (parameter != null && parameter.ToString().Equals("TVTooltipBroadCast"))
            {
                // The table is read from the shared factory instance on every conversion, so the
                // result follows whatever table the device manager holds at that moment.
                currentBroadcastingType = OBRINIXUtil.NextBct(currentBroadcastingType, ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl);
            }

            switch (currentBroadcastingType)
            {
                case BroadcastingType.BCT_TVTER:
                    return GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_01") as string;

                case BroadcastingType.BCT_TVTER_SIXCH_AVAILABLE:
                    return GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_02") as string;

                case BroadcastingType.BCT_TVBSD:
                    return GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_03") as string;

                case BroadcastingType.BCT_TVCATV:
                    return GetString.GetResourceFromResourceDictionary("W_G_COMMON_TV_08") as string;

                case BroadcastingType.BCT_TUNER_ALL:
                    return GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_SHORT_07") as string;

                // Types without a case give an empty string, so the label is blank instead of the
                // conversion failing.
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
