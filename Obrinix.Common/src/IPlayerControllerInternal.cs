using System;
using System.Collections.Generic;

namespace Obrinix.Common
{
    /// <summary>
    /// プレイヤ内部でのみ利用するインターフェース
    /// </summary>
    public interface IPlayerControllerInternal
    {
        /// <summary>
        /// recordedId とレジューム位置の対応表
        /// </summary>
        Dictionary<string, long> ResumePositionTbl { get; }

        /// <summary>
        /// レジューム位置を設定する処理
        /// </summary>
        System.Action SetResumePosition { get; set; }

        /// <summary>
        /// 録画情報からプレイアイテムを作成する
        /// </summary>
        /// <param name="nvrIpAddr">NVRのIPアドレス</param>
        /// <param name="record">録画情報</param>
        /// <returns>プレイアイテム</returns>
        IPlayItem CreateCdsObject(string nvrIpAddr, Record record);
    }
}
