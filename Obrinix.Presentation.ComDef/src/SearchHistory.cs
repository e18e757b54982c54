/*
 * Persists a list of search strings through the application setting store. SearchHistory is the
 * data-contract object that gets saved, holding the strings in a queue. SearchHistoryManager loads
 * it once when constructed and writes a new one on request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrinix.Business;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    [DataContract]
    public class SearchHistory
    {
        private Queue<string> _HistoryList;
        public SearchHistory()
        {
            _HistoryList = new Queue<string>();
        }
        [DataMember]
        public Queue<string> HistoryList
        {
            get { return _HistoryList; }
            set { _HistoryList = value; }
        }
    }

    public class SearchHistoryManager
    {
        private List<string> _HistoryList = new List<string>();
        /// <summary>
        /// The live list filled at construction; callers read and modify it directly, and
        /// SaveSearchHistoryList does not update it.
        /// </summary>
        public List<string> HistoryList
        {
            get
            {
                return (_HistoryList);
            }
        }
        public SearchHistoryManager()
        {
            LoadHistoryList();
        }

        private Dictionary<Type, object> LoadData()
        {
            List<Type> history = new List<Type>();
            history.Add(typeof(SearchHistory));
            // Asks the setting store for a SearchHistory by type; the result maps each requested
            // type to its loaded object, and the caller handles a null result.
            return (Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Load(history));
        }
        private void LoadHistoryList()
        {
            Dictionary<Type, object> datas = LoadData();
            if(datas != null)
            {
                foreach (KeyValuePair<Type, object> data in datas)
                {
                    if (data.Key == typeof(SearchHistory))
                    {
                        // Entries are matched by type before the cast, so only the SearchHistory
                        // value is cast; a null value adds nothing.
                        SearchHistory sh = (SearchHistory)(data.Value);
                        if (sh != null)
                        {
                            foreach (string item in sh.HistoryList)
                            {
                                _HistoryList.Add(item);
                            }
                        }
                    }
                }
            }
        }

        public void SaveSearchHistoryList(List<string> history)
        {
            List<object> toSaves = new List<object>();
            SearchHistory sh = new SearchHistory();
            // Queue order follows the list, so the first item is read back first by
            // LoadHistoryList; an empty list saves an empty history.
            foreach (string item in history)
            {
                sh.HistoryList.Enqueue(item);
            }
            toSaves.Add(sh);
            Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(toSaves);
            
        }
    }
}
