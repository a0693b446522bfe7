/*
 * Holds a memory array's maximum capacity and device count, both as strings.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    class PhysicalMemoryArrayInfo
    {
        public string MaxCapacity { get; set; }
        public string MemoryDevices { get; set; }
    }
}
