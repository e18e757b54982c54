/*
 * Holds the saved conditions for keyword searches, including automatic recording.
 * SettingMySearchValue maps each AppSetMySearchRecordEnum key to one SettingMySearchItemValue and
 * separately lists the keys whose settings have changed. SettingMySearchItemValue bundles one
 * entry's criteria: title strings with an AND/OR flag, genres, time periods, broadcast and
 * recording types, weekdays, excluded words, minimum program length, and video and audio types.
 * Its constructor fills every criterion except the two program-length members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrinix.Common;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// おまかせ録画含む検索キーワードの値を保持する
    /// </summary>
    public class SettingMySearchValue
    {
        /// <summary>
        /// 検索条件
        /// </summary>
        [DataMember]
        public Dictionary<AppSetMySearchRecordEnum, SettingMySearchItemValue> SearchRecord{get; set;}
         /// <summary>
        /// 検索条件（変更フラグ）
        /// </summary>
        [DataMember]
        public List<AppSetMySearchRecordEnum> SettingChangedList { get; set; }
    }

    /// <summary>
    /// 条件項目のクラス
    /// </summary>
    [DataContract]
    public class SettingMySearchItemValue
    {
        /// <summary>
        /// AND文字列
        /// </summary>
        [DataMember]
        public string AndLogicString { get; set; }

        /// <summary>
        /// OR文字列
        /// </summary>
        [DataMember]
        public List<string> OrLogicString { get; set; }

        /// <summary>
        /// AND / OR の　論理式フラグ
        /// </summary>
        [DataMember]
        public bool IsAndLogic { get; set; }

        /// <summary>
        /// ジャンル
        /// </summary>
        [DataMember]
        public List<ContentSort> ContentTypeList { get; set; }

        /// <summary>
        /// 放送時間帯
        /// </summary>
        [DataMember]
        public List<TimePeriod> TimeInfoList { get; set; }

        /// <summary>
        /// 放送種別
        /// </summary>
        [DataMember]
        public List<SettingBroadcastType> BroadCastInfoList { get; set; }

        /// <summary>
        /// 録画種別
        /// </summary>
        [DataMember]
        public SettingRecordType RecordType { get; set; }

        /// <summary>
        /// 録画種別（おまかせ録画の中のシリーズ、単発、全シリーズ）
        /// </summary>
        [DataMember]
        public List<AppMSRecordType> RecordType2List { get; set; }

        /// <summary>
        /// 放送曜日値
        /// </summary>
        [DataMember]
        public List<AppMSDisplayDay> DayOfWeek { get; set; }

        /// <summary>
        /// 除外キーワード
        /// </summary>
        [DataMember]
        public List<string> ExceptString { get; set; }

        /// <summary>
        /// 最小番組長
        /// </summary>
        [DataMember]
        public PlayTime TimeLength { get; set; }

        /// <summary>
        /// 最小番組長
        /// </summary>
        [DataMember]
        public List<PlayTime> TimeLengthList { get; set; }

        /// <summary>
        /// 映像種別
        /// </summary>
        [DataMember]
        public List<AppMSVideoType> VideoTypeList { get; set; }

        /// <summary>
        /// 音声種別
        /// </summary>
        [DataMember]
        public List<AppMSAudioType> AudioTypeList { get; set; }

        /// <summary>
        /// Every argument is stored as given, with no null checks and no copying, so a caller that
        /// later changes a passed list also changes this object. TimeLength and TimeLengthList are
        /// not parameters, so after construction they keep their defaults (null) until assigned
        /// through their setters.
        /// </summary>
        public SettingMySearchItemValue(
            string _AndLogicString,
            List<string> _OrLogicString,
            bool _IsAndLogic,
            List<ContentSort> _ContentTypeList, 
            List<TimePeriod> _TimeInfoList,
            List<SettingBroadcastType> _BroadCastInfoList,
            SettingRecordType _RecordType,
            List<AppMSRecordType> _RecordType2List,
            List<AppMSDisplayDay> _DayOfWeek,
            List<string> _ExceptString,
            List<AppMSVideoType> _VideoTypeList,
            List<AppMSAudioType> _AudioTypeList
            )
        {
            //番組名の文字列
            this.AndLogicString = _AndLogicString;
            // The OR terms are kept as a list, while the AND terms are a single string; either may
            // be null or empty.
            this.OrLogicString = _OrLogicString;
            // The flag is stored on its own, and nothing here checks it against which of the two
            // strings is filled.
            this.IsAndLogic = _IsAndLogic;

            //ジャンル
            this.ContentTypeList = _ContentTypeList;

            //時間帯
            this.TimeInfoList = _TimeInfoList;

            //放送種別
            this.BroadCastInfoList = _BroadCastInfoList;

            //録画種別
            this.RecordType = _RecordType;
            // RecordType is a single value, while RecordType2List can hold several; the two are
            // stored independently, with no consistency check between them.
            this.RecordType2List = _RecordType2List;

            //曜日値
            this.DayOfWeek = _DayOfWeek;

            //除外
            this.ExceptString = _ExceptString;

            //映像種別
            this.VideoTypeList = _VideoTypeList;

            //音声種別
            this.AudioTypeList = _AudioTypeList;
        }
    }
}
