/*
 * Looks up UI text by key in two XAML resource dictionaries from the UIStringResource assembly.
 * Each dictionary is loaded on the first lookup that finds its Source unset. The main dictionary
 * is searched first and the extension dictionary only when the main one gives nothing, so a key
 * present in both resolves to the main entry.
 */
using System;
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
    public class GetString
    {
        static private ResourceDictionary dic = new ResourceDictionary();

        static private ResourceDictionary dicEX = new ResourceDictionary();

        static private readonly string DICTIONARY_PATH = "pack://application:,,,/Obrinix.Presentation.UIStringResource;component/TextDictionary.xaml";
        static private readonly string DICTIONARY_PATH_EX = "pack://application:,,,/Obrinix.Presentation.UIStringResource;component/TextDictionaryEx.xaml";

        private GetString()
        {
        }
        /// <summary>
        /// Shared by both double-checked blocks, so concurrent first lookups set each Source, and
        /// so load each dictionary, only once.
        /// </summary>
        static private object lockObj = new object();
        /// <summary>
        /// Instance for the indexer form, GetString.Inst[key].
        /// </summary>
        static public readonly GetString Inst = new GetString();

        public string this[string key] => GetResourceFromResourceDictionary(key);

        /// <summary>
        /// The base lookup returns only strings or null, so T must be a type a string can be cast
        /// to by reference, such as string or object; any other T yields null.
        /// </summary>
        static public T GetResourceFromResourceDictionary<T>(string key) where T : class => GetResourceFromResourceDictionary(key) as T;

        static public string GetResourceFromResourceDictionary(string key)
        {
            Object obj = null;
            try
            {
                if (null == dic.Source)
                {
                    lock (lockObj)
                    {
                        if (null == dic.Source)
                        {
                            dic.Source = new Uri(DICTIONARY_PATH);
                        }
                    }
                }
                if (null == dicEX.Source)
                {
                    lock (lockObj)
                    {
                        if (null == dicEX.Source)
                        {
                            dicEX.Source = new Uri(DICTIONARY_PATH_EX);
                        }
                    }
                }
                if (dic.Contains(key))
                {
                    obj = dic[key];
                }
                // Also reached when the main dictionary holds the key with a null value.
                if(null == obj && dicEX.Contains(key))
                {
                    obj = dicEX[key];
                }
                
            }
            catch (Exception)
            { 
            }
            // Any exception from loading or lookup is swallowed and ends here with null, and a
            // non-string resource also becomes null. A null result can therefore mean a missing
            // key, a non-text value or a failed load.
            return obj as string;
        }
    }
}
