using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// Makes the group keyword of a title for the grouped title list: the title without its
    /// broadcast marks (【字】, [新] ...), bracketed notes and episode numbers, so that the episodes
    /// of one series share a keyword.
    /// </summary>
    public static class Keyword
    {
        private static List<Regex> _patterns;

        public static void Initialize()
        {
            if (_patterns != null)
            {
                return;
            }

            _patterns = new List<Regex>
            {
                // 【字】【再】[新] (二) ＜終＞ ...
                new Regex(@"[【\[［(（<＜《「『].*?[】\]］)）>＞》」』]"),
                // #12, ＃１２, 第12話, 第１２回, Ep.3, 12話
                new Regex(@"[#＃]\s*[0-9０-９]+"),
                new Regex(@"第\s*[0-9０-９一二三四五六七八九十百]+\s*[話回部章夜]"),
                new Regex(@"(?i)(ep|vol|episode)\.?\s*[0-9０-９]+"),
                new Regex(@"[0-9０-９]+\s*[話回]"),
                // a number standing alone at the end: "世界の車窓から 12"
                new Regex(@"\s+[0-9０-９]+\s*$"),
            };
        }

        public static string MakeKeyword(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                return string.Empty;
            }

            Initialize();

            string keyword = title;
            foreach (Regex pattern in _patterns)
            {
                keyword = pattern.Replace(keyword, " ");
            }

            keyword = Regex.Replace(keyword, @"[\s　]+", " ").Trim();

            // A title that is all marks and numbers keeps its own text as the keyword.
            return keyword.Length == 0 ? title.Trim() : keyword;
        }
    }
}
