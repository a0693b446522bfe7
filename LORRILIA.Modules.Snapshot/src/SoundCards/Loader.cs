using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.SoundCards
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> soundCards, bool isBaseValue = false)
        {
            foreach (Dictionary<string, string> item in SoundCard.GetSoundCard())
            {
                soundCards.Set("SystemInfoSoundCard", item["DeviceID"], isBaseValue,
                    "Snapshot_Soundcard_Name", item["Name"],
                    "Snapshot_Soundcard_DriverProvider", item["DriverProvider"],
                    "Snapshot_Soundcard_DriverVersion", item["DriverVersion"]);
            }
        }
    }
}
