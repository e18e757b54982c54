/*
 * Keeps a newest-first list of trimmed search keywords in an observable collection, loading it
 * from the application settings store when constructed and writing it back after each accepted
 * change. ModifyCurriculumInfo looks for the keyword, first as an exact match and then ignoring
 * case. It moves a match to the front, or inserts a new keyword at the front and drops the oldest
 * one when the list holds exactly ten. SaveCurriculumInfoList copies the list into a
 * CurriculumInfo queue and hands it to the store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 최근 검색어 처리 핸들러
    /// </summary>
    public class CurriculumMgr
    {
        /// <summary>
        /// 최근 검색어 정보 멤버
        /// </summary>
        public ObservableCollection<string> CurriculumInfoList { get { return _CurriculumInfoList; } }
        /// <summary>
        /// Index 0 is always the newest keyword; the collection raises change notifications on
        /// every insert, remove and slot replacement below.
        /// </summary>
        private ObservableCollection<string> _CurriculumInfoList = new ObservableCollection<string>();


        /// <summary>
        /// 생성자
        /// </summary>
        public CurriculumMgr()
        {
            // Loading here means stored keywords are already present before the first
            // ModifyCurriculumInfo call reorders or saves them.
            LoadCurriculumInfoList();
        }


        /// <summary>
        /// 데이터를 로드한다.
        /// </summary>
        /// <returns>로드된 정보</returns>
        private Dictionary<Type, object> LoadData()
        {
            List<Type> reads = new List<Type>();

            reads.Add(typeof(CurriculumInfo));

            // Only the CurriculumInfo type is requested; the caller treats a null result as
            // nothing stored.
            return BusinessFactoryGetter.Instance.ApplicationSetting.Load(reads);
        }

        /// <summary>
        /// 최근 검색어 리스트 가져오기
        /// </summary>
        private void LoadCurriculumInfoList()
        {
            Dictionary<Type, object> rdic = LoadData();

            // A null dictionary or a null CurriculumInfo value leaves the list empty without
            // raising an error.
            if(rdic != null)
            {
	            foreach(KeyValuePair<Type, object> item in rdic)
	            {
                    if(item.Key == typeof(CurriculumInfo))
                    {
                        CurriculumInfo ui = (CurriculumInfo)item.Value;

                        if(ui != null)
                        {
                            // Queue enumeration runs front to back, so the saved newest-first
                            // order is kept.
                            foreach(string usage in ui.CurrInfoList)
                            {
                                _CurriculumInfoList.Add(usage);
                            }
                        }
                    }
	            }
            }
        }

        /// <summary>
        /// 최근 검색어 리스트 수정하기
        /// </summary>
        /// <param name="strKeyWord">Modify되는 데이터</param>
        public void ModifyCurriculumInfo(ref string strKeyWord)
        {
            string sTrim = " ";
            // Only space characters are trimmed from both ends, so tabs stay; for example " news "
            // becomes "news". strKeyWord must not be null, since Trim is called on it directly.
            string striped = strKeyWord.Trim(sTrim.ToCharArray()); // 공백 제거
            // A keyword made only of spaces trims to empty and changes nothing, not even a save.
            if (striped != null && String.Empty != striped)
            {
                // 대소문자 구분 없이 검색
                int findIndex = _CurriculumInfoList.IndexOf(striped);
                // The case-insensitive loop runs only when the exact IndexOf misses, so "News"
                // finds a stored "news" at its index.
                if (-1 == findIndex)
                {
                    for (int index = 0; index < _CurriculumInfoList.Count; index++)
                    {
                        if (_CurriculumInfoList[index].ToUpper() == striped.ToUpper())
                        {
                            findIndex = index;
                            break;
                        }
                    }
                }

                if (-1 == findIndex)
                {
                    // At exactly ten entries the new keyword replaces the oldest, keeping the
                    // count at ten; with fewer entries it is simply inserted at the front.
                    if (_CurriculumInfoList.Count == 10)
                    {
                        // Shifting from the end overwrites the last slot first; for example [a..j]
                        // plus k becomes [k,a,b,...,i], with j dropped.
                        for (int index = _CurriculumInfoList.Count - 1; index > 0; index--)
                        {
                            _CurriculumInfoList[index] = _CurriculumInfoList[index - 1];
                        }

                        _CurriculumInfoList[0] = striped;

                    }
                    else
                        _CurriculumInfoList.Insert(0, striped);

                }
                else
                {
                    // Removing before reinserting avoids a duplicate, and the stored spelling
                    // becomes the newly typed one.
                    _CurriculumInfoList.RemoveAt(findIndex);
                    _CurriculumInfoList.Insert(0, striped);
                }

                // Every non-empty keyword triggers a save, even when the match was already at
                // index 0.
                SaveCurriculumInfoList();
            }


        }

        /// <summary>
        /// 최근 검색어 리스트 저장하기
        /// </summary>
        public void SaveCurriculumInfoList()
        {
            List<object> data = new List<object>();
            // A fresh CurriculumInfo is built for each save and enqueued in list order, so the
            // queue front is the newest keyword.
            CurriculumInfo ui = new CurriculumInfo();

            foreach (string usage in _CurriculumInfoList)
            {
                ui.CurrInfoList.Enqueue(usage);
            }

            data.Add(ui);
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(data);

        }
    }
}
