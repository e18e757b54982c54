/*
 * Holds one player-state label for a selectable list. The name is fixed when the object is built.
 * IsCurrentPlayingChoise can change, and each change is reported to bindings through
 * PropertyChanged.
 */
using Obrinix.Common;
using System.ComponentModel;


namespace Obrinix.Presentation.ComDef
{
    public class NicoNicoPlayerStateInfoString : INotifyPropertyChanged
    {
        private string _infoName;

       /// <summary>
        /// ニコニコアプリ連動用WATCHページ状態
        /// </summary>
        /// <param name="statename"></param>
        public NicoNicoPlayerStateInfoString(string statename)
        {
            _infoName = statename;
        }
        
        /// <summary>
        /// Read-only, with no change notification, because the name never changes after the
        /// constructor.
        /// </summary>
        public string InfoName
        {
            get { return _infoName; }
        }

       private bool _isCurrentPlayingChoise;

        public bool IsCurrentPlayingChoise
        {
            get { return _isCurrentPlayingChoise; }
            set
            {
                // The field is stored before the event is raised, so handlers that read the
                // property get the new value. Every set raises the event, even when the value has
                // not changed.
                _isCurrentPlayingChoise = value;
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCurrentPlayingChoise"));
                }
            }
        }


        #region " Implement INotifyPropertyChanged "

        /// <summary>
        /// INotifyPropertyChanged の実装
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        }
}
