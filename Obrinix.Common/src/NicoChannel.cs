/*
 * Holds a channel's type, ID, title, number, recent comment and force count, plus filter lists
 * keyed by string and a list of sensitive words. Both collections start empty, but their setters
 * accept null, so readers cannot count on a non-null value after assignment. FiltersData holds one
 * source and destination pair, with isRegex kept as a string.
 */
using System.Collections.Generic;

namespace Obrinix.Common
{
    public class NicoChannel
    {
        public NicoChannelType ChannelType { get; set; }

        public string ChannelID { get; set; }

        public string ChannelTitle { get; set; }

        public string ChannelNumber { get; set; }

        public string ChannelRecentComment { get; set; }

        public int ChannelForce { get; set; }

        private Dictionary<string, List<FiltersData>> _filtersDictionary = new Dictionary<string, List<FiltersData>>();

        public Dictionary<string, List<FiltersData>> FiltersDictionary
        {
            get { return _filtersDictionary; }
            set { _filtersDictionary = value; }
        }

        private List<string> _sensitiveList = new List<string>();

        public List<string> SensitiveList
        {
            get { return _sensitiveList; }
            set { _sensitiveList = value; }
        }
    }


    // フィルター要素を保持する
    public class FiltersData
    {
        public string source { get; set; }

        public string isRegex { get; set; }

        public string destination { get; set; }

        public FiltersData()
        {
            source = null;
            isRegex = null;
            destination = null;
        }
    }
}
