using System.Collections.Generic;
using System.Linq;

namespace LORRILIA.Modules.Snapshot.StartupPrograms
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> startupPrograms, bool isBaseValue = false)
        {
            foreach (Dictionary<string, string> item in StartupPrograms.GetStartupProgramsFromRegistry().OrderBy(s => s["Caption"]))
            {
                startupPrograms.Set("SystemInfoStartupPrograms", item["Command"], isBaseValue,
                    "Snapshot_StartupPrograms_Name", item["Caption"],
                    "Snapshot_StartupPrograms_Path", item["Command"]);
            }
        }
    }
}
