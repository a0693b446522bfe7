/*
 * Maps an alert category type string to the identifier of the screen that handles it, using an
 * exact, case-sensitive match.
 */
namespace LORRILIA.Core.Helper
{
    public static class AlertCategoryTypeToModule
    {
        /// <summary>
        /// Twelve types are known; for example, "HDFreeSpace" gives "hardDriveScreen". Any other
        /// value, including null, falls through to the default and yields null, so callers must
        /// handle a null module.
        /// </summary>
        public static string GetModule(string type)
        {
            switch (type)
            {
                case "BackupPerformance":
                    return "backupScreen";
                case "BatteryPerformance":
                    return "batteryScreen";
                case "DeviceManager":
                    return "deviceManagerScreen";
                case "FirewallPerformance":
                    return "firewallScreen";
                case "HDFreeSpace":
                    return "hardDriveScreen";
                case "DiagnosticPerformance":
                    return "hardwareCheckScreen";
                case "MemoryPerformance":
                    return "memoryScreen";
                case "ProductRegistrationPerformance":
                    return "productRegistrationScreen";
                case "SoftwareUpdatePerformance":
                    return "latestUpdatesScreen";
                case "VirusProtectionPerformance":
                    return "virusScreen";
                case "WarrantyPerformance":
                    return "warrantyScreen";
                case "PredictivePerformance":
                    return "predictiveScreen";
                default:
                    return null;
            }
        }
    }
}
