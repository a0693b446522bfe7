using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.Keyboards
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> keyboards, bool isBaseValue = false)
        {
            keyboards.Load("Keyboard", Keyboard.GetKeyboards(), row => row["DeviceId"], isBaseValue);
        }
    }
}
