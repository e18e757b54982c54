using System.Collections.Generic;
using System.IO;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// チャンネルロゴ抽出デコーダ。
    /// </summary>
    public interface IChannelLogoDecoder
    {
        /// <summary>
        /// logo200.bdt, logo400.bdt形式のファイルからロゴ情報を抽出する。
        /// </summary>
        /// <param name="s">解析するファイルストリーム。</param>
        /// <returns>抽出したロゴ情報。</returns>
        List<ChannelLogo> ParseLogoFile(MemoryStream s);

        /// <summary>
        /// logo200.bdt, logo400.bdt 形式のファイルを2個マージする。
        /// </summary>
        /// <param name="s1">マージ対象のファイル1のストリーム。汎用局用のファイル。</param>
        /// <param name="s2">マージ対象のファイル2のストリーム。地域局用のファイル。</param>
        /// <returns>マージしたファイルのストリーム。</returns>
        MemoryStream MergeLogoFile(MemoryStream s1, MemoryStream s2);

        /// <summary>
        /// 600x450の画像が格納された logo200.bdt形式（以下、ステーションロゴ形式）のファイルを解析する。
        /// </summary>
        /// <param name="s">ステーションロゴ形式のファイルストリーム。</param>
        /// <returns>チャンネルロゴ情報。</returns>
        List<ChannelLogo> ParseStbLogoFile(MemoryStream s);

        /// <summary>
        /// ステーションロゴ形式の2つのファイルをマージする。
        /// </summary>
        /// <param name="s1">マージ対象のファイル1のストリーム。</param>
        /// <param name="s2">マージ対象のファイル2のストリーム。</param>
        /// <returns>マージしたファイルのストリーム。</returns>
        MemoryStream MergeStbLogoFile(MemoryStream s1, MemoryStream s2);
    } 
}
