using System;
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 最後に終了したEPGのステータス
    /// </summary>
    [DataContract]
    public class EPGLastStatus
    {
        /// <summary>
        /// ModeEnum
        /// </summary>
        [DataMember]
        public EPGModeEnum EPGMode { get; set; }

        /// <summary>
        /// 表示オプション -- すべての番組 ScrollViewer X 位置
        /// </summary>
        [DataMember]
        public int AllChannelServiceId { get; set; }
       
        /// <summary>
        /// 表示オプション -- マイチャンネル ScrollViewer X 位置
        /// </summary>
        [DataMember]
        public int MyChannelChannelServiceId { get; set; }
       
        /// <summary>
        /// 表示オプション -- 地デジ ScrollViewer X 位置
        /// </summary>
        [DataMember]
        public int TDChannelServiceId { get; set; }
       
        /// <summary>
        /// 表示オプション -- BS ScrollViewer X 位置
        /// </summary>
        [DataMember]
        public int BSChannelServiceId { get; set; }
       
        /// <summary>
        /// 表示オプション -- CS ScrollViewer X 位置
        /// </summary>
        [DataMember]
        public int CSChannelServiceId { get; set; }
       
        /// <summary>
        /// 表示オプション -- CS12x ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public int CS12xChannelServiceId { get; set; }
       
        /// <summary>
        /// 表示オプション -- ひかりTV ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public int TalleLixChannelServiceId { get; set; }
      
        /// <summary>
        /// 表示オプション -- すべての番組 ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double AllVerticalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- マイチャンネル ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double MyChannelVerticalOffset { get; set; }
        
        /// <summary>
        /// 表示オプション -- 地デジ ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double TDVerticalOffset { get; set; }
      
        /// <summary>
        /// 表示オプション -- BS ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double BSVerticalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- CS ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double CSVerticalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- CS12x ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double CS12xVerticalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- ひかりTV ScrollViewer Y 位置
        /// </summary>
       [DataMember]
        public double TalleLixVerticalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- すべての番組 ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public double AllHorizontalOffset { get; set; }
      
        /// <summary>
        /// 表示オプション -- マイチャンネル ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public double MyChannelHorizontalOffset { get; set; }
        
        /// <summary>
        /// 表示オプション -- 地デジ ScrollViewer X 位置
        /// </summary>
      [DataMember]
        public double TDHorizontalOffset { get; set; }
        
        /// <summary>
        /// 表示オプション -- BS ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public double BSHorizontalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- CS ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public double CSHorizontalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- CS12x ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public double CS12xHorizontalOffset { get; set; }
       
        /// <summary>
        /// 表示オプション -- ひかりTV ScrollViewer X 位置
        /// </summary>
       [DataMember]
        public double TalleLixHorizontalOffset { get; set; }
  
        /// <summary>
        /// ひかりTVのみ - 前回開いた日時
        /// </summary>
      [DataMember]
        public DateTime LastDateTime { get; set; }
    }
}
