/*
 * Two WPF binding converters turn program-search values into display text or images, and the
 * parameter string picks which conversion runs. The single-value converter formats a duration in
 * seconds, a thumbnail (falling back to a default image) and a packed channel number. The
 * multi-value converter builds a start–end time line, asks the device manager from the common
 * factory for a channel number or service name, or sums two sizes. Either converter returns an
 * empty string as soon as a bound value is still unset.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media.Imaging;


using System.Xml.Serialization;


// EPG抽出方法

using Obrinix.Common;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
	/// <summary>
	/// 番組検索子画面：属性値コンバータ
	/// </summary>
	public class SceneSearchConverter : IValueConverter
	{
		/// <summary>
		/// The parameter selects the case, and a null parameter throws here. The value is unboxed
		/// with a direct cast, so it must already have the exact type each case expects.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// 返り値
			string retString = string.Empty;

			// 属性名に対する処理を振り分け
			string paramResult = parameter.ToString();

			// An unset binding source is shown as empty text instead of reaching the casts below.
			if (DependencyProperty.UnsetValue == value)
			{
				return String.Empty;
			}

			switch (paramResult)
			{
                case "duration":
                    int hour;
                    int minute;
                    int mod;

                    string hourTemp;
                    string minuteTemp;

					// Worked example: 3690 seconds gives hour 1, minute 90/60 = 1 and leftover
					// seconds 30. Those seconds round the minute up to 2, so the result is
					// "(01時間02分)".
					int temp = (int)value;

					hour = temp / 3600;

					mod = temp % 3600;
					minute = mod / 60;
					mod = temp % 60;

					if (mod >= 30)
					{
						minute = minute + 1;
					}

					hourTemp = hour.ToString();
					minuteTemp = minute.ToString();
					// 先頭0あわせ
					if (minute < 10)
					{
						minuteTemp = "0" + minuteTemp.ToString();
					}
					if (hour < 10)
					{
						hourTemp = "0" + hourTemp.ToString();
					}
					retString = "(" + hourTemp + "時間" + minuteTemp + "分)";

					break;

                case "thumbnail":

					// 引数値が空またはnullの場合、デフォルト画像を返す
					BitmapSource dd = (BitmapSource)value;
					if (dd == null)
					{
						// The default image is returned as a relative pack path string, so the
						// binding target must accept a string as an image source. A non-null
						// bitmap is returned unchanged.
						retString = "../Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/thumbnail_videoDefault.png";
					} else
					{
						return (BitmapSource)value;
					}

					break;

                case "channelNumber":

					// The last digit is a sub-number and the rest is the channel, padded to three
					// digits. For example, 1012 gives 101 and 2, so the text is "101-2". The value
					// 40 gives "004", and 5 gives channel 0, so the result is empty.
					int chNumber = (int)value;
					string retChannel = string.Empty;

					// 10000以上の数値にはならない
					chNumber = chNumber % 10000;

					int sevices = 0;

					sevices = chNumber % 10;
					int number = (chNumber - sevices) / 10;

					// 返り値の検査
					if (number == 0)
					{
						return string.Empty;
					}

					if (number / 100 == 0)
					{
						retChannel += "0";
					}

					if (number / 10 == 0)
					{
						retChannel += "0";
					}

					retChannel += System.Convert.ToString(number);

					if (sevices != 0)
					{
						retChannel += "-" + System.Convert.ToString(sevices);
					}


					return retChannel;

                default:

					break;
			}

			return retString;
		}

		/// <summary>
		///  デバイス検索クラスに題名問い合わせ
		/// </summary>
		/// <param name="deviceid"></param>
		/// <param name="devicename"></param>
		private void GetDeviceName(string deviceid, ref string devicename)
		{
			// devicename keeps its incoming value whenever the manager, the service or its
			// properties are null.
			IDeviceManager idm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

			if (idm != null)
			{
				DeviceService service = idm.GetDeviceServiceFromAllDeviceByID(deviceid);
				if (service != null)
				{
					if (service.Properties != null)
					{
						devicename = service.Properties.Name;
					}

				}
			}
		}


		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// This converter is one-way only. A two-way binding that uses it throws when the
			// target value changes.
			throw new Exception("The method or operation is not implemented.");
		}
	}

	// 複数変換子。繋がる単数変換子の型があっていないとだめ
	public class MultiSceneSearchConverter : IMultiValueConverter
	{
		/// <summary>
		/// 複数の値を表示用文字列に変換
		/// </summary>
		/// <param name="values"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Each case reads values by position, so the binding's child order must match the
			// indexes used below.
			string retString = string.Empty;

			foreach (object obj in values)
			{
				if (DependencyProperty.UnsetValue == obj)
				{
					return String.Empty;
				}
			}

			// 属性名に対する処理を振り分け
			switch ((string)parameter)
			{
				case "startDateTime":

					// 文字列から時間に変更してから出力 + 追加文字を付加		イベント開始:M月d日(曜日)
					string startTime = (string)values[0];
					// The end time is the start's clock time plus the duration in seconds, carried
					// second to minute to hour and wrapped at 24. For example, start 23:50:00 with
					// 1200 seconds gives 0 h 20 m 0 s plus 23:50:00, which is 70 minutes. That
					// carries to hour 24, which wraps to "00:10". The end date itself is never
					// shown.
					DateTime date = OBRINIXTool.ConvertToDateTime(startTime);

					//2014/04/01 00:00:00 + 01:05
					int Temp = System.Convert.ToInt32(values[1]);
					int durationsecond = Temp % 60;
					int durationmin = Temp / 60;

					int durationhour = durationmin / 60;
					durationmin = durationmin % 60;

					// 時間秒
					durationsecond = durationsecond + date.Second;
					durationmin = durationmin + date.Minute;
					durationhour = durationhour + date.Hour;

					// 時間分秒を篩いかける
					if (durationsecond >= 60)
					{
						durationmin++;
						durationsecond = durationsecond % 60;
					}

					if (durationmin >= 60)
					{
						durationhour++;
						durationmin = durationmin % 60;
					}

					if (durationhour >= 24)
					{
						durationhour = durationhour % 24;
					}

					string finishHour = durationhour.ToString();
					if (durationhour < 10)
					{
						finishHour = "0" + durationhour.ToString();
					}
					else
					{
						finishHour = durationhour.ToString();
					}

					string finishMin = "\0";

					if (durationmin < 10)
					{
						finishMin = "0" + durationmin.ToString();
					}
					else
					{
						finishMin = durationmin.ToString();
					}

					string dayOfTheWeek = String.Empty;

					System.DayOfWeek dayOfWeek = date.DayOfWeek;
					switch (dayOfWeek)
					{
						case DayOfWeek.Monday:
							dayOfTheWeek = "月";
							break;
						case DayOfWeek.Tuesday:
							dayOfTheWeek = "火";
							break;
						case DayOfWeek.Wednesday:
							dayOfTheWeek = "水";
							break;
						case DayOfWeek.Thursday:
							dayOfTheWeek = "木";
							break;
						case DayOfWeek.Friday:
							dayOfTheWeek = "金";
							break;
						case DayOfWeek.Saturday:
							dayOfTheWeek = "土";
							break;
						case DayOfWeek.Sunday:
							dayOfTheWeek = "日";
							break;
					}

					// Output shape: start date, the weekday character in brackets, four spaces,
					// then start HH:mm, a dash and the computed end HH:mm.
					retString = date.ToString("yyyy-MM-dd") + "(" + dayOfTheWeek + ")    " + date.ToString("HH:mm") + "-" + finishHour + ":" + finishMin;

					break;
				case "channelNumber":

					// values[0] is cast to BroadcastingType and passed with the TS id to the
					// device manager for the channel number. The number is formatted with the same
					// three-digit padding and "-n" suffix as the single-value converter. Unlike
					// that converter, a channel part of 0 yields "000" rather than empty text.
					int service_id = (int)values[0];
					int ts_id = (int)values[1];
					string deviceid = (string)values[2];
					// A null device id or an unknown device leaves the result empty.
					if (deviceid != null)
					{
						IDeviceManager idm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
						DeviceService deviceservice = idm.GetDeviceServiceFromAllDeviceByID(deviceid);
						if (deviceservice != null)
						{
							int cNumber = idm.GetChannelNo(deviceservice, (BroadcastingType)service_id, ts_id);

							int sevices = 0;

							sevices = cNumber % 10;
							int number = (cNumber - sevices) / 10;

							if (sevices == 0) 
							{
								if (number / 100 == 0)
								{
									retString += "0";
								}

								if (number / 10 == 0)
								{
									retString += "0";
								}

								retString += System.Convert.ToString(number);
							} 
							else
							{
								if (number / 100 == 0)
								{
									retString += "0";
								}

								if (number / 10 == 0)
								{
									retString += "0";
								}

								retString += System.Convert.ToString(number);

								retString += "-" + System.Convert.ToString(sevices);
							}
						}
					}

					break;
				case "errorChannelName":

					// サービスタイプ
					int serviceType = (int)values[0];
					int serviceId = (int)values[1];
					string deviceID = (string)values[2];
					if (deviceID != null)
					{
						IDeviceManager idm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
						DeviceService deviceservice = idm.GetDeviceServiceFromAllDeviceByID(deviceID);
						if (deviceservice != null)
						{
							Channel channel = null;
							channel = idm.GetChannel(deviceservice, (BroadcastingType)serviceType, serviceId);
							if (channel != null)
							{
								retString = channel.serviceName;
							}
						}

					}
					break;
				case "container.main":

					// Both values must be boxed ulong, or the unboxing throws. The sum is
					// formatted by FileSizeUtility with a base of 1024.
					double Item = System.Convert.ToDouble((ulong)values[0]);
					double Option = System.Convert.ToDouble((ulong)values[1]);
					double Sum = Item + Option;
					retString = FileSizeUtility.SizeToString(Sum, 1024d);

		
					break;
				default:
					// Two values are joined with one space so that ConvertBack can split them
					// again.
					retString = values[0] + " " + values[1];

					break;
			}

			return retString;

		}


		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{

			// The split only gives back the original two parts when neither value contains a
			// space. Each part comes back as a string whatever the target types are.
			return ((String)value).Split(' ');

		}

	}

}
