/*
 * Both the maximum capacity and the device count are strings here, so callers must parse them
 * before doing any arithmetic.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class PhysicalMemoryArrayInfo
    {
        public string MaxCapacity { get; set; }
        public string MemoryDevices { get; set; }
    }
}
