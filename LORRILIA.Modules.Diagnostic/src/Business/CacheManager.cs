/*
 * Keeps one process-wide table of named objects and a per-thread boolean flag. Callers reach the
 * single instance through Current. Every read and write of the table takes cacheLock, and the flag
 * table takes resetingCacheLock, so the two tables never block each other. Null values are never
 * stored, and the flag reads false for any thread that has not set it.
 */
using System.Collections.Generic;
using System.Threading;
namespace LORRILIA.Modules.Diagnostic.Business
{
    internal sealed class CacheManager
    {
        /// <summary>
        /// Created once by the static initializer; the private constructor stops any other code
        /// from making a second table.
        /// </summary>
        private static readonly CacheManager instance = new CacheManager();

        private static object cacheLock = new object();
        // Contains information about caches created by the current instance
        private volatile Dictionary<string, object> cache; 
        
        // Contains information about cache reseting on multi-thread environment
        private volatile Dictionary<Thread, bool> resetingCache;
        private static object resetingCacheLock = new object();
   
        private CacheManager()
        {
            this.cache = new Dictionary<string, object>();
            this.resetingCache = new Dictionary<Thread, bool>();
        }
       
        public static CacheManager Current
        {
            get { return instance; }
        }
        
        public void Add(string key, object value)
        {
            if (value != null)
            {
                lock (cacheLock)
                {
                    // Dictionary.Add throws ArgumentException when the key already exists; use the
                    // indexer to replace a value.
                    cache.Add(key, value);
                }    
            }
        }
        
        public bool Remove(string key)
        {
            bool removeResult;
            lock (cacheLock)
            {
                // Returns false, without error, when the key is absent.
                removeResult = cache.Remove(key);
            }
            return removeResult;
        }
        
        public void Clear()
        {
            lock (cacheLock)
            {
                cache.Clear();
            }
        }
        
        public bool ContainsKey(string key)
        {
            bool containsKeyResult;
            lock (cacheLock)
            {
                containsKeyResult = cache.ContainsKey(key);
            }
            return containsKeyResult;
        }
        
        public object this[string key]
        {
            get
            {
                object indexValue;
                lock (cacheLock)
                {
                    // Throws KeyNotFoundException for a missing key; GetAs returns null instead.
                    indexValue = cache[key];
                }
                return indexValue;
            }
            set
            {
                // Assigning null is ignored, so it neither stores null nor removes an existing
                // entry.
                if (value != null)
                {
                    lock (cacheLock)
                    {
                        cache[key] = value;
                    }
                }
            }
        }
        
        public T GetAs<T>(string key) where T : class
        {
            T returnValue;
            lock (cacheLock)
            {
                // A missing key and a stored object of another type both give null, because the as
                // cast yields null on a type mismatch.
                if (cache.ContainsKey(key))
                {
                    returnValue = cache[key] as T;
                }
                else
                {
                    returnValue = default(T);
                }
            }
            return returnValue;
        }

        public bool IsResetingCache
        {
            get
            {
                bool resetingCacheResult;
                lock (resetingCacheLock)
                {
                    // Keyed by the calling Thread, so each thread sees only the flag it set
                    // itself.
                    if (this.resetingCache.ContainsKey(Thread.CurrentThread) == true)
                    {
                        resetingCacheResult = resetingCache[Thread.CurrentThread];
                    }
                    else
                    {
                        resetingCacheResult = false;
                    }
                }
                return resetingCacheResult;
            }
            set
            {
                lock (resetingCacheLock)
                {
                    resetingCache[Thread.CurrentThread] = value;
                }
            }
        }
    }
}
