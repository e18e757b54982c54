/*
 * Item model for a checkable list entry, holding a nullable check state and a display string; only
 * BIsChecked raises PropertyChanged, so a new ContentString is not pushed to bindings.
 */
using System;
using System.ComponentModel;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class MySearchHasCBListBoxItmeClass : INotifyPropertyChanged
    {
        private Boolean? _bIsChecked = false;
        public Boolean? BIsChecked 
        { 
            get 
            { 
                return _bIsChecked; 
            }
            set 
            { 
                _bIsChecked = value;
                OnPropertyChanged("BIsChecked");
            }
        }

        private string _contentString = string.Empty;
        public string ContentString { get; set; }

        //INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when at least one handler is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
