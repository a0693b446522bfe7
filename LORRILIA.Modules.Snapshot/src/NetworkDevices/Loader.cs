using System.Collections.Generic;
using System.Linq;

namespace LORRILIA.Modules.Snapshot.NetworkDevices
{
    internal class Loader
    {
        private readonly InterfaceConnections connections;

        /// <param name="connections">where the adapters are read; null: this machine's</param>
        public Loader(InterfaceConnections connections)
        {
            this.connections = connections ?? new InterfaceConnections();
        }

        public void LoadInformation(List<SnapshotDeviceInfo> networkCards, bool isBaseValue = false)
        {
            IEnumerable<InternetConnection> adapters = connections.GetInternetConnections().Concat(connections.GetBluetoothConnections())
                .Where(d => !string.IsNullOrEmpty(d.DeviceName) && !string.IsNullOrEmpty(d.DriverProvider) && !string.IsNullOrEmpty(d.DriverVersion));
            foreach (InternetConnection adapter in adapters)
            {
                networkCards.Set("SystemInfoNetworkCard", adapter.DeviceName, isBaseValue,
                    "Snapshot_Networkcard_Name", adapter.DeviceName,
                    "Snapshot_Networkcard_DriverProvider", adapter.DriverProvider,
                    "Snapshot_Networkcard_DriverVersion", adapter.DriverVersion);
            }
        }

        public enum NetConnectionStatus
        {
            Disconnected = 0,
            Connecting = 1,
            Connected = 2,
            Disconnecting = 3,
            HardwareNotPresent = 4,
            HardwareDisabled = 5,
            HardwareMalfunction = 6,
            MediaDisconnected = 7,
            Authenticating = 8,
            AuthenticationSucceeded = 9,
            AuthenticationFailed = 10,
            InvalidAddress = 11,
            CredentialsRequired = 12
        }
    }
}
