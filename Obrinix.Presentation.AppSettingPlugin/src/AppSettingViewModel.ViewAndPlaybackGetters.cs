/*
 * Reads one application setting per call and returns a typed value, using a hard-coded default
 * when nothing usable is stored. Two sources are used. Some getters scan the cached _asDataDict,
 * which is keyed by settings Type. Others query the AppSettingMgr singleton by SettingPropertyKey.
 * The sources handle a first run differently: dictionary getters that meet a null entry queue a
 * default object in the shared _asSavingValueList and raise _isFirstSetUp, while manager getters
 * whose lookup fails write the default at once through SaveSettingImmediately. A few getters only
 * pass through a property of the manager or of _asModel.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;

using Obrinix.Presentation.ComDef;
using Obrinix.Common.Utility;
using Obrinix.Common;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Application環境設定ViewModel
    /// </summary>
    public partial class AppSettingViewModel
    {
#region App再生レート値取得
        /// <summary>
        /// APPの再生レートデータベースを検索して、設定値を取得する
        /// </summary>
        /// <param name="replayValue">再生レート(Out)</param>
        public void GetAppRePlayValue(out double replayValue)
        {
            // 1.5 is what the caller gets when no usable AppSettingRePlay entry is cached, and it
            // is also the rate stored in the default entry queued below.
            replayValue = 1.5;
            Type targetType = typeof(AppSettingRePlay);
            AppSettingRePlay asList;
            // Finds the AppSettingRePlay entry in _asDataDict by its Type key; the key and value
            // of the match are tested separately below, so a real entry, a null entry and no match
            // take different paths.
            var usekeyValue = EnumerableExtension.FindMatched(_asDataDict, t => t.Key.Equals(targetType));

            // Only a match with both a key and a value is read; if the value is some other type,
            // the as-cast gives null and 1.5 is returned without anything being queued.
            if (usekeyValue.Key != null && usekeyValue.Value != null)
            {
                asList = usekeyValue.Value as AppSettingRePlay;
                if (asList != null)
                {
                    // The stored rate is returned as is, with no range check.
                    replayValue = asList.RePlayValue;
                }
            }
            else if (usekeyValue.Value == null)
            {
                // Reached whenever the matched value is null: a new AppSettingRePlay holding 1.5
                // is queued in _asSavingValueList and _isFirstSetUp is raised. Nothing is written
                // to storage here, unlike the getters that call SaveSettingImmediately.
                asList = new AppSettingRePlay();
                asList.RePlayValue = replayValue;
                _asSavingValueList.Add(asList);
                _isFirstSetUp = true;
            }

         }
#endregion

#region PC低スペックフラグ取得
        /// <summary>
        /// PC低スペックフラグ取得
        /// </summary>
        /// <returns>低スペックフラグ(T：低スペック、F：通常)</returns>
        public bool GetPCIsLowerSpec()
        {
            // Reads the flag straight from _asModel on every call, with no default and no
            // write-back; the same flag chooses the quality default in GetAppViewQuality.
            return _asModel.IsPCLowerSpec;
        }
#endregion

#region App背景3Dアニメーション再生有無取得
        /// <summary>
        /// App背景3Dアニメーションを再生有無を取得
        /// </summary>
        /// <returns>再生有無(true：再生、false：再生無)</returns>
        public bool GetApp3DBKDisplay()
        {
            // false is returned when _asDataDict is null, when it has no AppBackGround3DAnimation
            // key, or when a default has to be built for a null entry.
            bool ret = false;
            if (_asDataDict != null)
            {
                // Linear scan for the single entry whose key is this settings Type; a Dictionary
                // holds at most one value per key, so the break after the match ends the work.
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppBackGround3DAnimation))
                    {
                        // Direct cast: a non-null entry of another type throws
                        // InvalidCastException instead of falling back to false.
                        AppBackGround3DAnimation appBackAnimationDataValue = (AppBackGround3DAnimation)asList.Value;
                        if (appBackAnimationDataValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appBackAnimationDataValue.IsAnimationPlay;
                            break;
                        }
                        else
                        {
                            // A key present with a null value is treated as a setting never saved:
                            // a default carrying the current false is queued, _isFirstSetUp is
                            // raised, and the caller still receives false.
                            appBackAnimationDataValue = new AppBackGround3DAnimation();
                            appBackAnimationDataValue.IsAnimationPlay = ret;
                            _asSavingValueList.Add(appBackAnimationDataValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
#endregion

#region アプリのフォントサイズ設定値取得
        /// <summary>
        /// アプリのフォントサイズ設定値を取得する
        /// </summary>
        /// <returns>アプリのフォントサイズ設定値</returns>
        public FontSize GetAppFontSize()
        {
            // This fresh AppFontSize is only used on the not-found path; on the found path it is
            // replaced by the as-cast of the stored value.
            AppFontSize appFontSize = new AppFontSize();
            FontSize fontSize = FontSize.Normal;
            object settingValue = null;

            // Asks the AppSettingMgr singleton under SettingPropertyKey.FontSizeValue; a false
            // result sends control to the branch that writes a default.
            bool isGetSettingValue = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.FontSizeValue, out settingValue);

            if (isGetSettingValue)
            {
                // A stored value of another type gives null here, so Normal is returned and
                // nothing is rewritten.
                appFontSize = settingValue as AppFontSize;

                if (appFontSize != null)
                {
                    fontSize = appFontSize.Fontsize;
                }
            }
            else
            {
                // Not-found path: Normal is saved at once through SaveSettingImmediately with a
                // one-element list, instead of being queued in _asSavingValueList; _isFirstSetUp
                // is left unchanged.
                appFontSize.Fontsize = FontSize.Normal;
                List<object> list = new List<object>();
                list.Add(appFontSize);
                SaveSettingImmediately(list);
            }

            return fontSize;
        }
#endregion

#region 見たくないEPGを非表示の年齢取得
        /// <summary>
        /// 見たくないEPGを非表示の年齢を取得する
        /// </summary>
        /// <returns>見たくないEPGを非表示の年齢</returns>
        public LimitAge GetLimitAge()
        {
            // L18 is both the value returned when nothing is cached and the value put into the
            // default entry queued for a null entry.
            LimitAge limitAge = LimitAge.L18;

            if(_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> kayPair in _asDataDict)
                {
                    if(kayPair.Key == typeof(AppSettingEPGLimitAge))
                    {
                        // Direct cast: a non-null entry of another type throws
                        // InvalidCastException rather than falling back to L18.
                        AppSettingEPGLimitAge appSettingEPGLimitAge = (AppSettingEPGLimitAge)kayPair.Value;

                        if(appSettingEPGLimitAge != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            limitAge = appSettingEPGLimitAge.LimitAge;
                            break;
                        }
                        else
                        {
                            // Same first-time handling as the other dictionary getters: the
                            // default is queued and _isFirstSetUp is raised, without an immediate
                            // save.
                            appSettingEPGLimitAge = new AppSettingEPGLimitAge();
                            appSettingEPGLimitAge.LimitAge = limitAge;
                            _asSavingValueList.Add(appSettingEPGLimitAge);
                            _isFirstSetUp = true;
                            break;
                        }

                    }
                }
            }
            return limitAge;
        }
#endregion

#region アプリの透明度設定値取得
        /// <summary>
        /// アプリの透明度設定値を取得する
        /// </summary>
        /// <returns>アプリの透明度設定値</returns>
        public double GetAppOpacityValue()
        {
            // Same shape as GetAppFontSize, keyed by SettingPropertyKey.AppOpacityValue with 0.9
            // as the fallback.
            AppOpacityValue appopacity = new AppOpacityValue();
            double opacityValue = 0.9;
            object settingValue = null;

            bool isGetSettingValue = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.AppOpacityValue, out settingValue);

            if (isGetSettingValue)
            {
                appopacity = settingValue as AppOpacityValue;

                if (appopacity != null)
                {
                    // Passed through as stored; no range check is applied, so whatever double was
                    // saved reaches the caller unchanged.
                    opacityValue = appopacity.OpacityValue;
                }
            }
            else
            {
                // The default 0.9 is written here as its own literal, apart from opacityValue
                // above; both must change together for the returned default and the saved default
                // to stay equal.
                appopacity.OpacityValue = 0.9;
                List<object> list = new List<object>();
                list.Add(appopacity);
                SaveSettingImmediately(list);
            }

            return opacityValue;
        }
#endregion

#region アプリの自分検索並び順取得
        /// <summary>
        /// アプリの自分検索並び順取得
        /// </summary>
        /// <returns>アプリの自分検索並び順</returns>
        public SortMode GetAppMySearchSortMode()
        {
            // Manager-backed like GetAppFontSize: a missing MySearchSortValue is saved at once as
            // Asc, and a stored value of the wrong type also yields Asc, but without a write.
            AppMySearchSortMode appMySearchSortMode = new AppMySearchSortMode();
            SortMode sortMode = SortMode.Asc;
            object settingValue = null;

            bool isGetSettingValue = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MySearchSortValue, out settingValue);

            if (isGetSettingValue)
            {
                appMySearchSortMode = settingValue as AppMySearchSortMode;

                if (appMySearchSortMode != null)
                {
                    sortMode = appMySearchSortMode.SortMode;
                }
            }
            else
            {
                // Asc is repeated here as a literal; it has to match the fallback held in sortMode
                // so that a first run returns what it saves.
                appMySearchSortMode.SortMode = SortMode.Asc;
                List<object> list = new List<object>();
                list.Add(appMySearchSortMode);
                SaveSettingImmediately(list);
            }

            return sortMode;
        }
#endregion

#region アプリのEPG詳細並び順取得
        /// <summary>
        /// アプリのEPG詳細並び順取得
        /// </summary>
        /// <returns>アプリのEPG詳細並び順</returns>
        public SortMode GetAppPopEpgSortMode()
        {
            // Same pattern for the EPG detail list, but this default is OnAir rather than Asc, so
            // the two sort getters do not share a default.
            AppPopEPGSortMode appPopEPGSortMode = new AppPopEPGSortMode();
            SortMode sortMode = SortMode.OnAir;
            object settingValue = null;

            bool isGetSettingValue = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.EpgSortValue, out settingValue);

            if (isGetSettingValue)
            {
                appPopEPGSortMode = settingValue as AppPopEPGSortMode;

                if (appPopEPGSortMode != null)
                {
                    sortMode = appPopEPGSortMode.SortMode;
                }
            }
            else
            {
                // This OnAir literal must stay equal to the fallback in sortMode, for the same
                // reason as in GetAppMySearchSortMode.
                appPopEPGSortMode.SortMode = SortMode.OnAir;
                List<object> list = new List<object>();
                list.Add(appPopEPGSortMode);
                SaveSettingImmediately(list);
            }

            return sortMode;
        }
#endregion

#region 表示する色の押下getter
        /// <summary>
        /// ジャンル指定色を取得
        /// </summary>
        public AppGenreColorSetting GetAppRecordColorValue()
        {
            // The returned object is always a separate instance from the cached entry. When
            // _asDataDict has no AppGenreColorSetting key, it is handed back as constructed, and
            // its dictionary and filter area are not filled here.
            AppGenreColorSetting DataSettingRecordColorValue = new AppGenreColorSetting();

            // リストから該当タイプがあるかどうか
            foreach (KeyValuePair<Type, object> asList in _asDataDict)
            {

                // Unlike most getters here, _asDataDict is enumerated with no null check, so it
                // has to be filled before this method is called.
                if (asList.Key == typeof(AppGenreColorSetting))
                {
                    // Direct cast, so a non-null entry of another type throws
                    // InvalidCastException.
                    AppGenreColorSetting appRecordGenreValue = (AppGenreColorSetting)asList.Value;
                    if (appRecordGenreValue == null)
                    {

                        // データがない
                        appRecordGenreValue = new AppGenreColorSetting();
                        // The default table has 13 genre-to-colour pairs, and several genres share
                        // Red. Every key is distinct, which the Add calls require, because
                        // Dictionary.Add throws ArgumentException on a repeated key.
                        appRecordGenreValue.genreColorDict = new Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>();
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Action, AppSettingGenerColorEnum.Gray);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Documentary, AppSettingGenerColorEnum.Blue);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Animation, AppSettingGenerColorEnum.Green);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Anime, AppSettingGenerColorEnum.Purple);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Horror, AppSettingGenerColorEnum.Pink);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.School, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Comedy, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Comic, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Sci, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Sports, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Horkaku, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Bus, AppSettingGenerColorEnum.Red);
                        appRecordGenreValue.genreColorDict.Add(AppSettingEPGHighColorEnum.Darland, AppSettingGenerColorEnum.Red);

                        // 表示設定色の初期値を設定
                        appRecordGenreValue.filterAreaValue = new FilterColorArea();
                        // Default areas: GuideArea, HomeArea and TVArea are on; VideoArea and
                        // ScheduleArea are off.
                        appRecordGenreValue.filterAreaValue.VideoArea = false;
                        appRecordGenreValue.filterAreaValue.GuideArea = true;
                        appRecordGenreValue.filterAreaValue.ScheduleArea = false;
                        appRecordGenreValue.filterAreaValue.HomeArea = true;
                        appRecordGenreValue.filterAreaValue.TVArea = true;

                        // The new default joins whatever other getters have already queued, and
                        // the whole _asSavingValueList goes to SaveSettingImmediately, so those
                        // earlier defaults are written in the same call.
                        _asSavingValueList.Add(appRecordGenreValue);
                        SaveSettingImmediately(_asSavingValueList);
                        // The cached entry is replaced by remove-then-add because Dictionary.Add
                        // throws on an existing key; the cache then holds the new object instead
                        // of null, and later calls go straight to the copy step.
                        var usekeyValue = EnumerableExtension.FindMatched(_asDataDict, t => t.Key.Equals(typeof(AppGenreColorSetting)));

                        if (usekeyValue.Key != null)
                        {
                            _asDataDict.Remove(typeof(AppGenreColorSetting));
                        }

                        _asDataDict.Add(typeof(AppGenreColorSetting), appRecordGenreValue);

                        // Clearing drops every queued default, including those from other getters
                        // that the save above just wrote, so the queue is empty once this branch
                        // ends.
                        _asSavingValueList.Clear();

                    }

                    // 成功
                    DataSettingRecordColorValue.genreColorDict = new Dictionary<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum>();
                    // Copies entry by entry so the caller gets its own dictionary, and editing it
                    // does not change the cached setting; the values are enums, so each one is
                    // copied by value.
                    foreach (KeyValuePair<Obrinix.Presentation.ComDef.AppSettingEPGHighColorEnum, Obrinix.Presentation.ComDef.AppSettingGenerColorEnum> genreColorDict in appRecordGenreValue.genreColorDict)
                    {
                        DataSettingRecordColorValue.genreColorDict.Add(genreColorDict.Key, genreColorDict.Value);
                    }

                    // The filter area is copied flag by flag into a new FilterColorArea, so the
                    // caller again gets an object separate from the cache.
                    DataSettingRecordColorValue.filterAreaValue = new FilterColorArea();
                    DataSettingRecordColorValue.filterAreaValue.VideoArea = appRecordGenreValue.filterAreaValue.VideoArea;
                    DataSettingRecordColorValue.filterAreaValue.GuideArea = appRecordGenreValue.filterAreaValue.GuideArea;
                    DataSettingRecordColorValue.filterAreaValue.ScheduleArea = appRecordGenreValue.filterAreaValue.ScheduleArea;
                    DataSettingRecordColorValue.filterAreaValue.HomeArea = appRecordGenreValue.filterAreaValue.HomeArea;
                    DataSettingRecordColorValue.filterAreaValue.TVArea = appRecordGenreValue.filterAreaValue.TVArea;

                    // Leaving the loop here also matters after the null branch: _asDataDict was
                    // changed inside the foreach, and a Dictionary enumerator throws
                    // InvalidOperationException if it is advanced after a change.
                    break;
                }
            }

            return DataSettingRecordColorValue;

        }
#endregion

#region AppSettingPlayFlickControlテーブルから再生中フリック操作対応取得（Flash版のみ）
        /// <summary>
        /// AppSettingPlayFlickControlテーブル検索して、設定値を取得する
        /// </summary>
        /// <returns>再生中フリック操作対応</returns>
        public bool GetAppPlayFlickControlValue()
        {
            // false is the result when _asDataDict is null, when the key is absent, or when the
            // entry is null.
            bool ret = false;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingPlayFlickControl))
                    {
                        AppSettingPlayFlickControl appSettingPlayFlickControlValue = (AppSettingPlayFlickControl)asList.Value;
                        if (appSettingPlayFlickControlValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appSettingPlayFlickControlValue.IsFlickControl;
                            break;
                        }
                        else
                        {
                            // A null entry is handled differently from the other dictionary
                            // getters: nothing is queued and _isFirstSetUp is untouched. Instead,
                            // the manager's IsPlayFlickControl is forced to false, matching the
                            // value returned.
                            Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().IsPlayFlickControl = false;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

#endregion

#region アプリケーションテーマ取得
        /// <summary>
        /// アプリケーションテーマ取得
        /// </summary>
        /// <returns></returns>
        public bool GetAppTheme()
        {
            // The result maps Light to false and every other ThemeMode to true; a missing or null
            // entry also gives false.
            bool ret = false;  // 初期値

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(ApplicationTheme))
                    {
                        ApplicationTheme initTheme = (ApplicationTheme)asList.Value;
                        // A null entry just ends the scan; unlike most dictionary getters, no
                        // default theme object is queued.
                        if (initTheme == null)
                        {
                            break;
                        }
                        
                        if (initTheme.ThemeMode == ApplicationThemeMode.Light)
                        {
                            ret = false;
                            break;
                        }
                        else   // （初回起動を除いて）通常これになる
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;

        }
#endregion

#region ライブ透明度状態取得
        /// <summary>
        /// ライブ透明度状態取得
        /// </summary>
        /// <returns></returns>
        public bool GetAppPlayerOpacity()
        {
            // true only when a non-null ApplicationPlayerOpacity entry has PlayerOpacityMode set
            // to OpacityEnable; any other mode, a null entry or an absent key gives false, and
            // nothing is queued.
            bool isLive = false;  // 初期値

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(ApplicationPlayerOpacity))
                    {
                        ApplicationPlayerOpacity initIsLive = (ApplicationPlayerOpacity)asList.Value;
                        if (initIsLive == null)
                        {
                            break;
                        }

                        if (initIsLive.PlayerOpacityMode == ApplicationPlayerOpacityMode.OpacityEnable)
                        {
                            isLive = true;
                            break;
                        }
                        else
                        {
                            isLive = false;
                            break;
                        }
                    }
                }
            }

            return isLive;
        }
#endregion

#region カメラ画質取得
        /// <summary>
        /// AppSettingViewQualityテーブル検索して、設定値を取得する
        /// </summary>
        /// <returns>カメラ画質</returns>
        public AppSettingAudioQualityEnum GetAppViewQuality()
        {
            // The default depends on the machine: Audio when _asModel flags it as low spec, Video
            // otherwise. For example, with IsPCLowerSpec true and no stored quality, Audio is both
            // returned and saved.
            AppSettingAudioQualityEnum appSettingViewQualityValue;
            if (_asModel.IsPCLowerSpec)
            {
                appSettingViewQualityValue = AppSettingAudioQualityEnum.Audio;
            }
            else
            {
                appSettingViewQualityValue = AppSettingAudioQualityEnum.Video;
            }

            AppSettingAudioQualityEnum viewQuality;
            // This uses the manager's own view-quality getter rather than GetSettingValue with a
            // property key.
            if (AppSettingMgr.GetInstance().GetAppSettingViewQuality(out viewQuality))
            {
                appSettingViewQualityValue = viewQuality;
            }
            else
            {
                // The not-found path does both things the two getter patterns do separately: it
                // raises _isFirstSetUp and saves the default at once in its own one-element list.
                _isFirstSetUp = true;
                AppSettingAudioQuality asAudioValue = new AppSettingAudioQuality();
                asAudioValue.Quality = appSettingViewQualityValue;

                List<object> savingValueList = new List<object>();
                savingValueList.Add(asAudioValue);
                SaveSettingImmediately(savingValueList);

                // The same object is also queued in _asSavingValueList, so a later save of the
                // whole queue, such as the one in GetAppRecordColorValue, includes it again.
                _asSavingValueList.Add(asAudioValue);
            }

            return appSettingViewQualityValue;
        }


#endregion

#region APP音声フォーマット取得
        /// <summary>
        /// APP音声フォーマット取得
        /// </summary>
        /// <param name="voiceFormat">音声フォーマット(Out)</param>
        public bool GetAppSettingVoiceFormat(out AppSettingVoiceFormatEnum voiceFormat)
        {
            // Stereo is placed in voiceFormat before the scan and stays there unless a stored
            // entry is found; callers read the setting from the out parameter.
            bool isResult = false;
            voiceFormat = AppSettingVoiceFormatEnum.Stereo;
            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingVoiceFormat))
                    {
                        // Uses as rather than a direct cast, so a non-null entry of another type
                        // is treated like a null one: a Stereo default is queued and _isFirstSetUp
                        // is raised.
                        AppSettingVoiceFormat appSettingVoiceFormatValue = asList.Value as AppSettingVoiceFormat;
                        if (appSettingVoiceFormatValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            voiceFormat = appSettingVoiceFormatValue.VoiceFormat;
                            break;
                        }
                        else
                        {
                            appSettingVoiceFormatValue = new AppSettingVoiceFormat();
                            appSettingVoiceFormatValue.VoiceFormat = voiceFormat;
                            _asSavingValueList.Add(appSettingVoiceFormatValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }
            return isResult;
        }

        #endregion
#region 前面表示設定取得
        /// <summary>
        /// 前面表示設定を取得する
        /// </summary>
        /// <returns>前面表示設定</returns>
        public bool GetAppFront()
        {
            // Defaults to false; an absent key returns false without queuing, and a null entry
            // queues an AppSettingFront carrying false.
            bool ret = false;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingFront))
                    {
                        AppSettingFront appFrontValue = (AppSettingFront)asList.Value;
                        if (appFrontValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appFrontValue.IsFront;
                            break;
                        }
                        else
                        {
                            appFrontValue = new AppSettingFront();
                            appFrontValue.IsFront = ret;
                            _asSavingValueList.Add(appFrontValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
#endregion

#region ミニプレーヤ切り替え設定取得
        /// <summary>
        /// ミニプレーヤ表示設定を取得する
        /// </summary>
        /// <returns>ミニプレーヤ表示設定フラグ</returns>
        public bool GetAppFrontMini()
        {
            // Unlike GetAppFront, this setting defaults to true, both for the value returned and
            // for the default queued.
            bool ret = true;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingFrontMini))
                    {
                        AppSettingFrontMini appFrontMiniValue = (AppSettingFrontMini)asList.Value;
                        if (appFrontMiniValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appFrontMiniValue.IsFrontMini;
                            break;
                        }
                        else
                        {
                            appFrontMiniValue = new AppSettingFrontMini();
                            appFrontMiniValue.IsFrontMini = ret;
                            _asSavingValueList.Add(appFrontMiniValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
            
        }
#endregion

#region 全画面表示設定取得
        /// <summary>
        /// 全画面表示設定を取得する
        /// </summary>
        /// <returns>全画面表示設定</returns>
        public bool GetAppFrontFullScreen()
        {
            // Also defaults to true; the flow matches GetAppFrontMini, with
            // AppSettingFrontFullScreen as the key.
            bool ret = true;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingFrontFullScreen))
                    {
                        AppSettingFrontFullScreen frontFullScreenValue = (AppSettingFrontFullScreen)asList.Value;
                        if (frontFullScreenValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = frontFullScreenValue.IsFrontFullScreen;
                            break;
                        }
                        else
                        {
                            frontFullScreenValue = new AppSettingFrontFullScreen();
                            frontFullScreenValue.IsFrontFullScreen = ret;
                            _asSavingValueList.Add(frontFullScreenValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
#endregion

#region EPG年齢制限EPG表示設定取得
        /// <summary>
        /// EPG年齢制限EPG表示設定を取得する
        /// </summary>
        /// <returns>EPG年齢制限EPG表示設定</returns>
        public bool GetAgeLimitEPGValue()
        {
            // Defaults to true; an absent key returns true without queuing, and a null entry
            // queues an AppSettingGetAgeLimitEPGEx holding true.
            bool ret = true;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingGetAgeLimitEPGEx))
                    {
                        AppSettingGetAgeLimitEPGEx appSettingGetAgeLimitEPGExValue = (AppSettingGetAgeLimitEPGEx)asList.Value;
                        if (appSettingGetAgeLimitEPGExValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appSettingGetAgeLimitEPGExValue.IsGetAgeLimitEPG;
                            break;
                        }
                        else
                        {
                            appSettingGetAgeLimitEPGExValue = new AppSettingGetAgeLimitEPGEx();
                            appSettingGetAgeLimitEPGExValue.IsGetAgeLimitEPG = ret;
                            _asSavingValueList.Add(appSettingGetAgeLimitEPGExValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
#endregion

#region 注目番組表示設定
        /// <summary>
        /// 注目番組表示設定を取得する
        /// </summary>
        /// <returns>注目番組表示設定</returns>
        public bool GetInterestedEPGMarkValue()
        {
            // Same true default and queuing rule, keyed by AppSettingGetInterestedEPGMark.
            bool ret = true;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingGetInterestedEPGMark))
                    {
                        AppSettingGetInterestedEPGMark appSettingGetInterestedEPGMarkValue = (AppSettingGetInterestedEPGMark)asList.Value;
                        if (appSettingGetInterestedEPGMarkValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appSettingGetInterestedEPGMarkValue.IsGetInterestedEPGMark;
                            break;
                        }
                        else
                        {
                            appSettingGetInterestedEPGMarkValue = new AppSettingGetInterestedEPGMark();
                            appSettingGetInterestedEPGMarkValue.IsGetInterestedEPGMark = ret;
                            _asSavingValueList.Add(appSettingGetInterestedEPGMarkValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
#endregion

#region 自分登録表示設定
        /// <summary>
        /// 自分登録表示設定を取得する
        /// </summary>
        /// <returns> 自分登録表示設定</returns>
        public bool GetMySearchEPGMarkValue()
        {
            // Same again for AppSettingGetMySearchEPGMark, with true as the default.
            bool ret = true;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingGetMySearchEPGMark))
                    {
                        AppSettingGetMySearchEPGMark appSettingGetMySearchEPGMarkValue = (AppSettingGetMySearchEPGMark)asList.Value;
                        if (appSettingGetMySearchEPGMarkValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appSettingGetMySearchEPGMarkValue.IsGetMySearchEPGMark;
                            break;
                        }
                        else
                        {
                            appSettingGetMySearchEPGMarkValue = new AppSettingGetMySearchEPGMark();
                            appSettingGetMySearchEPGMarkValue.IsGetMySearchEPGMark = ret;
                            _asSavingValueList.Add(appSettingGetMySearchEPGMarkValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }
#endregion

#region HIKARI TVアカウント取得
        /// <summary>
        /// HIKARI TVアカウントを取得する
        /// </summary>
        /// <returns>HIKARI TVアカウント</returns>
        public string GetTalleLixAccountValue()
        {
            // The empty string is the result for a null _asDataDict, an absent key or a null
            // entry; in the null-entry case, an AppSettingTalleLixAccount holding the empty string
            // is queued.
            string talleLixAccount = string.Empty;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingTalleLixAccount))
                    {
                        // A direct cast, as in the other dictionary getters; if a stored entry has
                        // a null TalleLixID, the caller gets null rather than the empty default.
                        AppSettingTalleLixAccount appSettingTalleLixAccount = (AppSettingTalleLixAccount)asList.Value;
                        if (appSettingTalleLixAccount != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            talleLixAccount = appSettingTalleLixAccount.TalleLixID;
                            break;
                        }
                        else
                        {
                            appSettingTalleLixAccount = new AppSettingTalleLixAccount();
                            appSettingTalleLixAccount.TalleLixID = talleLixAccount;
                            _asSavingValueList.Add(appSettingTalleLixAccount);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return talleLixAccount;
        }
#endregion

#region HIKARI TVパスワード取得
        /// <summary>
        /// HIKARI TVパスワードを取得する
        /// </summary>
        /// <returns>HIKARI TVパスワード</returns>
        public string GetTalleLixPasswordValue()
        {
            // Mirrors GetTalleLixAccountValue for AppSettingTalleLixPassword: the empty string is
            // the fallback, and a null entry queues an entry whose TalleLixPassword is empty.
            string talleLixPassword = string.Empty;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingTalleLixPassword))
                    {
                        AppSettingTalleLixPassword appSettingTalleLixPassword = (AppSettingTalleLixPassword)asList.Value;
                        if (appSettingTalleLixPassword != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            talleLixPassword = appSettingTalleLixPassword.TalleLixPassword;
                            break;
                        }
                        else
                        {
                            appSettingTalleLixPassword = new AppSettingTalleLixPassword();
                            appSettingTalleLixPassword.TalleLixPassword= talleLixPassword;
                            _asSavingValueList.Add(appSettingTalleLixPassword);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return talleLixPassword;
        }
#endregion

#region ニコ動Player状態取得
        /// <summary>
        /// ニコ動Player状態取得
        /// </summary>
        /// <returns>ニコ動Player状態</returns>
        public bool GetNicoNicoPlayerStateValue()
        {
            // Defaults to false; the default queued for a null entry also carries false.
            bool ret = false;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingNicoNicoPlayState))
                    {
                        AppSettingNicoNicoPlayState appSettingNicoNicoPlayStateValue = (AppSettingNicoNicoPlayState)asList.Value;
                        if (appSettingNicoNicoPlayStateValue != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            ret = appSettingNicoNicoPlayStateValue.IsPlay;
                            break;
                        }
                        else
                        {
                            appSettingNicoNicoPlayStateValue = new AppSettingNicoNicoPlayState();
                            appSettingNicoNicoPlayStateValue.IsPlay = ret;
                            _asSavingValueList.Add(appSettingNicoNicoPlayStateValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }
#endregion

#region ライブマウス制御（ミニ）取得
        /// <summary>
        /// ライブマウス制御（ミニ）を取得する
        /// </summary>
        /// <returns>ライブマウス制御（ミニ）</returns>
        public bool GetLiveMouseControlMini()
        {
            // This and the similar getters below read an AppSettingMgr property on each call; no
            // default is applied, and nothing is queued or saved.
            return AppSettingMgr.GetInstance().AppLiveMouseControlMini;
        }
#endregion

#region 現在のEPG(Electra EPG)取得
        /// <summary>
        /// 現在のEPG(Electra EPG)を取得する
        /// </summary>
        /// <returns>現在のEPG(Electra EPG)</returns>
        public bool GetCurrentEPG()
        {
            // Reads AppCurrentEPG directly from the manager, with no caching in this view model.
            return AppSettingMgr.GetInstance().AppCurrentEPG;
        }
#endregion

#region シーン検索を取得
        /// <summary>
        /// シーン検索を取得する
        /// </summary>
        /// <returns>シーン検索</returns>
        public bool GetSceneSearch()
        {
            // Reads AppSceneSearch directly from the manager.
            return AppSettingMgr.GetInstance().AppSceneSearch;
        }
#endregion

#region シーン検索時にライブを停止するを取得
        /// <summary>
        /// シーン検索時にライブを停止するを取得する
        /// </summary>
        /// <returns>シーン検索時にライブを停止する</returns>
        public bool GetSceneSearchIsPlayStop()
        {
            // Reads AppSceneSearchIsPlayStop directly from the manager.
            return AppSettingMgr.GetInstance().AppSceneSearchIsPlayStop;
        }
#endregion

#region ウィンドウサイズ取得
        /// <summary>
        /// ウィンドウサイズ取得
        /// </summary>
        /// <returns>ウィンドウサイズ</returns>
        public int GetMiniWindowSizeLevel()
        {
            // 0 is returned when the manager has no MiniWindowSizeLevel value, hands back null, or
            // holds another type; no default is saved in any of these cases.
            int result = 0;
            object value = null;
            // The bool result of GetSettingValue is not used; the null check on value below
            // decides instead.
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MiniWindowSizeLevel, out value);
            if (value != null)
            {
                AppMiniWindowSizeLevel data = value as AppMiniWindowSizeLevel;
                // Convert.ToInt32 turns MiniSize into the int level returned to the caller.
                if (data != null) result = Convert.ToInt32(data.MiniSize);            
            }

            return result;
        }
#endregion
        
#region 自分検索タグ名取得
        /// <summary>
        /// 自分検索タグ名を取得する
        /// </summary>
        /// <param name="place">設定する場所</param>
        /// <returns>取得した自分検索タグ名</returns>
        public string GetMySearchTabItemName(int place)
        {
            // place is a zero-based index into the stored names; for example, with three names
            // stored, place 2 returns the third name and place 3 returns the empty string.
            string retStr = string.Empty;

            object value;

            if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SetMySearchTabItemName, out value) && value != null)
            {
                AppSetMySearchBtnName mySearchTabItemName = value as AppSetMySearchBtnName;
                // The Count check guards only the upper end; place must be non-negative, because
                // ElementAt throws ArgumentOutOfRangeException for a negative index.
                if (mySearchTabItemName != null && mySearchTabItemName.MySearchName.Count > place)
                {
                    retStr = mySearchTabItemName.MySearchName.ElementAt(place);
                }
            }

            return retStr;
        }
#endregion

#region EPG詳細画面で除外したい項目を除外表示するリスト取得
        /// <summary>
        /// EPG詳細画面で除外したい項目を除外表示するリストを取得する
        /// </summary>
        /// <returns>EPG詳細画面で除外したい項目を除外表示するリスト</returns>
        public AppSettingPopEPGExcept GetAppPopEPGExceptList()
        {
            // Starts from a fresh AppSettingPopEPGExcept, which is returned as is when the manager
            // has no PopEPGExceptList value or holds another type; nothing is saved in that case.
            AppSettingPopEPGExcept AppPopEPGExceptValue = new AppSettingPopEPGExcept();
            object value = null;
            if (AppPopEPGExceptValue != null &&
                    AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.PopEPGExceptList, out value) && value != null)
            {
                AppSettingPopEPGExcept retValue = value as AppSettingPopEPGExcept;
            if (retValue != null)
            {
                // On success, the object delivered by the manager is returned in place of the
                // fresh one.
                AppPopEPGExceptValue = retValue;
            }
            }

            return AppPopEPGExceptValue;
        }
#endregion

#region ダイレクトモード取得
        /// <summary>
        /// ダイレクトモードを取得する
        /// </summary>
        /// <returns>ダイレクトモードを取得する</returns>
        public bool GetAppLiveMouseControl()
        {
            // Reads LiveMouseControl from the manager on each call.
            return AppSettingMgr.GetInstance().LiveMouseControl;
        }

#endregion
        
#region ライブバッファサイズ取得
        /// <summary>
        /// ライブバッファサイズ取得
        /// </summary>
        /// <returns>ライブバッファサイズ</returns>
        public int GetAppLiveBufferSize()
        {
            // methodInOut records which path was taken and the final result; the using block
            // disposes it on every way out of the method, including an exception.
            using (MethodInOut methodInOut = new MethodInOut("[223391][AppSettingViewModel] GetAppLiveBufferSize()"))
            {
                // 1 is both the size returned and the SizeMB stored in the queued default when no
                // usable entry exists.
                int liveBufferSizeMB = 1; //default

                Type targetType = typeof(AppSettingLiveBufferSize);
                AppSettingLiveBufferSize liveBufferSize;
                var usekeyValue = EnumerableExtension.FindMatched(_asDataDict, t => t.Key.Equals(targetType));

                // Unlike GetAppRePlayValue, the fallback here is a plain else, so an empty key and
                // a null value both queue the default.
                if (usekeyValue.Key != null && usekeyValue.Value != null)
                {
                    methodInOut.Info("root db read.");

                    // An entry of another type makes the as-cast null, which leaves 1 as the
                    // result without anything being queued.
                    liveBufferSize = usekeyValue.Value as AppSettingLiveBufferSize;
                    if (liveBufferSize != null)
                    {
                        liveBufferSizeMB = liveBufferSize.SizeMB;
                    }
                }
                else
                {
                    methodInOut.Info("root default (not db read).");

                    liveBufferSize = new AppSettingLiveBufferSize();
                    liveBufferSize.SizeMB = liveBufferSizeMB;
                    _asSavingValueList.Add(liveBufferSize);
                    _isFirstSetUp = true;
                }

                // The chosen size is recorded as text before it is returned.
                methodInOut.Result(liveBufferSizeMB.ToString());
                return liveBufferSizeMB;
            }
        }
#endregion

#region DXVA機能設定取得
        /// <summary>
        /// DXVA機能設定取得
        /// </summary>
        /// <returns>true:有効,false:無効</returns>
        public bool GetAppDXVASettingValue()
        {
            // DXVA defaults to true (enabled), with the same plain-else rule as
            // GetAppLiveBufferSize, so an empty key or a null value queues an AppSetttingDXVA
            // holding true.
            bool ret = true;

            Type targetType = typeof(AppSetttingDXVA);
            AppSetttingDXVA AppDXVA;
            var usekeyValue = EnumerableExtension.FindMatched(_asDataDict, t => t.Key.Equals(targetType));

            if (usekeyValue.Key != null && usekeyValue.Value != null)
            {
                AppDXVA = usekeyValue.Value as AppSetttingDXVA;
                if (AppDXVA != null)
                {
                    ret = AppDXVA.IsDXVAEnable;
                }
            }
            else
            {
                AppDXVA = new AppSetttingDXVA();
                AppDXVA.IsDXVAEnable = ret;
                _asSavingValueList.Add(AppDXVA);
                _isFirstSetUp = true;
            }

            return ret;
        }
#endregion

#region 「早送り・巻き戻し機能」(フラッシュバック再生)の早送がりの間隔
        /// <summary>
        /// 「早送り・巻き戻し機能」(フラッシュバック再生)の早送がりの間隔取得
        /// </summary>
        /// <returns></returns>
        public int GetAppForwardTime()
        {
            // The forward interval defaults to 15, in whatever unit ForwardTime uses, and the
            // default queued for a null entry carries the same number.
            int time = 15;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingFlashForwardTime))
                    {
                        // Direct cast, so a non-null entry of another type throws
                        // InvalidCastException instead of giving 15.
                        AppSettingFlashForwardTime appForwardTime = (AppSettingFlashForwardTime)asList.Value;
                        if (appForwardTime != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            time = appForwardTime.ForwardTime;
                            break;
                        }
                        else
                        {
                            appForwardTime = new AppSettingFlashForwardTime();
                            appForwardTime.ForwardTime = time;
                            _asSavingValueList.Add(appForwardTime);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }
            return time;
        }

        /// <summary>
        /// 「早送り・巻き戻し機能」(フラッシュバック再生)の巻き戻しの間隔取得
        /// </summary>
        /// <returns></returns>
        public int GetAppRewindTime()
        {
            // Mirrors GetAppForwardTime, keyed by AppSettingFlashRewindTime with 10 as the
            // fallback; a null entry queues 10 and raises _isFirstSetUp.
            int time = 10;

            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> asList in _asDataDict)
                {
                    if (asList.Key == typeof(AppSettingFlashRewindTime))
                    {
                        // Direct cast here too, so a non-null entry of another type throws
                        // InvalidCastException instead of giving 10.
                        AppSettingFlashRewindTime appRewindTime = (AppSettingFlashRewindTime)asList.Value;
                        if (appRewindTime != null)
                        {
                            // データベースから取得できた場合、セットされた値を保持する
                            time = appRewindTime.RewindTime;
                            break;
                        }
                        else
                        {
                            appRewindTime = new AppSettingFlashRewindTime();
                            appRewindTime.RewindTime = time;
                            _asSavingValueList.Add(appRewindTime);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            return time;
        }
    } 
#endregion
}
