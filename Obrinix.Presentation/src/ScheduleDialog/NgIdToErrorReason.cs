/*
 * Turns an integer failure id into a localized failure-reason string for WPF bindings. The id is
 * used as an index into a list that the constructor fills once per converter instance. The list is
 * filled in a fixed order from resource-dictionary lookups. Convert reads a string from the list
 * by position. ConvertBack does not reverse that lookup: it ignores the displayed text and returns
 * the converter parameter as an int.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Obrinix.Presentation.ScheduleDialog
{
    public class NgIdToErrorReason : IValueConverter
    {
        /// <summary>
        /// 下载失败原因列表
        /// </summary>
        public ObservableCollection<string> NgId_Word_List = new ObservableCollection<string>();

        /// <summary>
        /// 构造函数(初始化下载失败原因列表)
        /// </summary>
        public NgIdToErrorReason()
        {
            // Index 0 holds an empty string, so id 0 shows no reason. Resource entries start at
            // index 1 and key suffix 03, so id n maps to suffix n+2 up to id 22, which maps to
            // D_RECERR_01_24. For example, id 3 yields D_RECERR_01_05.
            NgId_Word_List.Add(String.Empty);
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_03") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_04") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_05") as string));
            // This resource is used as a format string, and any {0} to {2} placeholders in it are
            // each filled with Environment.NewLine. That splits the message over several lines at
            // index 4.
            NgId_Word_List.Add(String.Format((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_06") as string), Environment.NewLine, Environment.NewLine, Environment.NewLine));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_07") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_08") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_09") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_10") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_11") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_12") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_13") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_14") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_15") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_16") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_17") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_18") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_19") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_20") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_21") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_22") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_23") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_24") as string));
            // Key 26 is added before key 25, so id 23 shows D_RECERR_01_26 and id 24 shows
            // D_RECERR_01_25. Ids select by list position, not by key suffix. After this step the
            // list holds 25 entries, so valid ids are 0 to 24.
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_26") as string));
            NgId_Word_List.Add((ComDef.GetString.GetResourceFromResourceDictionary("D_RECERR_01_25") as string));
            
        }
        /// <summary>
        /// 将ngId转换成下载失败原因
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed int. A null value throws NullReferenceException, and
            // any other boxed type throws InvalidCastException. An id outside 0 to 24 makes the
            // indexer on the next line throw ArgumentOutOfRangeException.
            int ngId = (int)value;
            string reason = NgId_Word_List[ngId];

            return reason;
        }
        /// <summary>
        /// Convert() 反函数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is not used. The parameter must be non-null and parse as an int,
            // otherwise this throws.
            return Int32.Parse(parameter.ToString());
        }
    }
    
}
