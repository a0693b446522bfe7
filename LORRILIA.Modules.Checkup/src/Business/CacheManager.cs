using System.Collections.Generic;
using System.Threading;

namespace LORRILIA.Modules.Checkup.Business
{
    /// <summary>
    /// Uses singleton pattern, getting a unique instance at the time. It is
    /// possible to make some cache control functions using this class.
    /// Avoiding multiple calls by storing the result of the
    /// first query and using this value multiple times.
    /// </summary>
    internal sealed class CacheManager
    { //attributes
        /// <summary>
        /// Every read and write goes through cacheLock; volatile only covers the field reference,
        /// not the dictionary contents.
        /// </summary>
        volatile Dictionary<string, object> cache;
        /// <summary>
        /// Keyed by thread, so each thread has its own reset flag, guarded by a lock separate from
        /// the cache's.
        /// </summary>
        volatile Dictionary<Thread, bool>   resetingCache;

        static readonly CacheManager instance = new CacheManager();
        static object cacheLock = new object();
        static object resetingCacheLock = new object();    

        /// <summary>
        /// Avoid the creation of many instances.
        /// </summary>
        private CacheManager() 
        {       
            cache = new Dictionary<string, object>();
            resetingCache = new Dictionary<Thread, bool>();
        }

        /// <summary>
        /// Obtains the current instance of CacheManager (Singleton)
        /// </summary>
        public static CacheManager Current 
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Inserts a value to the cache.
        /// </summary>
        /// <param name="key">Identification for the cache.</param>
        /// <param name="value">Object that will be cached.</param>
        public void Add(string key, object value)
        {
            // Null values are dropped silently; an existing key makes Dictionary.Add throw
            // ArgumentException.
            if(value != null) lock(cacheLock) cache.Add(key, value);
        }

        /// <summary>
        /// Tries to remove an object from the cache.
        /// </summary>
        /// <param name="key">Identification of the object to be removed.</param>
        /// <returns>
        /// True if the operation performed true.
        /// False otherwise.
        /// </returns>
        public bool Remove(string key)
        {
            bool result;
            lock(cacheLock) result = cache.Remove(key); return result;
        }

        /// <summary>
        /// Remove all objects from the cache.
        /// </summary>
        public void Clear()
        {
            lock(cacheLock) cache.Clear();
        }

        /// <summary>
        /// Verify if the certain key/value pair exists in the cache.
        /// </summary>
        /// <param name="key">Info that identifies the object.</param>
        /// <returns>
        /// True if exist, false otherwise.
        /// </returns>
        public bool ContainsKey(string key)
        {
            bool result;
            lock(cacheLock) result = cache.ContainsKey(key);
            return result;
        }

        /// <summary>
        /// Returns the object stored in the cache with Key "key".
        /// </summary>
        /// <param name="key">Identification of the object.</param>
        /// <returns>The object linked to the key</returns>
        public object this[string key]
        {
            // Throws KeyNotFoundException for a missing key; GetAs returns null instead.
            get { object result; lock(cacheLock) result = cache[key]; return result; }
            set
            {
                // Assigning null neither stores nor removes anything, so the previous value stays.
                if(value != null) lock(cacheLock) cache[key] = value;
            }
        }

        /// <summary>
        /// Returns the objet of the type T stored in the cache with Key "key".
        /// </summary>
        /// <typeparam name="T">The type of the object that is going to be 
        /// returned.</typeparam>
        /// <param name="key">A string that identifies the object usead.</param>
        /// <returns></returns>
        public T GetAs<T>(string key) where T : class
        {
            T result;
            // The check and the read share one lock, so a concurrent Remove cannot come between
            // them. Returns null both for a missing key and for a value that is not a T.
            lock(cacheLock)
                result = cache.ContainsKey(key) ? cache[key] as T : default(T);
            return result;
        }

        /// <summary>
        /// Indicates that the thread currently is reseting the cache.
        /// </summary>
        public bool IsResetingCache
        {
            get
            {
                // A thread that never set the flag reads false.
                bool result;
                lock(resetingCacheLock)
                     result = resetingCache.ContainsKey(Thread.CurrentThread) ?
                         resetingCache[Thread.CurrentThread] : false;
                return result;
            }
            set
            {
                lock(resetingCacheLock)
                    resetingCache[Thread.CurrentThread] = value;
            }
        }
    }
}
