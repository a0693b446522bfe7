/*
 * Keeps one process-wide store of objects by string key, plus a true/false flag kept separately
 * for each thread. Callers reach the single instance through Current. Every read and write of the
 * store goes through one lock, and the per-thread flags go through a second lock, so the two never
 * block each other. Null values are dropped by both Add and the indexer setter, so a stored entry
 * is never null.
 */
using System.Collections.Generic;
using System.Web;
using System.Threading;

namespace LORRILIA.Modules.SystemInformation.Business
{
    sealed class CacheManager
    {
        /// <summary>
        /// Built eagerly when the class is first used, and the private constructor keeps this the
        /// only instance.
        /// </summary>
        static readonly CacheManager instance=new CacheManager();
        private CacheManager()
        {
            cache = new Dictionary<string, object>();
            resetingCache = new Dictionary<Thread, bool>();
        }

        public static CacheManager Current
        {
            get
            {
                return instance;
            }
        }

        private static object cacheLock = new object();
        private volatile Dictionary<string,object> cache;

        public void Add(string key, object value)
        {
            if (value == null)
                return;
            lock (cacheLock)
            {
                // Dictionary.Add throws ArgumentException when the key is already present, so use
                // the indexer setter to overwrite an entry.
                cache.Add(key, value); 
            }
        }

        public bool Remove(string key)
        {
            bool result;
            lock (cacheLock)
            {
                result = cache.Remove(key);
            }

            return result;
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
            bool result;
            lock (cacheLock)
            {
                result = cache.ContainsKey(key);
            }

            return result;
        }

        public object this[string key]
        {
            get
            {
                object result;
                lock (cacheLock)
                {
                    // Throws KeyNotFoundException for a missing key, while GetAs returns null
                    // instead.
                    result = cache[key];
                }
                return result;
            }
            set
            {
                // Assigning null leaves any existing entry untouched rather than removing it, so
                // call Remove to delete an entry.
                if (value == null)
                    return;
                lock (cacheLock)
                {
                    cache[key] = value;
                }
            }
        }
       
        /// <summary>
        /// Returns null both when the key is absent and when the stored object is not a T, for
        /// example a string stored under a key that is read with GetAs&lt;List&lt;int&gt;&gt;.
        /// </summary>
        public T GetAs<T>(string key) where T : class
        {
            T result;
            lock (cacheLock)
            {
                if (cache.ContainsKey(key))
                {
                    result = cache[key] as T;
                }
                else
                {
                    result = default(T);
                }
            }

            return result;
        }

        private static object resetingCacheLock = new object();
        /// <summary>
        /// Keyed by Thread object, so each thread sees only its own flag, and a thread that never
        /// set it reads false.
        /// </summary>
        private volatile Dictionary<Thread, bool> resetingCache;

        public bool IsResetingCache
        {
            get
            {
                bool result;
                lock (resetingCacheLock)
                {
                    if (resetingCache.ContainsKey(Thread.CurrentThread))
                    {
                        result = resetingCache[Thread.CurrentThread];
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
                lock (resetingCacheLock)
                {
                    resetingCache[Thread.CurrentThread] = value;
                }
            }
        }
    }
}
