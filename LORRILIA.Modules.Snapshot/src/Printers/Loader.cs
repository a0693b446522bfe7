using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.Printers
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> printers, bool isBaseValue = false)
        {
            printers.Load("Printer", Printers.GetPrinters(), row => row["Path"], isBaseValue);
        }
    }
}
