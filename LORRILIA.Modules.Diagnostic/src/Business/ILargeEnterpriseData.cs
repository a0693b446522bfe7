/*
 * Data source for enterprise settings. It reads registry values as policy or non-policy, combines
 * custom flags into a long and reads custom menu info from a folder path.
 */
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface ILargeEnterpriseData : IData
    {
        string GetRegValue(bool isPolicy, string path, string flagName);

        /// <summary>
        /// hasLERegistry is passed by ref, so the callee can report whether the registry was
        /// present as well as returning the flags value.
        /// </summary>
        long GetCustomFlags(LargeEnterpriseInfo info, ref bool hasLERegistry);

        CustomMenuInfo GetCustomMenuInfo(string customFolderPath);

        /// <summary>
        /// The out parameter tells the caller whether the flag came from the policy location.
        /// </summary>
        string ReadFlag(string flagName, out bool isPolicy);

        string GetApplicationName();
    }
}
