using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface ILargeEnterpriseData : IData
    {
        string GetRegValue(bool isPolicy, string path, string flagName);

        long GetCustomFlags(LargeEnterpriseInfo info, ref bool hasLERegistry);

        CustomMenuInfo GetCustomMenuInfo(string customFolderPath);

        string ReadFlag(string flagName, out bool isPolicy);

        string GetApplicationName();
    }
}
