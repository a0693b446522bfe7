// Stand-in for the maker's fp_smbios.exe, which prints the machine's SMBIOS data as "Key:::Value" lines
// (ChassisTypes, MachineType, Manufacturer, MTM, SN, MaxMemoryCapacity in KB, then per memory device a
// "MemoryDevice" line followed by its DeviceLocator, BankLocator, FormFactor, MemoryType, MemorySpeed,
// MemoryManufacturer, MemorySerialNumber, MemorySize lines), as Core's SmbiosInfo and the modules'
// FPSMBiosMonitorBusiness parse them.
// It reads this machine's SMBIOS data from the kernel: /sys/class/dmi/id/* for the system and chassis,
// the raw table /sys/firmware/dmi/tables/DMI (readable by root) for memory arrays (type 16) and devices (type 17).
// When the environment variable LORRILIA_SMBIOS_DATA names a file, it prints that file's "Key:::Value" lines instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FpSmbios
{
    internal static class Program
    {
        private const string DMI_ID_PATH = "/sys/class/dmi/id";
        private const string DMI_TABLE_PATH = "/sys/firmware/dmi/tables/DMI";

        // SMBIOS spec names: system enclosure type (type 3), memory device form factor and type (type 17).
        private static readonly string[] CHASSIS_TYPES = { null, "Other", "Unknown", "Desktop", "Low Profile Desktop", "Pizza Box", "Mini Tower", "Tower", "Portable", "Laptop", "Notebook", "Hand Held", "Docking Station", "All in One", "Sub Notebook", "Space-saving", "Lunch Box", "Main Server Chassis", "Expansion Chassis", "SubChassis", "Bus Expansion Chassis", "Peripheral Chassis", "RAID Chassis", "Rack Mount Chassis", "Sealed-case PC", "Multi-system chassis", "Compact PCI", "Advanced TCA", "Blade", "Blade Enclosure", "Tablet", "Convertible", "Detachable", "IoT Gateway", "Embedded PC", "Mini PC", "Stick PC" };
        private static readonly string[] FORM_FACTORS = { null, "Other", "Unknown", "SIMM", "SIP", "Chip", "DIP", "ZIP", "Proprietary Card", "DIMM", "TSOP", "Row of chips", "RIMM", "SODIMM", "SRIMM", "FB-DIMM", "Die" };
        private static readonly string[] MEMORY_TYPES = { null, "Other", "Unknown", "DRAM", "EDRAM", "VRAM", "SRAM", "RAM", "ROM", "FLASH", "EEPROM", "FEPROM", "EPROM", "CDRAM", "3DRAM", "SDRAM", "SGRAM", "RDRAM", "DDR", "DDR2", "DDR2 FB-DIMM", null, null, null, "DDR3", "FBD2", "DDR4", "LPDDR", "LPDDR2", "LPDDR3", "LPDDR4", "Logical non-volatile device", "HBM", "HBM2", "DDR5", "LPDDR5", "HBM3" };

        private static int Main(string[] args)
        {
            string dataFile = Environment.GetEnvironmentVariable("LORRILIA_SMBIOS_DATA");
            if (!string.IsNullOrEmpty(dataFile))
            {
                foreach (string line in File.ReadAllLines(dataFile))
                {
                    if (line.Trim().Length > 0)
                    {
                        Console.WriteLine(line.Trim());
                    }
                }
                return 0;
            }
            if (!Directory.Exists(DMI_ID_PATH))
            {
                Console.Error.WriteLine("No SMBIOS data: " + DMI_ID_PATH + " is missing and LORRILIA_SMBIOS_DATA is not set.");
                return 1;
            }

            string chassis = ReadDmiId("chassis_type");
            int chassisType;
            Print("ChassisTypes", int.TryParse(chassis, out chassisType) ? Name(CHASSIS_TYPES, chassisType & 0x7F) : null);
            string family = ReadDmiId("product_family");
            Print("MachineType", family == null ? null : family.Split(' ')[0]);
            Print("Manufacturer", ReadDmiId("sys_vendor"));
            Print("MTM", ReadDmiId("product_name"));
            Print("SN", ReadDmiId("product_serial"));
            if (File.Exists(DMI_TABLE_PATH))
            {
                PrintMemory(File.ReadAllBytes(DMI_TABLE_PATH));
            }
            return 0;
        }

        private static void PrintMemory(byte[] table)
        {
            long maxCapacityKB = 0;
            var devices = new List<string[]>();
            int offset = 0;
            while (offset + 4 <= table.Length && table[offset] != 127)
            {
                int type = table[offset];
                int length = table[offset + 1];
                // The formatted area is followed by its strings, each ending in a NUL, and one more NUL.
                int end = offset + length;
                while (end + 1 < table.Length && (table[end] != 0 || table[end + 1] != 0))
                {
                    end++;
                }
                string[] strings = Encoding.ASCII.GetString(table, offset + length, end - offset - length).Split('\0');
                // Type 16, Physical Memory Array used as system memory: Maximum Capacity in KB, or Extended Maximum Capacity in bytes.
                if (type == 16 && length >= 0x0F && table[offset + 5] == 3)
                {
                    long capacity = BitConverter.ToUInt32(table, offset + 7);
                    if (capacity == 0x80000000 && length >= 0x17)
                    {
                        capacity = (long)(BitConverter.ToUInt64(table, offset + 0x0F) >> 10);
                    }
                    maxCapacityKB += capacity;
                }
                // Type 17, Memory Device.
                if (type == 17 && length >= 0x15)
                {
                    int size = BitConverter.ToUInt16(table, offset + 0x0C);
                    string memorySize = null;
                    if (size == 0x7FFF && length >= 0x20)
                    {
                        memorySize = BitConverter.ToUInt32(table, offset + 0x1C) + "MB";
                    }
                    else if (size != 0xFFFF)
                    {
                        memorySize = (size & 0x8000) != 0 ? (size & 0x7FFF) + "KB" : size + "MB";
                    }
                    devices.Add(new string[]
                    {
                        Str(strings, table[offset + 0x10]),
                        Str(strings, table[offset + 0x11]),
                        Name(FORM_FACTORS, table[offset + 0x0E]),
                        Name(MEMORY_TYPES, table[offset + 0x12]),
                        length >= 0x17 ? BitConverter.ToUInt16(table, offset + 0x15).ToString() : null,
                        length >= 0x18 ? Str(strings, table[offset + 0x17]) : null,
                        length >= 0x19 ? Str(strings, table[offset + 0x18]) : null,
                        memorySize
                    });
                }
                offset = end + 2;
            }

            Print("MaxMemoryCapacity", maxCapacityKB > 0 ? maxCapacityKB.ToString() : null);
            foreach (string[] device in devices)
            {
                Console.WriteLine("MemoryDevice");
                Print("DeviceLocator", device[0]);
                Print("BankLocator", device[1]);
                Print("FormFactor", device[2]);
                Print("MemoryType", device[3]);
                Print("MemorySpeed", device[4]);
                Print("MemoryManufacturer", device[5]);
                Print("MemorySerialNumber", device[6]);
                Print("MemorySize", device[7]);
            }
        }

        private static string ReadDmiId(string name)
        {
            try
            {
                return File.ReadAllText(Path.Combine(DMI_ID_PATH, name)).Trim();
            }
            catch (Exception)
            {
                // Missing, or readable by root only (product_serial).
                return null;
            }
        }

        private static string Str(string[] strings, int index)
        {
            return index > 0 && index <= strings.Length ? strings[index - 1].Trim() : null;
        }

        private static string Name(string[] names, int value)
        {
            return value < names.Length ? names[value] : null;
        }

        private static void Print(string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                Console.WriteLine(key + ":::" + value);
            }
        }
    }
}
