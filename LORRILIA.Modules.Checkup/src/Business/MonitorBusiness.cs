/*
 * Provides the cached lookup shared by the monitor classes. GetInformation returns the value that
 * CacheManager stores under the subclass's full type name. When no value is stored, it fills the
 * entry from a JSON file in the debug mock folder, or otherwise from the subclass's GetInfo.
 * Subclasses supply GetInfo and a lock object, and the lock serialises lookups for that type. A
 * reset flag on CacheManager.Current lets a reset started on one monitor carry into the nested
 * monitors it calls.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity.Attribute;
using System;
using System.IO;
using System.Reflection;

namespace LORRILIA.Modules.Checkup.Business
{
    abstract class MonitorBusiness<T> where T : class
    {
        protected IDataFactory DataFactory { get; private set; }

        protected MonitorBusiness(IDataFactory dataFactory)
        {
            DataFactory = dataFactory;
        }

        protected abstract object GetMyLock();
        protected abstract T GetInfo();

        public void ResetCache()
        {
            Logger.getInstance().info("Reseting cache for " + GetType().Name);

            CacheManager.Current.Remove(GenerateCacheKey());
        }

        [CanExecuteAttribute]
        public T GetInformation(bool resetCache)
        {
            bool wasResetingCache = CacheManager.Current.IsResetingCache;
            CacheManager.Current.IsResetingCache = resetCache;

            string cacheKey = GenerateCacheKey();

            T info = default(T);

            try
            {
                Logger.getInstance().info("Requesting lock of " + GetType().Name);

                lock (GetMyLock())
                {
                    Logger.getInstance().info("Acquired lock of " + GetType().Name);

                    if (resetCache)
                    {
                        ResetCache();
                    }
                    else
                    {
                        info = CacheManager.Current.GetAs<T>(cacheKey);
                    }

                    if (info == null)
                    {
                        Logger.getInstance().info("No cache information for " + GetType().Name + " trying to get from json file for debugging");

                        info = TryGetFromJsonFile();

                        if (info == null)
                        {
                            Logger.getInstance().info("No json file for " + GetType().Name + " calling GetInfo");

                            info = GetInfo();
                        }

                        CacheManager.Current[cacheKey] = info;
                    }

                    Logger.getInstance().info("Unlocking " + GetType().Name);
                }
            }
            finally
            {
                CacheManager.Current.IsResetingCache = wasResetingCache;
            }

            return info;
        }

        /// <summary>
        /// Changes the cached object in place when one exists. When the entry is absent nothing
        /// happens, and the change is lost once GetInfo later builds the value.
        /// </summary>
        protected void UpdateCacheProperty(Action<T> action)
        {
            string cacheKey = GenerateCacheKey();

            var info = CacheManager.Current.GetAs<T>(cacheKey);
            if (info != null) action(info);
        }

        /// <summary>
        /// Callers outside this assembly never trigger a reset. Calls from inside inherit the
        /// current reset flag, which is how a reset on an outer monitor reaches the inner ones.
        /// </summary>
        public T GetInformation()
        {
            bool resetCache = false;
            if (System.Reflection.Assembly.GetCallingAssembly() == Assembly.GetExecutingAssembly())
            {
                resetCache = CacheManager.Current.IsResetingCache;
            }

            return GetInformation(resetCache);
        }

        /// <summary>
        /// The key is the runtime type, so every instance of one subclass shares a single entry.
        /// </summary>
        private string GenerateCacheKey()
        {
            return GetType().FullName;
        }

        /// <summary>
        /// Looks for a file named after the type, for example FPSMBiosMonitorBusiness.json in the
        /// mock folder. It returns null when no folder is set, the file is missing or parsing
        /// fails, which sends GetInformation on to GetInfo.
        /// </summary>
        private T TryGetFromJsonFile()
        {
            T cachedValue = null;

            string businessMockPath = DebugMonitorBusiness.GetBusinessMockPath(DataFactory);
            if (!string.IsNullOrEmpty(businessMockPath))
            {
                string filepath = Path.Combine(businessMockPath, GetType().Name + ".json");

                if (File.Exists(filepath))
                {
                    try
                    {
                        using (FileStream fStream = File.Open(filepath, FileMode.Open))
                        {
                            StreamReader jsonFile = new StreamReader(fStream);
                            string value = jsonFile.ReadToEnd();

                            cachedValue = JsonHelper.FromJson<T>(value);
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.getInstance().Handle(e);

                        cachedValue = null;
                    }
                }
                else
                {
                    Logger.getInstance().info("Business mock file for", GetType().Name, "does not exist:", filepath);
                }
            }

            return cachedValue;
        }
    }
}
