/*
 * Singleton holding nine dictionaries that map search-filter enum values to the text shown for
 * them. GetInstance builds it once under a lock, and the private constructor fills each dictionary
 * through its own Set method. Most text is fetched with
 * GetString.GetResourceFromResourceDictionary, but the weekday labels are written into the code.
 * The strings are stored once at construction, so later changes to the resources are not reflected
 * in these dictionaries.
 */
using System.Collections.Generic;
using Obrinix.Common;
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
    public class MySearchUI
    {
        /// <summary>
        /// Stays null if the constructor throws, for example on a repeated Add or a failed resource
        /// cast. The next GetInstance call then tries again.
        /// </summary>
        private static MySearchUI instance = null;

        private static object lockobj = new object();
        /// <summary>
        /// On the first call, every resource lookup and the device-setting read run inside the
        /// lock, so that call does all the work. Later calls only take the lock and return the
        /// stored instance.
        /// </summary>
        public static MySearchUI GetInstance()
        {
            lock (lockobj)
            {
                if (instance == null)
                {
                    instance = new MySearchUI();
                }
            }
            return instance;
        }
        /// <summary>
        /// Each field is public and keyed by an enum. Only the values added below are present, and
        /// indexing any other value throws KeyNotFoundException.
        /// </summary>
        public Dictionary<ContentSort, string> MySearchLargeClassification = new Dictionary<ContentSort, string>();
        public Dictionary<SettingBroadcastType, string> MySearchBroadcastType = new Dictionary<SettingBroadcastType, string>();
        public Dictionary<TimePeriod, string> MySearchTime = new Dictionary<TimePeriod, string>();
        public Dictionary<SettingRecordType, string> MySearchFree = new Dictionary<SettingRecordType, string>();
        public Dictionary<AppMSRecordType, string> MySearchType = new Dictionary<AppMSRecordType, string>();
        public Dictionary<AppMSDisplayDay, string> MySearchWeek = new Dictionary<AppMSDisplayDay, string>();
        public Dictionary<PlayTime, string> MySearchTimeLength = new Dictionary<PlayTime, string>();
        public Dictionary<AppMSVideoType, string> MySearchVideoType = new Dictionary<AppMSVideoType, string>();
        public Dictionary<AppMSAudioType, string> MySearchAudioType = new Dictionary<AppMSAudioType, string>();
        /// <summary>
        /// Each Set method fills only its own dictionary, so their order here is free;
        /// SetMySearchTime running before SetMySearchBroadcastType has no effect.
        /// </summary>
        private MySearchUI()
        {
            SetMySearchLargeClassification();
            SetMySearchTime();
            SetMySearchBroadcastType();
            SetMySearchFree();
            SetMySearchType();
            SetMySearchWeek();
            SetMySearchTimeLength();
            SetMySearchVideoType();
            SetMySearchAudioType();
        }

        /// <summary>
        /// Fourteen entries, ALL plus thirteen categories, with resource keys D_SET_APP_01_18
        /// through _31 in the same order. The (string) cast throws InvalidCastException if the
        /// resource is a non-string object, but lets null through.
        /// </summary>
        private void SetMySearchLargeClassification()
        {
            MySearchLargeClassification.Add(ContentSort.ALL, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_18"));
            MySearchLargeClassification.Add(ContentSort.News, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_19"));
            MySearchLargeClassification.Add(ContentSort.Sports, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_20"));
            MySearchLargeClassification.Add(ContentSort.Information, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_21"));
            MySearchLargeClassification.Add(ContentSort.Drama, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_22"));
            MySearchLargeClassification.Add(ContentSort.Music, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_23"));
            MySearchLargeClassification.Add(ContentSort.Variety, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_24"));
            MySearchLargeClassification.Add(ContentSort.Movies, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_25"));
            MySearchLargeClassification.Add(ContentSort.Animation, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_26"));
            MySearchLargeClassification.Add(ContentSort.Documentary, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_27"));
            MySearchLargeClassification.Add(ContentSort.Theatre, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_28"));
            MySearchLargeClassification.Add(ContentSort.Hobby, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_29"));
            MySearchLargeClassification.Add(ContentSort.Welfare, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_30"));
            MySearchLargeClassification.Add(ContentSort.Others, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_01_31"));
        }

        /// <summary>
        /// Five entries are always added, with resource keys _02 through _06; the sixth, _07, is
        /// conditional.
        /// </summary>
        private void SetMySearchBroadcastType()
        {
            MySearchBroadcastType.Add(SettingBroadcastType.ALL, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_02_02"));
            MySearchBroadcastType.Add(SettingBroadcastType.TD, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_02_03"));
            MySearchBroadcastType.Add(SettingBroadcastType.BS, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_02_04"));
            MySearchBroadcastType.Add(SettingBroadcastType.CS, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_02_05"));
            MySearchBroadcastType.Add(SettingBroadcastType.MyCHANNEL, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_02_06"));
            // Whether the TalleLix entry exists depends on a device setting read once, here at
            // construction. If the setting changes later, the dictionary does not follow, and
            // callers indexing TalleLix when it was off get KeyNotFoundException.
            if (ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTalleLix)
            {
                MySearchBroadcastType.Add(SettingBroadcastType.TalleLix, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_02_07"));

            }
        }
        /// <summary>
        /// All uses a D_SET_APP key, while the four periods use M_GUIDE_SEARCHRESULT_Filter_19
        /// through _22, so their text comes from two key families.
        /// </summary>
        private void SetMySearchTime()
        {
            MySearchTime.Add(TimePeriod.All, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_03_02"));
            MySearchTime.Add(TimePeriod.Morning, (string)GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_19"));
            MySearchTime.Add(TimePeriod.Afternoon, (string)GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_20"));
            MySearchTime.Add(TimePeriod.Night, (string)GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_21"));
            MySearchTime.Add(TimePeriod.DarkNight, (string)GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_22"));
        }
        /// <summary>
        /// Three entries, one for each SettingRecordType value listed, with resource keys _02
        /// through _04.
        /// </summary>
        private void SetMySearchFree()
        {
            MySearchFree.Add(SettingRecordType.NoSet, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_04_02"));
            MySearchFree.Add(SettingRecordType.FreeMode, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_04_03"));
            MySearchFree.Add(SettingRecordType.NotFreeMode, (string)GetString.GetResourceFromResourceDictionary("D_SET_APP_11_04_04"));
        }

        /// <summary>
        /// From here on, as string is used instead of a cast. A resource that is not a string
        /// yields a null value instead of an exception, so the entry still exists but holds null.
        /// </summary>
        private void SetMySearchType()
        {
            MySearchType.Add(AppMSRecordType.ALL, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_02") as string);
            MySearchType.Add(AppMSRecordType.NewRecord, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_03") as string);
            MySearchType.Add(AppMSRecordType.RePlayRecord, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_04") as string);
            MySearchType.Add(AppMSRecordType.LastRecord, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_05") as string);
            MySearchType.Add(AppMSRecordType.SpecialRecord, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_06") as string);
            MySearchType.Add(AppMSRecordType.Free, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_05_07") as string);
        }

        /// <summary>
        /// Single-character weekday labels written directly into the code, not fetched from
        /// resources. Unlike the other tables, there is no ALL entry.
        /// </summary>
        private void SetMySearchWeek()
        {
            MySearchWeek.Add(AppMSDisplayDay.Monday, "月");
            MySearchWeek.Add(AppMSDisplayDay.Tuesday, "火");
            MySearchWeek.Add(AppMSDisplayDay.Wednesday, "水");
            MySearchWeek.Add(AppMSDisplayDay.Thursday, "木");
            MySearchWeek.Add(AppMSDisplayDay.Friday, "金");
            MySearchWeek.Add(AppMSDisplayDay.Saturday, "土");
            MySearchWeek.Add(AppMSDisplayDay.Sunday, "日");
        }

        /// <summary>
        /// Tenminutes is added last, after Longtime. Dictionary does not promise an enumeration
        /// order, so a display order should not rely on the order of these Adds.
        /// </summary>
        private void SetMySearchTimeLength()
        {
            MySearchTimeLength.Add(PlayTime.All, GetString.GetResourceFromResourceDictionary("D_SET_APP_MySearch_02") as string);
            MySearchTimeLength.Add(PlayTime.Halfanhour, GetString.GetResourceFromResourceDictionary("D_MySearch_01") as string);
            MySearchTimeLength.Add(PlayTime.Onehour, GetString.GetResourceFromResourceDictionary("D_MySearch_02") as string);
            MySearchTimeLength.Add(PlayTime.Twohours, GetString.GetResourceFromResourceDictionary("D_MySearch_03") as string);
            MySearchTimeLength.Add(PlayTime.Longtime, GetString.GetResourceFromResourceDictionary("D_MySearch_04") as string);
            MySearchTimeLength.Add(PlayTime.Tenminutes, GetString.GetResourceFromResourceDictionary("D_MySearch_05") as string);
        }
        /// <summary>
        /// Five entries: ALL plus four scan formats, with resource keys _02 through _06.
        /// </summary>
        private void SetMySearchVideoType()
        {
            MySearchVideoType.Add(AppMSVideoType.ALL, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_08_02") as string);
            MySearchVideoType.Add(AppMSVideoType.VideoType_480i, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_08_03") as string);
            MySearchVideoType.Add(AppMSVideoType.VideoType_480p, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_08_04") as string);
            MySearchVideoType.Add(AppMSVideoType.VideoType_720p, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_08_05") as string);
            MySearchVideoType.Add(AppMSVideoType.VideoType_1080i, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_08_06") as string);
        }

        /// <summary>
        /// Five entries: ALL plus four channel layouts, with resource keys _02 through _06.
        /// </summary>
        private void SetMySearchAudioType()
        {
            MySearchAudioType.Add(AppMSAudioType.ALL, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_09_02") as string);
            MySearchAudioType.Add(AppMSAudioType.Mono, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_09_03") as string);
            MySearchAudioType.Add(AppMSAudioType.DualMono, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_09_04") as string);
            MySearchAudioType.Add(AppMSAudioType.Stereo, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_09_05") as string);
            MySearchAudioType.Add(AppMSAudioType.MultiChannel, GetString.GetResourceFromResourceDictionary("D_SET_APP_11_09_06") as string);
        }
    }
}
