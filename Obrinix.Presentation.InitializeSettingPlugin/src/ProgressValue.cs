/*
 * Holds a progress percentage and its display text so that XAML bindings can follow them. Each
 * setter stores the value and then raises PropertyChanged with that property's name, even when the
 * value has not changed. ProgressWindow reads the instance from its "pv" resource and uses it as
 * the DataContext.
 */
using System.ComponentModel;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public class ProgressValue : INotifyPropertyChanged 
    {
        private int _progressValue;

        public int WorkProgressValue
        {
            get
            {
                return this._progressValue;
            }
            set
            {
                this._progressValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WorkProgressValue"));
            }
        }

        private string _workprogressvaluestr=string.Empty;

        public string WorkProgressValueStr
        {
            get
            {
                return this._workprogressvaluestr;
            }
            set
            {
                this._workprogressvaluestr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("WorkProgressValueStr"));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so callers can raise change notifications themselves, and it does nothing when
        /// nobody has subscribed.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e); 
           
        }

        #endregion
    }
}
