/*
 * Keeps the program search history as a first-in, first-out queue of strings.
 */
using System.Collections;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 番組検索の履歴情報
    /// </summary>
    [DataContract]
    public class GuideTansakuSearchHistroyInfo
    {
        /// <summary>
        /// Backing store for CurrInfoList.
        /// </summary>
        private Queue<string> _CurrInfoList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GuideTansakuSearchHistroyInfo()
        {
            // Starts empty, so the getter returns a queue after normal construction. The setter
            // can still replace it with null.
            _CurrInfoList = new Queue<string>();
        }

        /// <summary>
        /// 履歴情報の値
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
                _CurrInfoList = value;
            }
        }
    }
}
