/*
 * Loads and saves the guide search history through the application setting store. It keeps the
 * strings in a GuideTansakuSearchHistroyInfo object keyed by its type, the same way
 * SearchHistoryManager does for SearchHistory.
 */
using System;
using System.Collections.Generic;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
  public class TansakuSearchHistoryManager
    {
        private List<string> _HistoryList = new List<string>();
        /// <summary>
        /// Filled once by the constructor; saving does not refresh it.
        /// </summary>
        public List<string> HistoryList
        {
            get
            {
                return (_HistoryList);
            }
        }
        public TansakuSearchHistoryManager()
        {
            LoadHistoryList();
        }


        private void LoadHistoryList()
        {
            List<Type> history = new List<Type>();
            history.Add(typeof(GuideTansakuSearchHistroyInfo));
            // Requests only the GuideTansakuSearchHistroyInfo type; a null result or a null stored
            // object leaves the list empty.
            Dictionary<Type, object> datas= Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Load(history);
           
            if (datas != null)
            {
                foreach (KeyValuePair<Type, object> data in datas)
                {
                    if (data.Key == typeof(GuideTansakuSearchHistroyInfo))
                    {
                        GuideTansakuSearchHistroyInfo sh = (GuideTansakuSearchHistroyInfo)(data.Value);
                        if (sh != null)
                        {
                            foreach (string item in sh.CurrInfoList)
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
            GuideTansakuSearchHistroyInfo sh = new GuideTansakuSearchHistroyInfo();
            foreach (string item in history)
            {
                // Items go into CurrInfoList in list order, which is the order LoadHistoryList
                // reads them back.
                sh.CurrInfoList.Enqueue(item);
            }
            toSaves.Add(sh);
            Obrinix.Business.BusinessFactoryGetter.Instance.ApplicationSetting.Save(toSaves);
        }
    }
}
