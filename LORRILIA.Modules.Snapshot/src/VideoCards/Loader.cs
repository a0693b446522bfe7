using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.VideoCards
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> videoCards, bool isBaseValue = false)
        {
            foreach (Dictionary<string, string> properties in VideoCard.GetVideoCard())
            {
                videoCards.Set("SystemInfoVideoCard", properties["Name"] + "|" + properties["PNPDeviceID"], isBaseValue,
                    "Snapshot_Videocard_Name", properties["VideoCardName"],
                    "Snapshot_Videocard_CardMemory", properties["VideoCardMemory"],
                    "Snapshot_Videocard_DriverVersion", properties["DriverVersionOnly"],
                    "Snapshot_Videocard_Provider", properties["DriverProvider"]);
            }
        }
    }
}
