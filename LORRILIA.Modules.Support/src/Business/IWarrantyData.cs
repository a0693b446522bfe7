/*
 * Contract for warranty data: fetch a WarrantyInfo from the server, test for a cached copy, cache
 * a warranty, or save one on settings.
 */
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.Business
{
    interface IWarrantyData : IData
    {
        LORRILIA.Modules.Support.Entity.WarrantyInfo GetWarrantyFromEvritraServer();
        bool HasCachedWarranty();
        void CacheWarrantyData(LORRILIA.Modules.Support.Entity.WarrantyInfo warranty);
        void SaveOnSettings(LORRILIA.Modules.Support.Entity.WarrantyInfo warranty);
    }
}
