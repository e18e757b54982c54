using System.Runtime.Serialization;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// アプリ全体の見た目テーマ
    /// </summary>
    [DataContract]
    public class ApplicationTheme
    {
        /// <summary>
        /// テーマモード
        /// </summary>
        [DataMember]
        public ApplicationThemeMode ThemeMode { get; set; } 
    }

    /// <summary>
    /// 再生プレーヤー
    /// </summary>
    [DataContract]
    public class ApplicationPlayerOpacity
    {
        /// <summary>
        /// 透明度モード
        /// </summary>
        [DataMember]
        public ApplicationPlayerOpacityMode PlayerOpacityMode { get; set; }
    }

    /// <summary>
    /// ユーザーの国語の情報
    /// ※「日本語」、「english」
    /// </summary>
    [DataContract]
    public class AppSettingJimakuLanguage
    {
        /// <summary>
        /// ユーザーの国語
        /// </summary>
        [DataMember]
        public AppSettingSuperLaguageEnum JimakuLanguage{get;set;}
    }

    /// <summary>
    /// 番組表スクロール検索範囲
    /// </summary>
    [DataContract]
    public class AppSettingSearchScope
    {
        /// <summary>
        /// 検索範囲 ( -2:指定なし -1:今から 0:今から7日先 1:１日、2:２日、3:３日)
        /// </summary>
        [DataMember]
        public int SearchScope { get; set; }
    }

    /// <summary>
    /// キーワード連動設定
    /// </summary>
    [DataContract]
    public class AppSettingKeyWordLink
    {
        /// <summary>
        /// キーワード連動フラグ
        /// </summary>
        [DataMember]
        public bool IsKeyWordLink{ get; set; }
    }

    /// <summary>
    /// 前回放送情報
    /// </summary>
    [DataContract]
    public class HomeLastBroadcast
    {
        /// <summary>
        /// 前回放送（デジタル・アナログ）
        /// </summary>
        [DataMember]
        public BroadcastingType LastBroadcastingType{ get; set; }
    }

    //NicoNico用
    /// <summary>
    /// 再生状態
    /// </summary>
    [DataContract]
    public class AppSettingNicoNicoPlayState
    {
        /// <summary>
        /// 再生状態(true : 再生中、false : 停止中)
        /// </summary>
        [DataMember]
        public bool IsPlay { get; set; }
    }
}
