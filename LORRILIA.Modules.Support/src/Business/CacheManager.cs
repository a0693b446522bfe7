/*
 * Process-wide store for monitor results, keyed by string, plus a per-thread flag that tells
 * nested monitor calls to skip cached data. The single instance is reached through Current. Every
 * cache access takes cacheLock and every flag access takes resetingCacheLock, so the two are
 * guarded separately. Null values are never written, because Add and the indexer setter skip them,
 * so a null from GetAs can be treated as a miss.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core;
using System.Threading;

namespace LORRILIA.Modules.Support.Business
{
    /// <summary>
    /// Manage the cache of monitors.
    /// (It's thread safe)
    /// </summary>
    internal sealed class CacheManager
    {
        // Lazy Singleton pattern http://msdn.microsoft.com/en-us/library/ff650849.aspx.
        private static readonly CacheManager instance = new CacheManager();
        private volatile Dictionary<string, object> cache; // Access the cache through singleton class. 
        private static object cacheLock = new object();
        /// <summary>
        /// Maps each thread to its own reset flag, so one thread asking for fresh data does not
        /// make other threads reread.
        /// </summary>
        private volatile Dictionary<Thread, bool> resetingCache;
        private static object resetingCacheLock = new object();

        // Explicit static contructor to tell C# compiler not to mark type as BeforeFieldInit.
        static CacheManager() {
        }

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

        /// <summary>
        /// Add an obj to the cache.
        /// </summary>
        public void Add( string key, object value )
        {
            if ( value != null )
            {
                lock ( cacheLock )
                {
                    // Dictionary.Add throws ArgumentException when the key already exists; the
                    // indexer setter overwrites instead.
                    cache.Add( key, value );
                }
            }
        }

        /// <summary>
        /// Remove an obj from the cache.
        /// </summary>
        public bool Remove( string key )
        {
            lock ( cacheLock )
            {
                return cache.Remove( key );
            }
        }

        /// <summary>
        /// Clear the cache.
        /// </summary>
        public void Clear()
        {
            lock ( cacheLock )
            {
                cache.Clear();
            }
        }

        /// <summary>
        /// Check if it contains a key.
        /// </summary>
        public bool ContainsKey( string key )
        {
            lock ( cacheLock )
            {
                return cache.ContainsKey( key );
            }
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock ( cacheLock )
                {
                    // Throws KeyNotFoundException for a missing key; GetAs returns null in that
                    // case.
                    return cache[key];
                }
            }
            set
            {
                if ( value != null )
                {
                    lock ( cacheLock )
                    {
                        // Assigning null is ignored, so an existing entry stays in place rather
                        // than being cleared.
                        cache[key] = value;
                    }
                }
            }
        }

        public T GetAs<T>( string key ) where T : class
        {
            lock ( cacheLock )
            {
                if ( cache.ContainsKey( key ) )
                {
                    // The as cast gives null when the stored object is not a T, so a type mismatch
                    // reads as a cache miss.
                    return cache[key] as T;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsResetingCache
        {
            get
            {
                lock ( resetingCacheLock )
                {
                    // A thread that never set the flag reads false.
                    if ( resetingCache.ContainsKey( Thread.CurrentThread ) )
                    {
                        return resetingCache[Thread.CurrentThread];
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            set
            {
                lock ( resetingCacheLock )
                {
                    // Each call overwrites only the calling thread's entry; other threads' entries
                    // are untouched.
                    resetingCache[Thread.CurrentThread] = value;
                }
            }
        }
    }
}
