using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface IWarrantyData : IData
    {
        WarrantyInfo GetWarrantyFromEvritraServer();
        bool HasCachedWarranty();
        void CacheWarrantyData(WarrantyInfo warranty);
        void SaveOnSettings(WarrantyInfo warranty);
    }
}
