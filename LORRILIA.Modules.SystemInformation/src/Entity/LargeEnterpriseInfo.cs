/*
 * Holds two 64-bit numbers, customFlags and policies, together with an application title string
 * and a CustomMenuInfo menu.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{

    internal class LargeEnterpriseInfo
    {
        public long customFlags { get; set; }
        public long policies { get; set; }
        public string ApplicationTitle { get; set; }
        public CustomMenuInfo customMenu { get; set; }
    }
}
