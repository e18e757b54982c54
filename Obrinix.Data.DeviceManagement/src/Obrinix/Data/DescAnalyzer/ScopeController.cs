using System.Collections.Generic;
using System.Text;

namespace Obrinix.Data.DescAnalyzer
{
    /// <summary>
    /// Part of speech of an analysed word.
    /// </summary>
    public enum WordType
    {
        Unknown,
        Noun,
    }

    /// <summary>
    /// Dictionary class of an analysed word.
    /// </summary>
    public enum SubWordType
    {
        None,
        Adverb,
        Area,
        CharacterFactor,
        Character,
        ConjugationTable1,
        ConjugationTable2,
        VerbEffects,
        FollowUpVerb,
        Global,
        Head,
        InitialismHead,
        InitialismTail,
        KatakanaHead,
        KatakanaTail,
        Local,
        Misc,
        NonConjugationHead,
        NonConjugationTail,
        Patch,
        Place,
        Prefix,
        Processing,
        Tail,
        ConjugationtableTailTable1,
        ConjugationTableTailTable2,
        RequestWord,
        WorkArea,
        WorkPlace,
        ConjugationTableHeadTable1,
        ConjugationTableHeadTable2,
        WeatherData,
    }

    /// <summary>
    /// One word found by ScopeController.
    /// </summary>
    public class WordClass
    {
        public WordClass(string keyword, WordType wordType, SubWordType subWordType)
        {
            this.keyword = keyword;
            this.wordType = wordType;
            this.subWordType = subWordType;
        }

        public string keyword;
        public WordType wordType;
        public SubWordType subWordType;
    }

    /// <summary>
    /// Splits a programme description into word candidates. Without a word dictionary it cuts the
    /// text into runs of one script (kanji, katakana, Latin letters and digits); hiragana, spaces
    /// and punctuation separate them. Every run of two or more characters is a noun of class Misc,
    /// since no dictionary tells persons, places or works apart.
    /// </summary>
    public sealed class ScopeController
    {
        private static readonly ScopeController instance = new ScopeController();

        private enum Script { Other, Kanji, Katakana, Latin }

        private ScopeController()
        {
        }

        public static ScopeController GetInstance()
        {
            return instance;
        }

        public IList<WordClass> AnalyzeString(string target)
        {
            var words = new List<WordClass>();
            if (string.IsNullOrEmpty(target)) return words;

            var run = new StringBuilder();
            var runScript = Script.Other;
            foreach (char c in target)
            {
                var script = ScriptOf(c);
                if (script != runScript)
                {
                    AddRun(words, run, runScript);
                    runScript = script;
                }
                if (script != Script.Other) run.Append(c);
            }
            AddRun(words, run, runScript);
            return words;
        }

        private static void AddRun(List<WordClass> words, StringBuilder run, Script script)
        {
            if (script != Script.Other && run.Length >= 2)
            {
                words.Add(new WordClass(run.ToString(), WordType.Noun, SubWordType.Misc));
            }
            run.Clear();
        }

        private static Script ScriptOf(char c)
        {
            if ((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || c == '\u3005') return Script.Kanji;
            if ((c >= '\u30A1' && c <= '\u30FA') || c == '\u30FC' || (c >= '\uFF66' && c <= '\uFF9F')) return Script.Katakana;
            if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
                || (c >= '\uFF21' && c <= '\uFF3A') || (c >= '\uFF41' && c <= '\uFF5A') || (c >= '\uFF10' && c <= '\uFF19')) return Script.Latin;
            return Script.Other;
        }
    }
}
