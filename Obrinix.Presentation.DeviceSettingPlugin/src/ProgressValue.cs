/*
 * Bindable holder for a progress percentage and its display text. Each setter raises
 * PropertyChanged with its property name so bound controls refresh, and ProgressWindow always sets
 * both values together.
 */
using System.ComponentModel;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
      //実装 WorkProgressValue(float 能用)を状態値
    public class ProgressValue : INotifyPropertyChanged
    {
        private int _progressValue;
        private string _workprogressvaluestr = string.Empty;

        public int WorkProgressValue
        {

            get { return _progressValue; }
            set
            {
                // The notification is raised even when the value is unchanged.
                _progressValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WorkProgressValue"));

            }

        }

        public string WorkProgressValueStr
        {

            get { return _workprogressvaluestr; }
            set
            {
                _workprogressvaluestr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WorkProgressValueStr"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged = null;

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }


    } 

}
