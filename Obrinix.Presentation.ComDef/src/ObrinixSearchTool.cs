using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Keyword matching over a record's texts (title, description ...), as the lists' search boxes
    /// filter with it. Texts and keys are compared in their equality form (width and case folded).
    /// </summary>
    public static class ObrinixSearchTool
    {
        private static readonly char[] Spaces = { ' ', '\u3000', '\t' };

        /// <summary>
        /// Whether keyword is found in the domains. SplitWordasSpace (and Or) cut the keyword at
        /// spaces; NoSplit keeps it whole. Or, and the Or search mode, need any one key;
        /// And_EverySplitKeyAppearInAllDomains needs every key in every domain; every other mode
        /// needs every key in at least one domain. An empty keyword (a list's search box before a
        /// search, a detail search with no key) keeps every record.
        /// </summary>
        public static bool Search(SearchKeyWordSplitMode splitMode, SearchMode mode, string keyword, params KeyValuePair<SearchDomainType, string>[] domains)
        {
            if (string.IsNullOrWhiteSpace(keyword))
            {
                return true;
            }
            if (domains == null || domains.Length == 0)
            {
                return false;
            }

            string[] keys = (splitMode == SearchKeyWordSplitMode.NoSplit)
                ? new[] { keyword.Trim() }
                : keyword.Split(Spaces, StringSplitOptions.RemoveEmptyEntries);
            keys = keys.Select(OBRINIXUtil.GetEqualityString).ToArray();
            string[] texts = domains.Select(d => OBRINIXUtil.GetEqualityString(d.Value)).ToArray();

            if (splitMode == SearchKeyWordSplitMode.Or || mode == SearchMode.Or)
            {
                return keys.Any(k => texts.Any(t => t.Contains(k)));
            }
            if (mode == SearchMode.And_EverySplitKeyAppearInAllDomains)
            {
                return keys.All(k => texts.All(t => t.Contains(k)));
            }
            return keys.All(k => texts.Any(t => t.Contains(k)));
        }
    }
}
