// Stand-in for NativeWifi.WlanClient, the Managed Wifi API over Windows' wlanapi.dll, which does not exist here.
// It holds the members that LORRILIA's InternetConnectionData calls. The interfaces are this machine's wireless
// network interfaces, as the kernel lists them in sysfs: each <if> under LORRILIA_SYSFS_NET (default
// /sys/class/net) having a "wireless" or "phy80211" entry, so a machine without Wi-Fi has none.
// InterfaceGuid: a Linux interface has no GUID, so it is the MD5 of the interface name; InterfaceDescription:
// the interface name. Radio state: one PHY, whose hardware/software states are Off when the rfkill switch of
// the interface's PHY (<if>/phy80211/rfkill*/hard, soft) reads 1, and On otherwise.
// CurrentConnection: sysfs does not tell the network's name nor its security, so they are empty and false.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NativeWifi
{
    public class WlanClient
    {
        public WlanClient()
        {
            string root = Environment.GetEnvironmentVariable("LORRILIA_SYSFS_NET");
            if (string.IsNullOrEmpty(root))
            {
                root = "/sys/class/net";
            }

            Interfaces = (Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0])
                .Where(d => Directory.Exists(Path.Combine(d, "wireless")) || Directory.Exists(Path.Combine(d, "phy80211")))
                .OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new WlanInterface(d))
                .ToArray();
        }

        public WlanInterface[] Interfaces { get; }

        public class WlanInterface
        {
            private readonly string folder;

            internal WlanInterface(string folder)
            {
                this.folder = folder;
                InterfaceDescription = Path.GetFileName(folder);
                using (MD5 md5 = MD5.Create())
                {
                    InterfaceGuid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(InterfaceDescription)));
                }
            }

            public enum Dot11RadioState
            {
                On = 1,
                Off = 2
            }

            public Guid InterfaceGuid { get; }

            public string InterfaceDescription { get; }

            public WlanConnectionAttributes CurrentConnection
            {
                get { return new WlanConnectionAttributes { profileName = string.Empty }; }
            }

            public WlanRadioState RadioState
            {
                get
                {
                    string[] switches = Directory.Exists(Path.Combine(folder, "phy80211"))
                        ? Directory.GetDirectories(Path.Combine(folder, "phy80211"), "rfkill*")
                        : new string[0];
                    WlanPhyRadioState phy = new WlanPhyRadioState
                    {
                        dot11HardwareRadioState = switches.Any(s => Read(Path.Combine(s, "hard")) == "1") ? Dot11RadioState.Off : Dot11RadioState.On,
                        dot11SoftwareRadioState = switches.Any(s => Read(Path.Combine(s, "soft")) == "1") ? Dot11RadioState.Off : Dot11RadioState.On
                    };
                    return new WlanRadioState { PhyRadioState = new[] { phy } };
                }
            }

            private static string Read(string file)
            {
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }

            public struct WlanConnectionAttributes
            {
                public string profileName;
                public WlanSecurityAttributes wlanSecurityAttributes;
            }

            public struct WlanSecurityAttributes
            {
                public bool securityEnabled;
            }

            public struct WlanRadioState
            {
                public WlanPhyRadioState[] PhyRadioState;
            }

            public struct WlanPhyRadioState
            {
                public Dot11RadioState dot11HardwareRadioState;
                public Dot11RadioState dot11SoftwareRadioState;
            }
        }
    }
}
