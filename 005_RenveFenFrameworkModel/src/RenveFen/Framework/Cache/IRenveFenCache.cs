using System;
using System.Threading.Tasks;

namespace RenveFen.Framework.Cache
{
    /// <summary>
    /// A generic class for the Entity Framework caching service collection that uses a simple key/value pair with queries to the back-end for missed keys.
    /// </summary>
    /// <typeparam name="TKey">The type that the cache is indexed on.</typeparam>
    /// <typeparam name="TValue">The type of class being cached.</typeparam>
    public interface IRenveFenCache<TKey, TValue>
    {
        /// <summary>
        /// Gets or adds a single cache value by its key by creating the value from the provided function.
        /// This is intended to be used for single value lookups i.e. a key with a corresponding value.
        /// </summary>
        /// <param name="key">The key that identifies the cached item.</param>
        /// <param name="getValue">The function to use to gather the value - should be a FirstOrDefault / Single kind of query.</param>
        /// <returns></returns>
        Task<TValue> GetOrAdd(TKey key, Func<TKey, Task<TValue>> getValue);

        /// <summary>
        /// Adds a new cache value, or updates an existing cache value by its key by creating the new/updated value from the provided function.
        /// This is intended to be used for single value lookups i.e. a key with a corresponding value.
        /// </summary>
        /// <param name="key">The key that identifies the cached item.</param>
        /// <param name="getValue">The function to use to gather the value - should be a FirstOrDefault / Single kind of query.</param>
        /// <returns></returns>
        Task<TValue> AddOrUpdate(TKey key, Func<TKey, Task<TValue>> getValue);

        /// <summary>
        /// Removes an item from the cache by its key.
        /// </summary>
        /// <param name="key">The key that identifies the cached item.</param>
        void Remove(TKey key);
    }
}
