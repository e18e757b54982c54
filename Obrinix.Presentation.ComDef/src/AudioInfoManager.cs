/*
 * Builds a two-level lookup of localized audio-info strings. The outer key is an audio mode code,
 * the inner key is an index within that mode, and each value is loaded from the resource
 * dictionary by its key. The constructor fills the whole table, so callers can read the public
 * AudioInfoWord field as soon as the object exists.
 */
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public class AudioInfoManager
    {
        /// <summary>
        /// 音声情報文字列表示（数値）格納用 
        /// </summary>
        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, string>> AudioInfoWord = new Dictionary<int, Dictionary<int, string>>();

        public AudioInfoManager()
        {
            SetAudioInfoWord();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this can run only once per instance; the
        /// constructor is its only caller.
        /// </summary>
        private void SetAudioInfoWord()
        {

            // A new inner dictionary is created before each outer Add, so every mode code gets its
            // own table and no two codes share one.
            Dictionary<int, string> test = new Dictionary<int, string>();
            // The cast assumes the resource is a string; any other type throws
            // InvalidCastException here.
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_997")));
            this.AudioInfoWord.Add(0x01, test);

            test = new Dictionary<int, string>();
            // Code 0x02 is the only mode with more than one entry, at indexes 0 to 2.
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_542")));
            test.Add(1, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_543")));
            test.Add(2, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_544")));
            this.AudioInfoWord.Add(0x02, test);

            test = new Dictionary<int, string>();
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_545")));
            this.AudioInfoWord.Add(0x03, test);

            test = new Dictionary<int, string>();
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_995")));
            this.AudioInfoWord.Add(0x07, test);

            // Codes 0x07 and 0x08 both load the same resource key, so they show the same text.
            test = new Dictionary<int, string>();
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_995")));
            this.AudioInfoWord.Add(0x08, test);

            test = new Dictionary<int, string>();
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_994")));
            this.AudioInfoWord.Add(0x09, test);

            // No entries exist for 0x04 to 0x06 or for any unlisted code, so indexing
            // AudioInfoWord with them throws KeyNotFoundException; use TryGetValue for such codes.
            test = new Dictionary<int, string>();
            test.Add(0, (string)(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_991")));
            this.AudioInfoWord.Add(0xFF, test);
        }
    }
}
