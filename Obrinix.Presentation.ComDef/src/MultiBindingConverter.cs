/*
 * Turns several bound values into one display object for WPF multi-bindings, with the binding's
 * ConverterParameter string choosing the format. Most cases build a string: start and current
 * playback times, a zero-padded channel number, a channel's service name, a storage size total, or
 * an EPG channel number. The HDDMoveStorage case instead returns a device icon image chosen by
 * GetBitmapImageUri. Channel and device lookups go through the device manager held by the shared
 * ObrinixPCommonFactory instance. Each case expects its values in a fixed order and type, and in
 * the text cases a lookup that finds nothing leaves the result empty.
 */
using System;

using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    public class MultiBindingConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string _time = string.Empty;
            //Valuesに設定値がない場合は戻る
            foreach (object o in values)
            {
                // Checked before the switch, so even HDDMoveStorage yields an empty string rather
                // than an image while any source is still unset.
                if (System.Windows.DependencyProperty.UnsetValue == o) return string.Empty.ToString();
            }

            //バインディングされたパラメータを取得
            string str = (string)parameter;
            // A null parameter matches no case and goes to default; a non-string parameter makes
            // the cast above throw InvalidCastException.
            switch (str)
            {
                // values[0] is the start time as text for OBRINIXTool.ConvertToDateTime, values[1]
                // the elapsed position in seconds; the result reads start date, weekday, start
                // time, then start time plus position.
                case "startDateTime":
                    {
                        string _datetime = (string)values[0];
                        DateTime _dateTime = OBRINIXTool.ConvertToDateTime(_datetime);
                        Int32 _currentPos = System.Convert.ToInt32(values[1]);
                        // Splits the position into hours, minutes and seconds, e.g. 1250 s gives 0
                        // h, 20 min, 50 s.
                        Int32 seconds = _currentPos % 60;
                        Int32 minutes = _currentPos / 60;
                        Int32 hours = minutes / 60;
                        minutes = minutes % 60;
                        // Parts are added first and carried once below; one carry suffices because
                        // seconds stay under 120 and minutes under 120. With start 21:50:40 and
                        // 1250 s, seconds reach 90 and minutes 70, which carry to 22:11.
                        seconds += _dateTime.Second;
                        minutes += _dateTime.Minute;
                        hours += _dateTime.Hour;

                        if (seconds >= 60)
                        {
                            minutes++;
                            seconds = seconds % 60;
                        }
                        if (minutes >= 60)
                        {
                            hours++;
                            minutes = minutes % 60;
                        }
                        // Wraps past midnight to the clock hour only; the date shown stays the
                        // start date, and whole days in the position are lost.
                        if (hours >= 24)
                        {
                            hours = hours % 24;
                        }

                        // Hours and minutes are zero-padded to two digits so the end time lines up
                        // with the HH:mm start time.
                        string strHour = hours.ToString();
                        if (hours < 10)
                        {
                            strHour = "0" + hours.ToString();
                        }
                        else
                        {
                            strHour = hours.ToString();
                        }
                        string strMin = "\0";
                        if (minutes < 10)
                        {
                            strMin = "0" + minutes.ToString();
                        }
                        else
                        {
                            strMin = minutes.ToString();
                        }
                        // The weekday comes from the start date, not from the computed end time.
                        string week = string.Empty;
                        switch (_dateTime.DayOfWeek)
                        {
                            case System.DayOfWeek.Sunday:
                                week = "日"; break;
                            case System.DayOfWeek.Monday:
                                week = "月"; break;
                            case System.DayOfWeek.Tuesday:
                                week = "火"; break;
                            case System.DayOfWeek.Wednesday:
                                week = "水"; break;
                            case System.DayOfWeek.Thursday:
                                week = "木"; break;
                            case System.DayOfWeek.Friday:
                                week = "金"; break;
                            case System.DayOfWeek.Saturday:
                                week = "土"; break;
                        }
                        // The "/" in the format is replaced by the current culture's date
                        // separator; the culture argument passed to Convert is not used here.
                        _time = _dateTime.ToString("yyyy/MM/dd") + "(" + week + ") " + _dateTime.ToString("HH:mm") + " - " + strHour + ":" + strMin;
                        break;
                    }
                // Same computation as startDateTime apart from the seconds adjustment below and a
                // date written with literal hyphens.
                case "VideoStartDateTime":
                    {
                        string _datetime = (string)values[0];
                        DateTime _dateTime = OBRINIXTool.ConvertToDateTime(_datetime);
                        Int32 _currentPos = System.Convert.ToInt32(values[1]);

                        //スキップなどで半端な時間になった場合に再度計算すると、スキップされた時間が表示されてしまう
                        if (45 <= _dateTime.Second && 15 >= _currentPos)
                        {
                            //現在表示されているより進んだ時間で表示したい場合があるので。
                            _dateTime = _dateTime.AddSeconds(15);
                        }
                        // With start 10:00:50 and position 0, the shift above moves the start to
                        // 10:01:05, so both times read 10:01 instead of 10:00; because _dateTime
                        // itself is shifted, the printed date, weekday and start HH:mm use the
                        // shifted value too.
                        Int32 seconds = _currentPos % 60;
                        Int32 minutes = (_currentPos / 60) % 60;
                        // Same split as startDateTime, written as a direct division by 3600.
                        Int32 hours = _currentPos / 3600;
                        seconds += _dateTime.Second;
                        minutes += _dateTime.Minute;
                        hours += _dateTime.Hour;

                        if (seconds >= 60)
                        {
                            minutes++;
                            seconds = seconds % 60;
                        }
                        if (minutes >= 60)
                        {
                            hours++;
                            minutes = minutes % 60;
                        }
                        if (hours >= 24)
                        {
                            hours = hours % 24;
                        }

                        string strHour = hours.ToString();
                        if (hours < 10)
                        {
                            strHour = "0" + hours.ToString();
                        }
                        else
                        {
                            strHour = hours.ToString();
                        }
                        string strMin = "\0";
                        if (minutes < 10)
                        {
                            strMin = "0" + minutes.ToString();
                        }
                        else
                        {
                            strMin = minutes.ToString();
                        }
                        string week = string.Empty;
                        switch (_dateTime.DayOfWeek)
                        {
                            case System.DayOfWeek.Sunday:
                                week = "日"; break;
                            case System.DayOfWeek.Monday:
                                week = "月"; break;
                            case System.DayOfWeek.Tuesday:
                                week = "火"; break;
                            case System.DayOfWeek.Wednesday:
                                week = "水"; break;
                            case System.DayOfWeek.Thursday:
                                week = "木"; break;
                            case System.DayOfWeek.Friday:
                                week = "金"; break;
                            case System.DayOfWeek.Saturday:
                                week = "土"; break;
                        }
                        _time = _dateTime.ToString("yyyy-MM-dd") + "(" + week + ") " + _dateTime.ToString("HH:mm") + " - " + strHour + ":" + strMin;
                        break;
                    }
                // Expects a BroadcastingType, an int channel id and a device id string in that
                // order; a null id or an unknown device leaves the result empty.
                case "channelNumber":
                    {
                        BroadcastingType _broadcastingType = (BroadcastingType)values[0];
                        Int32 _channnelId = (int)values[1];
                        string _id = (string)values[2];
                        if (_id == null) break;
                        IDeviceManager _dManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        DeviceService _device = _dManager.GetDeviceServiceFromAllDeviceByID(_id);
                        if (_device == null) break;
                        Int32 _chNum = _dManager.GetChannelNo(_device, _broadcastingType, _channnelId);
                        // The last decimal digit of the device manager's channel number is split
                        // off as a sub-number: 421 gives main 42 and sub 1.
                        Int32 _sybNum = 0;
                        _sybNum = _chNum % 10;
                        Int32 _chSum = (_chNum - _sybNum) / 10;
                        // A sub-number of 0 shows the padded main number alone, e.g. 50 becomes
                        // 005; otherwise it follows a dash, e.g. 421 becomes 042-1.
                        if (_sybNum == 0)
                        {
                            // Pads the main number to three digits, e.g. 5 becomes Obrinix.Presentation.SettingMsgBox and 42
                            // becomes 042.
                            if ((_chSum / 100) == 0)
                            {
                                _time += "0";
                            }
                            if ((_chSum / 10) == 0)
                            {
                                _time += "0";
                            }
                            _time += System.Convert.ToString(_chSum);
                        }
                        else
                        {
                            if ((_chSum / 100) == 0)
                            {
                                _time += "0";
                            }
                            if ((_chSum / 10) == 0)
                            {
                                _time += "0";
                            }
                            _time += System.Convert.ToString(_chSum) + "-" + System.Convert.ToString(_sybNum);
                        }
                        break;
                    }
                // Takes the same three values as channelNumber and shows the channel's
                // serviceName, or an empty string when the id is null or the device or channel is
                // not found.
                case "errorChannelName":
                    {
                        BroadcastingType _broadcastingType = (BroadcastingType)values[0];
                        Int32 _channelId = (int)values[1];
                        string _id = (string)values[2];
                        if (_id == null) break;
                        IDeviceManager _dManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        DeviceService _device = _dManager.GetDeviceServiceFromAllDeviceByID(_id);
                        if (_device == null) break;
                        Channel _channel = null;
                        _channel = _dManager.GetChannel(_device, _broadcastingType, _channelId);
                        if (_channel == null) break;
                        _time = _channel.serviceName;
                        break;
                    }
                case "container.main":
                    {
                        // These casts unbox, so both values must be boxed UInt64 exactly; a boxed
                        // long or int throws InvalidCastException. The sum of the two is passed
                        // with 1024d to FileSizeUtility.SizeToString.
                        double use = System.Convert.ToDouble((UInt64)values[0]);
                        double free = System.Convert.ToDouble((UInt64)values[1]);
                        Double _sum = use + free;

                        _time = FileSizeUtility.SizeToString(_sum, 1024d);
                        break;
                    }
                case "EPGChannelNumber":
                    {
                        // Needs at least two values; "as int?" turns any value that is not a boxed
                        // int into null instead of throwing, and a missing major number leaves the
                        // result empty.
                        if (values.Length <= 1)
                        {
                            break;
                        }
                        int? major = values[0] as int?;
                        int? minor = values[1] as int?;
                        if (!major.HasValue)
                        {
                            break;
                        }

                        // A nonzero minor is appended after a dash, while D3 pads the major to at
                        // least three digits: 5 with 0 gives 005, 101 with 2 gives 101-2.
                        if (minor.HasValue && minor.Value != 0)
                        {
                            _time = string.Format("{0:D3}-{1}", major.Value, minor.Value);
                        }
                        else _time = string.Format("{0:D3}", major.Value);
                        break;
                    }
                case "HDDMoveStorage":
                    {
                        // values[0] goes through Convert.ToString, so null becomes an empty id,
                        // while values[1] must be a boxed int.
                        string deviceid = System.Convert.ToString(values[0]);
                        int storagetype = (int)values[1];

                        System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
                        // Fills the same instance created above; if the device manager is null,
                        // the image comes back without ever being initialized.
                        GetBitmapImageUri(deviceid, storagetype, ref bitmapimage);
                        return bitmapimage;
                    }
                default:
                    // Joins the first two values with a space, so at least two values are
                    // required; a null value prints as nothing.
                    _time = values[0] + " " + values[1];
                    break;
            }

            return _time;
        }

        /// <summary>
        /// Picks an icon by device type from pack URIs in the UIPartsResource assembly and loads it
        /// into the given image; each UriSource assignment sits between BeginInit and EndInit,
        /// which the image requires before it loads.
        /// </summary>
        private void GetBitmapImageUri(string deviceid, int storageid, ref System.Windows.Media.Imaging.BitmapImage bitmapimage)
        {
            IDeviceManager _dManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (_dManager != null)
            {
                DeviceService _device = _dManager.GetDeviceServiceFromAllDeviceByID(deviceid);
                // An id the device manager does not know gets the nasne icon.
                if (_device == null)
                {
                    bitmapimage.BeginInit();
                    bitmapimage.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_device_nasne.png");
                    bitmapimage.EndInit();
                    return;
                }
                switch (_device.Properties.DeviceType)
                {
                    // PC types break without touching the image, leaving it with no source.
                    case DeviceType.PC_DMP:
                    case DeviceType.PC_DMS:
                        break;
                    case DeviceType.Recorder:
                        bitmapimage.BeginInit();
                        bitmapimage.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_device_pc.png");
                        bitmapimage.EndInit();
                        break;
                    case DeviceType.Smartphone:
                        bitmapimage.BeginInit();
                        bitmapimage.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_device_bdr.png");
                        bitmapimage.EndInit();
                        break;
                    case DeviceType.Tv_DMP:
                    case DeviceType.Tv_DMS:
                        bitmapimage.BeginInit();
                        bitmapimage.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_device_dms.png");
                        bitmapimage.EndInit();
                        break;
                    default:
                        // Storage devices are matched here: storage id 1 selects the hdd icon and
                        // any other id the nasne icon; other unlisted types leave the image
                        // without a source.
                        if (DeviceType.Storage == _device.Properties.DeviceType)
                        {
                            bitmapimage.BeginInit();
                            if (1 == storageid)
                            {
                                bitmapimage.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_device_hdd.png");
                            }
                            else
                            {
                                bitmapimage.UriSource = new Uri("pack://application:,,,/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoPlugin/icon_device_nasne.png");
                            }
                            bitmapimage.EndInit();
                        }
                        break;

                }
            }
            return;
        }



        /// <summary>
        /// Returns the displayed text split on spaces; the pieces are strings rather than the typed
        /// source values, and a null value throws.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((string)value).Split(' ');
        }
    }

}
