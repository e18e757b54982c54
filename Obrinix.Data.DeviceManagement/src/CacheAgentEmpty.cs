/*
 * Stands in as an ICacheAgent that caches nothing: both paths are empty, and the load and save
 * methods do no work, so this class never raises Loaded or Saved.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    public class CacheAgentEmpty<T> : ICacheAgent<T> where T:new()
    {
        public event EventHandler<AsyncEventWithDataArgs<IList<T>>> Loaded;

        public event EventHandler<AsyncEventWithNoDataArgs> Saved;

        public string DirectoryPath { get { return string.Empty; } }

        public string FilePath { get { return string.Empty; } }

        /// <summary>
        /// Each closed type T gets its own shared instance.
        /// </summary>
        public static readonly ICacheAgent<T> Instance = new CacheAgentEmpty<T>();
        public void LoadAsync()
        {
        }

        public void SaveAsync(IList<T> data)
        {
        }

        public void Save(IList<T> data)
        {
        }
    }
}
