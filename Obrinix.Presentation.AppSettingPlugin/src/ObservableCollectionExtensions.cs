using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Sorts a bound list in place by a key, ascending (Obrinix.Presentation.ComDef's ObrinixObservableCollectionExtension
    /// sorts only by a comparer). Items are moved, not replaced, so the list views keep their items.
    /// </summary>
    internal static class ObservableCollectionExtensions
    {
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
        {
            List<T> sorted = collection.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int current = collection.IndexOf(sorted[i]);
                if (current != i)
                {
                    collection.Move(current, i);
                }
            }
        }
    }
}
