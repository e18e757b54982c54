/*
 * Contract for a cache of IList<T> found at DirectoryPath and FilePath. Loaded delivers the same
 * list type that SaveAsync and Save accept, while Saved carries no data.
 */
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Data
{
    public interface ICacheAgent<T>
    {
        event System.EventHandler<AsyncEventWithDataArgs<IList<T>>> Loaded;
        event System.EventHandler<AsyncEventWithNoDataArgs> Saved;
        string DirectoryPath { get; }
        string FilePath { get; }
        void LoadAsync();
        void SaveAsync(IList<T> data);
        void Save(IList<T> data);
    }
}
