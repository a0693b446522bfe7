using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.Motherboards
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> motherboards, bool isBaseValue = false)
        {
            foreach (Dictionary<string, string> properties in Motherboard.GetMotherboard())
            {
                motherboards.Set("SystemInfoMotherboard", properties["SerialNumber"], isBaseValue,
                    "Snapshot_Motherboard_Manufacturer", properties["Manufacturer"],
                    "Snapshot_Motherboard_Version", properties["SMVersion"],
                    "Snapshot_Motherboard_Product", properties["Product"],
                    "Snapshot_Motherboard_SerialNumber", properties["SerialNumber"],
                    "Snapshot_Motherboard_BIOSVersion", properties["BIOSVersion"],
                    "Snapshot_Motherboard_BIOSReleaseDate", properties["ReleaseDate"],
                    "Snapshot_Motherboard_BIOSVendor", properties["Vendor"]);
            }
        }
    }
}
