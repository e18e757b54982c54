/*
 * Turns a numeric error code, with an optional device id, into localized message text for WPF
 * multi-binding. Convert reads the code and the device id from the bound values and hands them to
 * NgIdToString. Negative codes pick a fixed message, and zero or positive codes index a cached
 * word list. All text comes from GetString.GetResourceFromResourceDictionary. The word list is
 * filled once on first use and kept in a static field shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Multi-value converter: values[0] must hold the int code and values[1] the device id string.
    /// The static NgIdToString can also be called directly, without binding.
    /// </summary>
    public class NgIdConverter : IMultiValueConverter
    {
        /// <summary>
        /// Lookup for non-negative codes, indexed by code. It stays null until NgIdToString first
        /// handles a code of zero or more, then is reused by all later calls and all instances.
        /// </summary>
        private static List<string> NgId_Word_List = null;

        #region IMultiValueConverter メンバ

        /// <summary>
        /// Returns the empty string when the code is not yet bound. It also returns the empty
        /// string when anything inside the try throws, such as a values array shorter than two, a
        /// values[0] that is not a boxed int, or a failing resource lookup.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string retStr = string.Empty;
            try
            {
                // DependencyProperty.UnsetValue marks a binding that has produced no value yet, so
                // the code is only read once it exists.
                if (values[0] != DependencyProperty.UnsetValue)
                {
                    int ngId = (int)values[0];
                    // An unset device id becomes null, which NgIdToString treats the same as an
                    // empty id.
                    string did = values[1] != DependencyProperty.UnsetValue ? (string)values[1] : null;
                    retStr = NgIdConverter.NgIdToString(ngId, did);
                }
            }
            catch (Exception ex)
            {
            }

            return retStr;
        }

        /// <summary>
        /// Conversion is one-way; any call back from target to source throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        /// <summary>
        /// Negative codes select a fixed message in the switch, and codes -2 and -3 add a device
        /// name when deviceId resolves to a device. Zero and above index NgId_Word_List. Example:
        /// ngId 3 returns the entry built from D_RECERR_01_05, and ngId -7 falls to the default
        /// branch.
        /// </summary>
        public static string NgIdToString(int ngId, string deviceId)
        {
            string returnStr = string.Empty;

            if (ngId < 0)
            {
                switch (ngId)
                {
                    // ストレージ目的エラー(Record AcquireTarget Start［データ抽出予約目的］エラー(m_assignedStorageIdOfTarget=%x))
                    case -1:
                        returnStr = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_040");
                        break;

                    // デバイス目的エラー
                    case -2:
                        // Without a device id, or when the manager finds no device with that id,
                        // device stays null and the message without a name is used.
                        DeviceService device = null;
                        if (!string.IsNullOrEmpty(deviceId))
                        {
                            // The device is looked up through the shared factory's device manager,
                            // searching all devices by id.
                            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            device = deviceManager.GetDeviceServiceFromAllDeviceByID(deviceId);
                        }
                        // The found-device format takes the device name as {0} and a line break as
                        // {1}; the no-device format gets only the line break.
                        returnStr = (device == null) ?
                            string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_041_2")
                                            , Environment.NewLine) :
                            string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_041")
                                            , device.Properties.Name, Environment.NewLine);
                        break;

                    // 削除失敗
                    case -3:
                        DeviceService deleteItemStorageIdDevice = null;
                        if (!string.IsNullOrEmpty(deviceId))
                        {
                            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            deleteItemStorageIdDevice = deviceManager.GetDeviceServiceFromAllDeviceByID(deviceId);
                        }
                        // Unlike case -2, the no-device text here is used as it is, with no
                        // string.Format call.
                        returnStr = (deleteItemStorageIdDevice == null) ?
                                (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_042") :
                                string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_043"), deleteItemStorageIdDevice.Properties.Name);
                        break;

                    // コピーフラグ1以上番組削除エラー
                    case -4:
                        returnStr = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_044");
                        break;

                    // プロテクトされた番組の削除（レコーダーエラーコード＝“-5”）
                    case -5:
                        returnStr = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_045");
                        break;

                    // HD残量監視閾値監視不許可（Recoder AcquireTarget Start［残量監視］エラー(m_ionHddOfTarget=%d, m_excomssOfTarget=%d, m_cxOfThreshold=%x, m_cyOfThreshold=%x)）
                    case -6:
                        returnStr = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_046");
                        break;

                    // デフォルトコードは（FF-0）にして返す
                    case -9:     //	-9	被シーン検索サーバ停止エラー
                    // Code -9 and every negative code not listed above share this message,
                    // formatted with one line break.
                    default:
                        returnStr = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_047"), Environment.NewLine);
                        break;
                }
            }
            else
            {
                // Index 0 is the empty string and indexes 1 to 24 hold resource text, so the list
                // always has 25 entries.
                if (NgId_Word_List == null)
                {
                    NgId_Word_List = new List<string>();
                    NgId_Word_List.Add(string.Empty);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_03") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_04") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_05") as string);
                    // This entry's format receives three line breaks as its arguments.
                    NgId_Word_List.Add(string.Format(GetString.GetResourceFromResourceDictionary("D_RECERR_01_06") as string, Environment.NewLine, Environment.NewLine, Environment.NewLine));
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_07") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_08") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_09") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_10") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_11") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_12") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_13") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_14") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_15") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_16") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_17") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_18") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_19") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_20") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_21") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_22") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_23") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_24") as string);
                    // Index 23 holds D_RECERR_01_26 and index 24, the last, holds D_RECERR_01_25,
                    // so a clamped code shows the 01_25 text.
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_26") as string);
                    NgId_Word_List.Add(GetString.GetResourceFromResourceDictionary("D_RECERR_01_25") as string);
                }

                // Codes at or past Count are clamped to the last index: ngId 30 becomes 24.
                if (ngId < 0 || NgId_Word_List.Count <= ngId)
                {
                    ngId = NgId_Word_List.Count - 1;
                }
                returnStr = NgId_Word_List[ngId];
            }

            return returnStr;
        }

        #endregion
    }
}
