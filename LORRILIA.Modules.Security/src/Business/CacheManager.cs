using System.Collections.Generic;
using System.Threading;

namespace LORRILIA.Modules.Security.Business
{
    /// <summary>
    /// Singleton class 
    /// </summary>
    internal sealed class CacheManager
    {
        private static readonly CacheManager instance = new CacheManager();
        private static object cacheLock = new object();
        private static object resetingCacheLock = new object();

        private volatile Dictionary<string, object> cache;
        private volatile Dictionary<Thread, bool> resetingCache;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static CacheManager()
        {
        }

        /// <summary>
        /// Constructor. Prevent external creation of instances  
        /// </summary>
        private CacheManager()
        {
            this.cache = new Dictionary<string, object>();
            this.resetingCache = new Dictionary<Thread, bool>();
        }

        /// <summary>
        /// Singleton Instance
        /// </summary>
        public static CacheManager Current
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Add an item to the cache
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, object value)
        {
            // Null values are dropped silently rather than stored.
            if (value != null)
            {
                lock (cacheLock)
                {
                    // Unlike the indexer setter, this throws ArgumentException on a duplicate key,
                    // and a null key throws ArgumentNullException.
                    this.cache.Add(key, value);
                }
            }
        }

        /// <summary>
        ///  Remove an item from the cache
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(string key)
        {
            bool result;
            lock (cacheLock)
            {
                result = this.cache.Remove(key);
            }
            return result;
        }

        /// <summary>
        /// Clear cache
        /// </summary>
        public void Clear()
        {
            lock (cacheLock)
            {
                this.cache.Clear();
            }
        }

        /// <summary>
        /// Verify if a key exist in the cache
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            bool result;
            lock (cacheLock)
            {
                result = this.cache.ContainsKey(key);
            }
            return result;
        }

        /// <summary>
        /// Indexer properti
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[string key]
        {
            get
            {
                object result;
                lock (cacheLock)
                {
                    // A missing key throws KeyNotFoundException; use GetAs or ContainsKey for a
                    // tolerant read.
                    result = this.cache[key];
                }
                return result;
            }
            set
            {
                // Assigning null is ignored, so it never clears an entry; the previous value
                // stays.
                if (value != null)
                {
                    lock (cacheLock)
                    {
                        this.cache[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Get an item and cast it to specific type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetAs<T>(string key) where T : class
        {
            T result;
            lock (cacheLock)
            {
                if (this.cache.ContainsKey(key))
                {
                    // A stored value of another type also yields null here, so callers cannot tell
                    // a missing key from a mismatched one.
                    result = this.cache[key] as T;
                }
                else
                {
                    result = default(T);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets or Sets a flag to indicate if a reset cache operation is running.
        /// </summary>
        public bool IsResetingCache
        {
            get
            {
                bool result;
                lock (resetingCacheLock)
                {
                    // The flag is kept per calling thread, so setting it on one thread leaves
                    // every other thread reading false until that thread sets its own.
                    if (this.resetingCache.ContainsKey(Thread.CurrentThread))
                    {
                        result = this.resetingCache[Thread.CurrentThread];
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }
            set
            {
                // The flags use their own lock, so they never block or wait on cache operations.
                lock (resetingCacheLock)
                {
                    this.resetingCache[Thread.CurrentThread] = value;
                }
            }
        }
    }
}
