using System.ComponentModel;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// A row of the writing progress list: the title's place in the writing order, its start
    /// time, title and description, and how far its writing has come.
    /// </summary>
    public class MovingRecord : INotifyPropertyChanged
    {
        private string _movingProgress = string.Empty;

        public MovingRecord(int number, string startDateTime, string title, string description)
        {
            Number = number;
            StartDateTime = startDateTime;
            Title = title;
            Description = description;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Number { get; private set; }

        public string StartDateTime { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string MovingProgress
        {
            get { return _movingProgress; }
            set
            {
                _movingProgress = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("MovingProgress"));
                }
            }
        }
    }
}
