/*
 * Extracts candidate keywords from a description string by two routes and concatenates their
 * results. First, the shared ScopeController analyzer classifies the text, and only nouns with one
 * of a fixed set of sub-types are kept, with their enums translated to the codes Word uses. Then
 * every substring inside one of four quotation styles is added with unknown type. Nothing is
 * deduplicated, so the same text can appear more than once.
 */
using System.Collections.Generic;
using Obrinix.Data.DescAnalyzer;
using Obrinix.Common.Explorer;
using System.Text.RegularExpressions;

namespace Obrinix.Data.Explorer
{
    public class DescAnalyzeAgent : IDescriptionAnalyzer
    {
        /// <summary>
        /// Obtained once when the agent is created; every Extract call on this instance uses it.
        /// </summary>
        private ScopeController scopeWrapper = ScopeController.GetInstance();

        public IList<Word> Extract(string target)
        {
            IList<Word> words = new List<Word>();

            // 自動人物・地域判別ロジックを走らせて結果を返す。
            IList<WordClass> ws = scopeWrapper.AnalyzeString(target);
            foreach (var w in ws)
            {
                // Only nouns pass this filter, so the first Translate always yields
                // WordTypeCode.Noun here.
                if (w.wordType == WordType.Noun && IsValidType(w.subWordType)) words.Add(new Word(w.keyword, Translate(w.wordType), Translate(w.subWordType)));
            }

            // 括弧系から名詞を抽出
            foreach (var w in ExtractParentheses(target)) words.Add(w);

            // Analyzer words come first, followed by quoted words in pattern order.
            return words;
        }

        /// <summary>
        /// Returns an empty list for a null or empty target. Each pattern scans the whole string in
        /// turn, so all 「」 words precede all 『』 words, then straight-quoted, then curly-quoted,
        /// regardless of their position in the text.
        /// </summary>
        private static IList<Word> ExtractParentheses(string target)
        {
            IList<Word> words = new List<Word>();

            if (!string.IsNullOrEmpty(target))
            {
                string gn = "word";
                // The lazy .*? stops at the first closing mark, so 「A」と「B」 yields A and B. An
                // empty pair yields an empty word, and because . excludes line breaks, a quote
                // spanning lines is not matched. Nested quotes are matched by each pattern
                // separately: 「『X』」 gives 『X』 and then X.
                string[] regs = 
                {
                    "「(?<" + gn + ">.*?)」",
                    "『(?<" + gn + ">.*?)』",
                    "\"(?<" + gn + ">.*?)\"",
                    "“(?<" + gn + ">.*?)”"
                };

                Regex reg;
                Match ms;
                foreach (var iReg in regs)
                {
                    reg = new Regex(iReg);
                    // NextMatch resumes after the previous match, so matches of one pattern never
                    // overlap.
                    for (ms = reg.Match(target); ms.Success; ms = ms.NextMatch()) 
                        words.Add(new Word(ms.Groups[gn].Value, WordTypeCode.Unknown, SubWordTypeCode.Unknown));
                }
            }

            return words;
        }

        /// <summary>
        /// Only Noun has a counterpart; any other type becomes None.
        /// </summary>
        private static WordTypeCode Translate(WordType type)
        {
            switch (type)
            {
                case WordType.Noun: return WordTypeCode.Noun;
                default: return WordTypeCode.None;
            }
        }

        /// <summary>
        /// Each listed sub-type maps to the code of the same name, except VerbEffects, which
        /// becomes Effect. Unlisted values become None.
        /// </summary>
        private static SubWordTypeCode Translate(SubWordType type)
        {
            switch (type)
            {
                case SubWordType.Adverb: return SubWordTypeCode.Adverb;
                case SubWordType.Area: return SubWordTypeCode.Area;
                case SubWordType.CharacterFactor: return SubWordTypeCode.CharacterFactor;
                case SubWordType.Character: return SubWordTypeCode.Character;
                case SubWordType.ConjugationTable1: return SubWordTypeCode.ConjugationTable1;
                case SubWordType.ConjugationTable2: return SubWordTypeCode.ConjugationTable2;
                case SubWordType.VerbEffects: return SubWordTypeCode.Effect;
                case SubWordType.FollowUpVerb: return SubWordTypeCode.FollowUpVerb;
                case SubWordType.Global: return SubWordTypeCode.Global;
                case SubWordType.Head: return SubWordTypeCode.Head;
                case SubWordType.InitialismHead: return SubWordTypeCode.InitialismHead;
                case SubWordType.InitialismTail: return SubWordTypeCode.InitialismTail;
                case SubWordType.KatakanaHead: return SubWordTypeCode.KatakanaHead;
                case SubWordType.KatakanaTail: return SubWordTypeCode.KatakanaTail;
                case SubWordType.Local: return SubWordTypeCode.Local;
                case SubWordType.Misc: return SubWordTypeCode.Misc;
                case SubWordType.NonConjugationHead: return SubWordTypeCode.NonConjugationHead;
                case SubWordType.NonConjugationTail: return SubWordTypeCode.NonConjugationTail;
                case SubWordType.Patch: return SubWordTypeCode.Patch;
                case SubWordType.Place: return SubWordTypeCode.Place;
                case SubWordType.Prefix: return SubWordTypeCode.Prefix;
                case SubWordType.Processing: return SubWordTypeCode.Processing;
                case SubWordType.Tail: return SubWordTypeCode.Tail;
                case SubWordType.ConjugationtableTailTable1: return SubWordTypeCode.ConjugationtableTailTable1;
                case SubWordType.ConjugationTableTailTable2: return SubWordTypeCode.ConjugationTableTailTable2;
                case SubWordType.RequestWord: return SubWordTypeCode.RequestWord;
                case SubWordType.WorkArea: return SubWordTypeCode.WorkArea;
                case SubWordType.WorkPlace: return SubWordTypeCode.WorkPlace;
                case SubWordType.ConjugationTableHeadTable1: return SubWordTypeCode.ConjugationTableHeadTable1;
                case SubWordType.ConjugationTableHeadTable2: return SubWordTypeCode.ConjugationTableHeadTable2;
                case SubWordType.WeatherData: return SubWordTypeCode.WeatherData;
                default: return SubWordTypeCode.None;
            }
        }

        /// <summary>
        /// Accepts twelve sub-types. Any other, such as the conjugation, prefix or katakana kinds,
        /// makes Extract drop the noun.
        /// </summary>
        private bool IsValidType(SubWordType type)
        {
            switch (type)
            {
                case SubWordType.Area:
                case SubWordType.Character:
                case SubWordType.CharacterFactor:
                case SubWordType.Global:
                case SubWordType.Local:
                case SubWordType.Patch:
                case SubWordType.Place:
                case SubWordType.Processing:
                case SubWordType.RequestWord:
                case SubWordType.WorkArea:
                case SubWordType.WorkPlace:
                case SubWordType.WeatherData:
                    return true;
            }
            return false;
        }
    }
}
