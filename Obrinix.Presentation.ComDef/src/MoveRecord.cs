using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// List item of the PC (HDD) export list: the recording and whether it can be moved, and if
    /// not, the text that tells why.
    /// </summary>
    public class MoveRecord : INotifyPropertyChanged
    {
        private bool _isRecordCanMove = true;
        private string _cannotMoveReason = string.Empty;

        public MoveRecord(ObrinixRecord record)
        {
            RecordItem = record;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObrinixRecord RecordItem { get; private set; }

        public bool IsRecordCanMove
        {
            get { return _isRecordCanMove; }
            set { _isRecordCanMove = value; OnPropertyChanged(nameof(IsRecordCanMove)); }
        }

        public string CannotMoveReason
        {
            get { return _cannotMoveReason; }
            set { _cannotMoveReason = value; OnPropertyChanged(nameof(CannotMoveReason)); }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
