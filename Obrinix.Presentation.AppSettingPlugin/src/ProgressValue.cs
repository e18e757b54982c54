/*
 * Holds a progress number and its display text as bindable values. It raises PropertyChanged by
 * name on every set, even when the value has not changed.
 */
using System.ComponentModel;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class ProgressValue : INotifyPropertyChanged
    {
        private int _progressValue;
        /// <summary>
        /// The number and the text are independent, so setting one does not update the other;
        /// UpdateProgress sets both.
        /// </summary>
        public int WorkProgressValue
        {
            get { return _progressValue; }
            set { _progressValue = value; OnPropertyChanged(new PropertyChangedEventArgs("WorkProgressValue")); }
        }

        private string _workprogressvaluestr = string.Empty;
        public string WorkProgressValueStr
        {
            get { return _workprogressvaluestr; }
            set { _workprogressvaluestr = value; OnPropertyChanged(new PropertyChangedEventArgs("WorkProgressValueStr")); }
        }

        #region INotifyPropertyChanged 成员
		
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is public, so outside code can raise notifications under any name.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
        #endregion
    }
}
