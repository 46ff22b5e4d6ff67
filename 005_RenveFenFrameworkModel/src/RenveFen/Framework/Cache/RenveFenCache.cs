/*
 * Wraps a MemoryCache behind a get-or-load API: Get and GetOrAdd go through GetOrAddInternal,
 * which returns a hit directly and, on a miss, calls AddOrUpdate to load the value through the
 * caller's delegate and store it with a size and optional sliding expiry. The constructor must run
 * SetRunningCacheSettings before InitializeFields, because the latter reads the running
 * configuration. When caching is disabled, no MemoryCache or semaphores are created and the public
 * methods fall back to the delegate or to default. Two semaphores bound concurrent readers and
 * writers, and Remove takes both. Subclasses hook in through GetCacheValueSize, OnValueReplaced
 * and OnValueRemoved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Serilog;
using RenveFen.Utilities.Configuration;
using CacheItemPriority = Microsoft.Extensions.Caching.Memory.CacheItemPriority;

namespace RenveFen.Framework.Cache
{
    /// <summary>
    /// TValue is a class so that null can mean "not found" or "not loaded" in the results of Get,
    /// GetOrAdd and AddOrUpdate. Each entry's size comes either from TValue implementing ICacheable
    /// or from an override of GetCacheValueSize.
    /// </summary>
    public class RenveFenCache<TKey, TValue> : IRenveFenCache<TKey, TValue>, IDisposable where TValue : class
    {
        #region Static fields
        /// <summary>
        /// Evaluated once per closed generic type and used as the prefix of every log line, so a
        /// cache of Order values logs "Order Cache - ...".
        /// </summary>
        private static readonly string CacheType = typeof(TValue).Name;
        /// <summary>
        /// Divisor for the MB figure in logs: an estimated size of 2,345,678 becomes 2.345678,
        /// rounded to 2.35.
        /// </summary>
        private const long MEGABYTE_DENOMINATOR = 1000000;
        #endregion

        #region Private Fields
        private readonly CacheOptions _cacheSettings;
        private MemoryCache _cache;
        /// <summary>
        /// Assigned from _cacheSettings by SetRunningCacheSettings, so both fields refer to the
        /// same instance; every method reads this one.
        /// </summary>
        private CacheOptions _runningCacheConfiguration;
        /// <summary>
        /// Counts callers inside GetOrAddInternal and Remove; null when caching is disabled.
        /// </summary>
        private SemaphoreSlim _readSemaphore;
        /// <summary>
        /// Counts callers inside AddOrUpdate and Remove; null when caching is disabled.
        /// </summary>
        private SemaphoreSlim _writeSemaphore;
        private bool _disposed;
        /// <summary>
        /// Set once in InitializeFields and chooses whether AddOrUpdate sizes entries via
        /// ICacheable.GetCacheByteSize or via GetCacheValueSize.
        /// </summary>
        private bool _valueIsICacheable;
        #endregion

        #region Constructor(s)
        #region 1) protected RenveFenCache(cacheOptions)
        protected RenveFenCache(CacheOptions cacheOptions)
        {
            _cacheSettings = cacheOptions;
            SetRunningCacheSettings();
            InitializeFields();
        }
        #endregion
        #endregion

        #region Virtual Methods (1)

        #region 1) protected virtual long? GetCacheValueSize(value)
        /// <summary>
        /// InitializeFields calls this once with default (null) as a probe. The base returns the
        /// value that the probe throws on, and for real values it returns null, which leaves the
        /// entry unsized. A subclass must therefore return something other than that value for
        /// null, and should return a byte size for real values, since MemoryCache rejects unsized
        /// entries when SizeLimit is set.
        /// </summary>
        protected virtual long? GetCacheValueSize(TValue value)
        {
            if (value == null) return -12345; // impossible in non-test scenario
            return null;
        }
        #endregion
        #endregion

        #region Private Methods(3)
        #region 1) void SetRunningCacheSettings()
        private void SetRunningCacheSettings()
        {
            _runningCacheConfiguration = _cacheSettings;
        }
        #endregion

        #region 2) private void InitializeFields()

        private void InitializeFields()
        {
            // With caching disabled, _cache and both semaphores stay null; the public methods
            // check CachingEnabled first, and LogCacheAction and Dispose use null-conditional
            // access for the same reason.
            if (!_runningCacheConfiguration.CachingEnabled) return;

            if (typeof(ICacheable).IsAssignableFrom(typeof(TValue))) _valueIsICacheable = true;
            else
            {
                // The probe runs only for non-ICacheable types, so a missing override fails at
                // construction rather than on the first write.
                var doNotThrow = GetCacheValueSize(default);
                const long impossibleNotTestScenario = -12345;
                if (doNotThrow == impossibleNotTestScenario)
                    throw new NotImplementedException(
                        $"GetCacheValueSize must be implemented for type {typeof(TValue).Name} if ICacheable is not implemented. (Cache size is unknown)");
            }

            // TrackStatistics must be on for GetCurrentStatistics in LogCacheAction to return hit,
            // miss, count and size figures instead of null.
            var options = new MemoryCacheOptions { TrackStatistics = true };
            // The limit is compared against the sum of entry Size values, which here are byte
            // counts. An entry that would exceed it is not stored, and AddOrUpdate detects this
            // when it reads the key back.
            if (_runningCacheConfiguration.HasSizeLimit)
                options.SizeLimit = _runningCacheConfiguration.MaxCacheSizeInBytes;
            _cache = new MemoryCache(options);
            // Initial and maximum count are equal, so with a limit of 4 a fifth concurrent reader
            // waits; a limit of zero or less makes the SemaphoreSlim constructor throw.
            _readSemaphore = new SemaphoreSlim(
                _runningCacheConfiguration.ConcurrentReadLimit,
                _runningCacheConfiguration.ConcurrentReadLimit);
            _writeSemaphore = new SemaphoreSlim(
                _runningCacheConfiguration.ConcurrentWriteLimit,
                _runningCacheConfiguration.ConcurrentWriteLimit);
        }

        #endregion

        #region 3) private Task<TValue> GetOrAddInternal(key, getValue, addToCache = true)
        private async Task<TValue> GetOrAddInternal(
            TKey key,
            Func<TKey, Task<TValue>> getValue,
            bool addToCache = true)
        {
            // Nothing is stored; the loader runs on every call, and for Get that loader returns
            // null, so Get always yields null here.
            if (!_runningCacheConfiguration.CachingEnabled)
            {
                LogCacheAction(LogAction.CacheDisabled, default);
                return await getValue(key);
            }

            try
            {
                // The read slot is held for the whole miss path, including AddOrUpdate's wait for
                // a write slot and the load itself, so a slow loader keeps one read slot busy.
                await _readSemaphore.WaitAsync();

                if (_cache.TryGetValue(key, out TValue cachedValue))
                {
                    LogCacheAction(LogAction.CacheRead, key);
                    return cachedValue;
                }

                // Only Get passes false, so its miss returns null without calling a loader or
                // writing.
                if (!addToCache) return default;

                // Two concurrent misses on one key both reach here. With a write limit of 1, the
                // second call finds the first's entry, loads again and replaces it, firing
                // OnValueReplaced if the instances differ.
                var addedValue = await AddOrUpdate(key, getValue);
                if (addedValue == null) return default;

                // The loaded value is returned directly, so a rejection or eviction straight
                // after Set does not turn it into default.
                return addedValue;
            }
            finally
            {
                _readSemaphore.Release();
            }
        }
        #endregion

        #endregion

        #region Public Methods(4)

        #region 1) Task<TValue> Get(key)
        /// <summary>
        /// The loader never runs because addToCache is false, so a miss returns null.
        /// </summary>
        public async Task<TValue> Get(TKey key)
        {
            return await GetOrAddInternal(key, _ => Task.FromResult<TValue>(null), false);
        }
        #endregion

        #region 2) Task<TValue> GetOrAdd(key, getValue)

        /// <summary>
        ///     Thread-safe method for getting value from cache. Update from origin in case the value does not exist.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="getValue">
        ///     Function for getting the latest version of a value from it's origin. Called when a requested
        ///     cache value does not exist (or is expired)
        /// </param>
        /// <returns></returns>
        public async Task<TValue> GetOrAdd(TKey key, Func<TKey, Task<TValue>> getValue)
        {
            return await GetOrAddInternal(key, getValue);
        }
        #endregion

        #region 3) Task<TValue> AddOrUpdate(key, getValue)
        /// <summary>
        ///     Thread-safe method for updating the cache with a new value, discarding the previous. Adds cache value in case the
        ///     entry does not exist.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="getValue">
        ///     Function for getting the latest version of a value from it's origin. Called when a requested
        ///     cache value does not exist (or is expired)
        /// </param>
        /// <returns></returns>
        public virtual async Task<TValue> AddOrUpdate(
            TKey key,
            Func<TKey, Task<TValue>> getValue)
        {
            // Unlike GetOrAdd, the disabled case returns null without calling getValue.
            if (!_runningCacheConfiguration.CachingEnabled) return default;
            await _writeSemaphore.WaitAsync();

            try
            {
                // Options are built fresh each call, so nothing from the existing entry's options
                // carries over to the replacement.
                var entryOptions = new MemoryCacheEntryOptions();

                var previousItemValue = default(TValue);
                var valueAlreadyExistedInCache = false;

                // see if the value already exists in cache 
                if (_cache.TryGetValue(key, out TValue existingItem))
                {
                    valueAlreadyExistedInCache = true;
                    previousItemValue = existingItem;
                    // An existing entry keeps High priority. Set replaces the entry's options, so
                    // sliding expiry is applied again when a timeout is configured.
                    entryOptions.Priority = CacheItemPriority.High;
                    // With TimeoutMinutes 5, the entry expires after 5 minutes without a read, and
                    // each hit restarts that window. A new entry without a timeout keeps Normal
                    // priority and never expires by time.
                    if (_runningCacheConfiguration.HasTimeout)
                        entryOptions.SlidingExpiration = TimeSpan.FromMinutes(_runningCacheConfiguration.TimeoutMinutes);
                }
                else if (_runningCacheConfiguration.HasTimeout)
                {
                    entryOptions.Priority = CacheItemPriority.High;
                    entryOptions.SlidingExpiration = TimeSpan.FromMinutes(_runningCacheConfiguration.TimeoutMinutes);
                }

                // Get current version from store
                var value = await getValue(key);

                LogCacheAction(LogAction.StoreRead, key);

                // A null result leaves the previous entry in the cache untouched rather than
                // removing it.
                if (value == null) return default;

                if (_valueIsICacheable) entryOptions.Size = (value as ICacheable).GetCacheByteSize();
                else entryOptions.Size = GetCacheValueSize(value);

                _cache.Set(key, value, entryOptions);
                // With TValue constrained to class, != compares references, so a loader that
                // returns the same instance does not fire OnValueReplaced.
                if (valueAlreadyExistedInCache
                    && previousItemValue != null
                    && previousItemValue != value)
                    OnValueReplaced(key, previousItemValue, value);

                // Reading back shows whether Set kept the entry, for example after a size-limit
                // rejection; this read also counts as a hit or miss in the statistics and restarts
                // sliding expiry.
                if (!_cache.TryGetValue(key, out TValue item))
                    LogCacheAction(LogAction.CacheFail, key);
                else
                    LogCacheAction(valueAlreadyExistedInCache ? LogAction.CacheUpdate : LogAction.CacheWrite, key);

                // The loaded value is returned even when the cache did not keep it.
                return value;
            }
            finally
            {
                _writeSemaphore.Release();
            }
        }
        #endregion

        #region 4) void Remove(key)
        public virtual void Remove(TKey key)
        {
            if (!_runningCacheConfiguration.CachingEnabled) return;
            // Read then write, the same order GetOrAddInternal acquires them in; they are released
            // in reverse order. Both waits block the calling thread.
            _readSemaphore.Wait();
            _writeSemaphore.Wait();

            try
            {
                // The previous value is captured before removal so it can be passed to
                // OnValueRemoved; the hook runs only if a non-null entry existed.
                _cache.TryGetValue(key, out TValue previousValueExistedIfNotNull);
                _cache.Remove(key);
                if (previousValueExistedIfNotNull != null)
                    OnValueRemoved(key, previousValueExistedIfNotNull);
                // Logged whether or not the key was present.
                LogCacheAction(LogAction.CacheRemove, key);
            }
            finally
            {
                _writeSemaphore.Release();
                _readSemaphore.Release();
            }
        }
        #endregion
        #endregion

        #region Protected Virtual Methods (2)

        #region 1) OnValueReplaced(key, previousValue, newValue)
        /// <summary>
        /// Runs after Set while the write slot is held. With a write limit of 1, an override that
        /// calls AddOrUpdate or Remove on this cache waits on a slot its own caller holds.
        /// </summary>
        protected virtual void OnValueReplaced(
            TKey key,
            TValue previousValue,
            TValue newValue)
        {
        }
        #endregion

        #region 2) OnValueRemoved(key, previousValue)
        /// <summary>
        /// Runs while both the read and write slots are held, so the same waiting applies to
        /// overrides that call back into this cache.
        /// </summary>
        protected virtual void OnValueRemoved(
            TKey key,
            TValue previousValue)
        {
        }
        #endregion

        #endregion

        #region Protected Methods (1)
        #region 1) protected void LogCacheAction(action, key, additionalMessage = "")
        /// <summary>
        /// Branches for CacheDisabled, CacheFail, StoreRead and Custom never read key, so the
        /// default key passed for CacheDisabled is not dereferenced; the other branches call
        /// key.ToString().
        /// </summary>
        protected void LogCacheAction(LogAction action, TKey key, string additionalMessage = "")
        {
            var statistics = _cache?.GetCurrentStatistics();

            switch (action)
            {
                case LogAction.CacheMiss:
                    Log.Debug(
                        "{CacheType} Cache - cache miss - Key: [{key}] - Additional info: [{additionalMessage}] - Total cache misses: {cacheMisses}",
                        CacheType,
                        key.ToString(),
                        additionalMessage,
                        statistics?.TotalMisses);
                    break;
                case LogAction.CacheRead:
                    Log.Debug(
                        "{CacheType} Cache - cache read - Key: [{key}] - Additional info: [{additionalMessage}] - Total cache reads: {cacheHits}",
                        CacheType,
                        key.ToString(),
                        additionalMessage,
                        statistics?.TotalHits);
                    break;
                case LogAction.CacheWrite:
                    Log.Debug(
                        "{CacheType} Cache - cache write - Key: [{key}] - Additional info: [{additionalMessage}] - Current cache count {currentEntryCount} - Cache size: {cacheSize}MB",
                        CacheType,
                        key.ToString(),
                        additionalMessage,
                        statistics?.CurrentEntryCount,
                        Math.Round((double)(statistics?.CurrentEstimatedSize ?? 0) / MEGABYTE_DENOMINATOR, 2));
                    break;
                case LogAction.CacheUpdate:
                    Log.Debug(
                        "{CacheType} Cache - cache update - Key: [{key}] - Additional info: [{additionalMessage}] - Current cache count {currentEntryCount} - Cache size: {cacheSize}MB",
                        CacheType,
                        key.ToString(),
                        additionalMessage,
                        statistics?.CurrentEntryCount,
                        Math.Round((double)(statistics?.CurrentEstimatedSize ?? 0) / MEGABYTE_DENOMINATOR, 2));
                    break;
                case LogAction.CacheRemove:
                    Log.Debug(
                        "{CacheType} Cache - cache remove - Key: [{key}] - Additional info: [{additionalMessage}] - Current cache count {currentEntryCount} - Cache size: {cacheSize}MB",
                        CacheType,
                        key.ToString(),
                        additionalMessage,
                        statistics?.CurrentEntryCount,
                        Math.Round((double)(statistics?.CurrentEstimatedSize ?? 0) / MEGABYTE_DENOMINATOR, 2));
                    break;
                case LogAction.CacheDisabled:
                    Log.Debug(
                        "{CacheType} Cache - cache disabled - Additional info: [{additionalMessage}]",
                        CacheType,
                        additionalMessage);
                    break;
                case LogAction.CacheFail:
                    Log.Error(
                        "{CacheType} Cache - cache failed to add item - Additional info: [{additionalMessage}]",
                        CacheType,
                        additionalMessage);
                    break;
                case LogAction.StoreRead:
                    Log.Debug(
                        "{CacheType} Cache - value retrieved from store - Additional info: [{additionalMessage}]",
                        CacheType,
                        additionalMessage);
                    break;
                case LogAction.Custom:
                    Log.Debug(
                        "{CacheType} Cache - cache custom event - [{additionalMessage}]",
                        CacheType,
                        additionalMessage);
                    break;
                default:
                    // Any value outside the declared members throws instead of being logged
                    // silently.
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }
        }
        #endregion
        #endregion
        #region Destructor(s)(1)
        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the resources used by the <see cref="RenveFenCache{TKey, TValue}"/>
        /// </summary>
        /// <param name="disposing">Indicates whether the method call comes from a Dispose method (its value is true) or from a finalizer (its value is false).</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeat calls no-ops, so the cache and semaphores are disposed at most once.
            if (_disposed)
                return;

            // Managed members are disposed only on the disposing path; when caching was disabled
            // they are null and skipped.
            if (disposing)
            {
                _cache?.Dispose();
                _readSemaphore?.Dispose();
                _writeSemaphore?.Dispose();
            }

            _disposed = true;
        }
        #endregion

        #region Nested Types (1)
        /// <summary>
        /// Protected so subclasses can pass these values to LogCacheAction.
        /// </summary>
        protected enum LogAction
        {
            CacheMiss = 0,
            CacheRead = 1,
            CacheWrite = 2,
            CacheUpdate = 3,
            CacheRemove = 4,
            CacheDisabled = 5,
            CacheFail = 6,
            StoreRead = 7,
            Custom = 8
        }
        #endregion
    }
}
