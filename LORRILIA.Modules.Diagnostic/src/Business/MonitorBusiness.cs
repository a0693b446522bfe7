using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Abstract business class for System Information Monitors
    /// </summary>
    abstract class MonitorBusiness<T> where T : class
    {
        protected IDataFactory DataFactory { get; private set; }

        protected MonitorBusiness(IDataFactory dataFactory)
        {
            DataFactory = dataFactory;
        }

        public void ResetCache()
        {
            Logger.getInstance().info("Reseting cache for " + GetType().Name);
            CacheManager.Current.Remove(GenerateCacheKey());
        }

        public T GetInformation(bool resetCache)
        {
            CacheManager.Current.IsResetingCache = resetCache;

            string GetInformationCacheKey = GenerateCacheKey();
            T CachedInformation = null;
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
                    CachedInformation = CacheManager.Current.GetAs<T>(GetInformationCacheKey);
                }

                if (CachedInformation == null)
                {
                    Logger.getInstance().info("No cache information for " + GetType().Name + " trying to get from json file for debugging");
                    CachedInformation = TryGetFromJsonFile();
                    if (CachedInformation == null)
                    {
                        Logger.getInstance().info("No json file for " + GetType().Name + " calling GetInfo");
                        CachedInformation = GetInfo();
                    }
                    CacheManager.Current[GetInformationCacheKey] = CachedInformation;
                }

                Logger.getInstance().info("Unlocking " + GetType().Name);

                return CachedInformation;
            }
        }

        protected abstract object GetMyLock();

        protected abstract T GetInfo();
        
        protected void UpdateCacheProperty(Action<T> action)
        {
            string CacheKey = GenerateCacheKey();
            T CachedInformation = CacheManager.Current.GetAs<T>(CacheKey);
            if (CachedInformation != null)
            {
                action(CachedInformation);
            }
        }

        public T GetInformation()
        {
            bool resetCache = false;
            if (Assembly.GetCallingAssembly() == Assembly.GetExecutingAssembly())
            {
                resetCache = CacheManager.Current.IsResetingCache;
            }
            return GetInformation(resetCache);
        }

        private string GenerateCacheKey()
        {
            return GetType().FullName; 
        }

        private T TryGetFromJsonFile()
        {
            T ret = default(T);
            string fileFolder = DebugMonitorBusiness.GetBusinessMockPath(DataFactory);
            if (!string.IsNullOrEmpty(fileFolder))
            {
                string filePath = Path.Combine(fileFolder, GetType().Name + ".json");
                if (File.Exists(filePath))
                {
                    try
                    {
                        using (FileStream filestream = File.Open(filePath, FileMode.Open))
                        {
                            StreamReader streamReader = new StreamReader(filestream);
                            string jsonText = streamReader.ReadToEnd();
                            ret = JsonHelper.FromJson<T>(jsonText);
                        }
                    }
                    catch(Exception ex)
                    {
                        ErrorHandler.getInstance().Handle(ex);
                        ret = default(T);
                    }
                }
                else
                {
                    Logger.getInstance().info("Business mock file for", GetType().Name, "does not exist:", filePath);
                }
            }

            return ret;
        }
    }

    abstract class MonitorAPIBusiness<T> : MonitorBusiness<T> where T : class
    {
        protected MonitorAPIBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
        }

        public abstract CustomFlags GetFlag();

        public virtual bool IsValid()
        {
            return LargeEnterpriseBusiness.IsCustomFlagEnabled(GetFlag());
        }
    }

    abstract class MonitorAlertBusiness<T> : MonitorAPIBusiness<T>, IAlertBusiness where T : class
    {
        protected MonitorAlertBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
        }

        public abstract LORRILIA.Core.Alerts.Alert GetMainAlert(List<LORRILIA.Core.Alerts.Alert> alerts, T result);

        public virtual bool IsValid()
        {
            return LargeEnterpriseBusiness.IsCustomFlagEnabled(GetFlag());
        }

        public virtual LORRILIA.Core.Alerts.Alert GetMainAlert(List<LORRILIA.Core.Alerts.Alert> alerts)
        {
            T info = this.GetInformation();
            return GetMainAlert(alerts, info);
        }
    }
}
