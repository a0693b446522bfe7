/*
 * Generic base for monitors: GetInformation returns a cached T, and only on a miss tries a debug
 * JSON mock file and then the subclass's GetInfo, storing whatever it gets. Each subclass supplies
 * the lock object and GetInfo. The cache key is the subclass's full type name, so every instance
 * of one subclass shares one entry. A reset request is stored as a per-thread flag in
 * CacheManager, and the parameterless GetInformation reads that flag, so monitors queried from
 * inside another monitor's GetInfo on the same thread are refreshed too.
 */
using System;
using System.IO;
using System.Reflection;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Support.DataInterface;

namespace LORRILIA.Modules.Support.Business
{
    /// <summary>
    /// Base of the monitors. Keeps the retrieved information in the cache.
    /// </summary>
    internal abstract class MonitorBusiness<T> where T : class
    {
        protected abstract object GetMyLock();

        protected abstract T GetInfo();

        protected IDataFactory DataFactory
        {
            get;
            private set;
        }

        protected MonitorBusiness( IDataFactory dataFactory )
        {
            DataFactory = dataFactory;
        }

        /// <summary>
        /// Remove the information of this monitor from the cache.
        /// </summary>
        public void ResetCache()
        {
            Logger.getInstance().info( "Reseting cache for " + GetType().Name );
            CacheManager.Current.Remove( GenerateCacheKey() );
        }

        public T GetInformation( bool resetCache )
        {
            // The flag stays set on this thread after the call returns, until the next
            // GetInformation(bool) call on the thread overwrites it.
            CacheManager.Current.IsResetingCache = resetCache;
            string cacheKey = GenerateCacheKey();
            T info = null;

            Logger.getInstance().info( "Requesting lock of " + GetType().Name );
            // Check, load and store all happen under the subclass lock, so a second thread asking
            // for the same monitor waits and then finds the first thread's stored result.
            lock ( GetMyLock() )
            {
                Logger.getInstance().info( "Acquired lock of " + GetType().Name );
                if ( resetCache )
                {
                    ResetCache();
                }
                else
                {
                    info = CacheManager.Current.GetAs<T>( cacheKey );
                }

                if ( info == null )
                {
                    Logger.getInstance().info( "No cache information for " + GetType().Name + " trying to get from json file for debugging" );
                    info = TryGetFromJsonFile();
                    if ( info == null )
                    {
                        Logger.getInstance().info( "No json file for " + GetType().Name + " calling GetInfo" );
                        info = GetInfo();
                    }
                    // A null result is not stored, because the CacheManager indexer skips nulls,
                    // so the next call tries again.
                    CacheManager.Current[cacheKey] = info;
                }
                Logger.getInstance().info( "Unlocking " + GetType().Name );
            }

            return info;
        }

        protected void UpdateCacheProperty( Action<T> action )
        {
            // Does nothing when no result is cached; otherwise the action edits the cached object
            // itself, which later GetInformation calls return.
            string cacheKey = GenerateCacheKey();
            T info = CacheManager.Current.GetAs<T>( cacheKey );
            if ( info != null )
            {
                action( info );
            }
        }

        public T GetInformation()
        {
            bool resetCache = false;
            // GetCallingAssembly gives the assembly of the method that called here. Callers from
            // other assemblies get cached data unless they pass true explicitly, while calls from
            // this assembly inherit the thread's flag.
            if ( Assembly.GetCallingAssembly() == Assembly.GetExecutingAssembly() )
            {
                resetCache = CacheManager.Current.IsResetingCache;
            }
            return GetInformation( resetCache );
        }

        private string GenerateCacheKey()
        {
            return GetType().FullName;
        }

        private T TryGetFromJsonFile()
        {
            T info = null;
            string mockPath = DebugMonitorBusiness.GetBusinessMockPath( DataFactory );
            if ( !string.IsNullOrEmpty( mockPath ) )
            {
                // For example, FPSMBiosMonitorBusiness looks for FPSMBiosMonitorBusiness.json in
                // the mock folder.
                string filePath = Path.Combine( mockPath, GetType().Name + ".json" );
                if ( File.Exists( filePath ) )
                {
                    try
                    {
                        using ( FileStream fileStream = File.Open( filePath, FileMode.Open ) )
                        {
                            StreamReader reader = new StreamReader( fileStream );
                            string json = reader.ReadToEnd();
                            info = JsonHelper.FromJson<T>( json );
                        }
                    }
                    catch ( Exception exception )
                    {
                        ErrorHandler.getInstance().Handle( exception );
                        info = null;
                    }
                }
                else
                {
                    Logger.getInstance().info( "Business mock file for", GetType().Name, "does not exist:", filePath );
                }
            }
            return info;
        }
    }
}
