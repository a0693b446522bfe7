using System.Collections.Generic;
using System.Linq;

namespace LORRILIA.Modules.Snapshot.InstalledPrograms
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> programs, bool isBaseValue = false)
        {
            foreach (SoftwareChange program in ConfHistorySoftwareChangeBusiness.GetCurrentSoftwareFromRegistry().OrderBy(s => s.Name))
            {
                programs.Set("SystemInfoInstalledPrograms", program.Name, isBaseValue,
                    "Snapshot_InstalledPrograms_Name", program.Name,
                    "Snapshot_InstalledPrograms_Publisher", program.Publisher,
                    "Snapshot_InstalledPrograms_Version", program.Version);
            }
        }
    }
}
