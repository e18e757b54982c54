/*
 * Data-contract holder for a queue of strings. CurriculumMgr fills it in list order when saving
 * and reads it back when loading, so the front of the queue is the newest entry.
 */
using System.Collections.Generic;

using System.Security.Cryptography;

namespace Obrinix.Presentation.ComDef
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows;
    using System.Collections;
    using System.Management;
    using System.Xml.Schema;
    using System.Runtime.Serialization;

    using Microsoft.Win32;
    using Obrinix.Common;
    using Obrinix.Common.Setting;
    using Obrinix.Common.Setting.WebApi;
    using Obrinix.Common.Utility;
    using Obrinix.Business;

    using Obrinix.Presentation.ComDef.Utility;
    using System.Windows.Threading;
    using Obrinix.Presentation;
    using Obrinix.Presentation.ComDef;

    /// <summary>
    /// 최근 검색어 정보
    /// </summary>
    [DataContract]
    public class CurriculumInfo
    {
        /// <summary>
        /// 최근 검색어 리스트
        /// </summary>
        private Queue<string> _CurrInfoList;

        /// <summary>
        /// 생성자
        /// </summary>
        public CurriculumInfo()
        {
            // Starts with an empty queue so a fresh instance can be enqueued into directly, as
            // SaveCurriculumInfoList does.
            _CurrInfoList = new Queue<string>();
        }

        /// <summary>
        /// 최근 검색어 리스트 속성
        /// </summary>
        [DataMember]
        public Queue<string> CurrInfoList
        {
            get
            {
                return _CurrInfoList;
            }

            set
            {
                // The setter replaces the whole queue at once, which lets a data-contract
                // serializer restore this member when loading.
                _CurrInfoList = value;
            }
        }           
    }
}
