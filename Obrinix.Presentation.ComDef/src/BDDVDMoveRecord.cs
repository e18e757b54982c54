/*
 * Holds one recording for the export list and exposes, through change notification, whether it can
 * be moved, why not, and where the drag insert line is drawn. IsRecordCanMove is derived from two
 * flags, and each flag's setter also announces it so bindings to it refresh. The chapter fields
 * are plain properties that raise no notification.
 */
using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// List item of the BD/DVD export list. A recording can be moved when it passed the start
    /// checks and the disc in the drive takes it. Chapters are loaded from the recorder later
    /// (ChapterStatus tells how far that got).
    /// </summary>
    public class BDDVDMoveRecord : INotifyPropertyChanged
    {
        /// <summary>
        /// NoAttempted is the start value set by the constructor.
        /// </summary>
        public enum ChapterState
        {
            NoAttempted,
            Inprogress,
            Failed,
            Loaded,
        }

        /// <summary>
        /// Both flags start true, so a new record can be moved until a check sets one of them
        /// false.
        /// </summary>
        private bool _isRecordPassedInitCheck = true;
        private bool _isRecordSupportedByDisc = true;
        private string _cannotMoveReason = string.Empty;
        private bool _showInsertLineOfUp;
        private bool _showInsertLineOfDown;
        private bool _isChapterNumberLimitOver;

        public BDDVDMoveRecord(ObrinixRecord record)
        {
            RecordItem = record;
            ChapterStatus = ChapterState.NoAttempted;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObrinixRecord RecordItem { get; private set; }

        /// <summary>
        /// Computed and not stored: it is false as soon as either flag is false.
        /// </summary>
        public bool IsRecordCanMove
        {
            get { return _isRecordPassedInitCheck && _isRecordSupportedByDisc; }
        }

        public bool IsRecordPassedInitCheck
        {
            get { return _isRecordPassedInitCheck; }
            // Raises a notification for the derived IsRecordCanMove too, since it has no setter of
            // its own; this happens even when the value does not change.
            set
            {
                _isRecordPassedInitCheck = value;
                OnPropertyChanged(nameof(IsRecordPassedInitCheck));
                OnPropertyChanged(nameof(IsRecordCanMove));
            }
        }

        public bool IsRecordSupportedByDisc
        {
            get { return _isRecordSupportedByDisc; }
            // Same pattern as IsRecordPassedInitCheck: the flag and IsRecordCanMove are both
            // announced.
            set
            {
                _isRecordSupportedByDisc = value;
                OnPropertyChanged(nameof(IsRecordSupportedByDisc));
                OnPropertyChanged(nameof(IsRecordCanMove));
            }
        }

        public string CannotMoveReason
        {
            get { return _cannotMoveReason; }
            set { _cannotMoveReason = value; OnPropertyChanged(nameof(CannotMoveReason)); }
        }

        public bool ShowInsertLineOfUp
        {
            get { return _showInsertLineOfUp; }
            set { _showInsertLineOfUp = value; OnPropertyChanged(nameof(ShowInsertLineOfUp)); }
        }

        public bool ShowInsertLineOfDown
        {
            get { return _showInsertLineOfDown; }
            set { _showInsertLineOfDown = value; OnPropertyChanged(nameof(ShowInsertLineOfDown)); }
        }

        /// <summary>
        /// Changing the state raises no notification, so a binding does not see it update.
        /// </summary>
        public ChapterState ChapterStatus { get; set; }

        public int ChapterFailCount { get; set; }

        /// <summary>
        /// Null until chapters have been set.
        /// </summary>
        public ulong[] Chapters { get; set; }

        public bool IsChapterNumberLimitOver
        {
            get { return _isChapterNumberLimitOver; }
            set { _isChapterNumberLimitOver = value; OnPropertyChanged(nameof(IsChapterNumberLimitOver)); }
        }

        /// <summary>
        /// Without a subscriber no event is raised.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
