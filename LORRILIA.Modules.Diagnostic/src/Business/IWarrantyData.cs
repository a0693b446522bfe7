/*
 * Data source for warranty: it fetches from the server, checks for a cached copy, caches a result
 * and stores it in settings.
 */
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IWarrantyData : IData
    {
        WarrantyInfo GetWarrantyFromEvritraServer();
        bool HasCachedWarranty();
        void CacheWarrantyData(WarrantyInfo warranty);
        void SaveOnSettings(WarrantyInfo warranty);
    }
}
