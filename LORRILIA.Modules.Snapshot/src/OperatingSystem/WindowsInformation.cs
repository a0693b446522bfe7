using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Windows;

namespace LORRILIA.Modules.Snapshot.OperatingSystem
{
    /// <summary>
    /// The operating system from WMI: Win32_OperatingSystem; its updates (Win32_QuickFixEngineering: how many, and the
    /// last one installed) and its restore points (root\default SystemRestore: how many, and the last one made).
    /// </summary>
    internal class WindowsInformation
    {
        public static List<Dictionary<string, string>> GetOperatingSystems()
        {
            return new WMI("Win32_OperatingSystem").Query(new[] { "Caption", "Version", "OSArchitecture" })
                .Select(os => new Dictionary<string, string>
                {
                    { "Name", Util.GetValue(os["Caption"]) },
                    { "Version", Util.GetValue(os["Version"]) },
                    { "Architecture", Util.GetValue(os["OSArchitecture"]) }
                }).ToList();
        }

        public static Dictionary<string, string> GetWindowsUpdate()
        {
            List<Dictionary<string, object>> updates = new WMI("Win32_QuickFixEngineering").Query(new[] { "HotFixID", "InstalledOn" });
            Dictionary<string, object> last = updates.OrderBy(u => Util.ConvertToDateDefaultCulture(Util.GetValue(u["InstalledOn"]))).LastOrDefault();
            return new Dictionary<string, string>
            {
                { "InstalledUpdates", updates.Count.ToString() },
                { "LastUpdate", last == null ? string.Empty : Util.GetValue(last["HotFixID"]) + " " + Util.GetValue(last["InstalledOn"]) }
            };
        }

        // Windows Server has no System Restore: no restore points then.
        public static Dictionary<string, string> GetSystemRestorePoints()
        {
            List<ManagementObject> points = ErrorHandler.getInstance().TryExecute(() =>
                new ManagementObjectSearcher(@"root\default", "SELECT * FROM SystemRestore").Get().Cast<ManagementObject>()
                    .OrderBy(p => Convert.ToInt64(p["SequenceNumber"], CultureInfo.InvariantCulture)).ToList(), new List<ManagementObject>());
            ManagementObject last = points.LastOrDefault();
            return new Dictionary<string, string>
            {
                { "RestorePoints", points.Count.ToString() },
                { "LastRestorePoint", last == null ? string.Empty : Util.GetValue(last["Description"]) + " " + Util.GetValue(last["CreationTime"]) }
            };
        }
    }
}
