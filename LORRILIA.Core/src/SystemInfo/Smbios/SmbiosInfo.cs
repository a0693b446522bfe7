/*
 * Runs the fp_smbios.exe tool from the application folder, captures its standard output and parses
 * it into an FPSMBiosInfo with a list of FPSMBiosMemoryDevice entries. The output is read line by
 * line: a line is either a bare MemoryDevice marker or a key and value joined by ":::", and
 * anything else is skipped. System-wide keys fill FPSMBiosInfo directly. Memory keys go to the
 * device opened by the most recent marker, so the tool's line order decides which module a value
 * belongs to.
 */
using LORRILIA.Core.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace LORRILIA.Core.SystemInfo.Smbios
{
    public sealed class SmbiosInfo
    {
        // From DMTF split FP SMBios BAT Output.
        private const string CHASSIS_TYPES = "ChassisTypes";
        private const string MACHINE_TYPE = "MachineType";
        private const string MACHINE_TYPEEXTENSION = "MachineTypeExtension";
        private const string MANUFACTURER = "Manufacturer";
        private const string MTM = "MTM";
        private const string SN = "SN";
        private const string MAX_MEMORY_CAPACITY = "MaxMemoryCapacity";
        private const string BANK_LOCATOR = "BankLocator";
        private const string FORM_FACTOR = "FormFactor";
        private const string DEVICE_LOCATOR = "DeviceLocator";
        private const string MEMORY_TYPE = "MemoryType";
        private const string MEMORY_SPEED = "MemorySpeed";
        private const string MEMORY_MANUFACTURER = "MemoryManufacturer";
        private const string MEMORY_SERIALNUMBER = "MemorySerialNumber";
        private const string MEMORY_SIZE = "MemorySize";
        private const string MEMORY_DEVICE = "MemoryDevice";

        private const string FP_SMBIOS_EXECUTABLE = "fp_smbios.exe";

        /// <summary>
        /// Each line is split on this separator at most once, so a value that itself contains ":::"
        /// stays whole; e.g. "Key:::a:::b" gives ["Key", "a:::b"].
        /// </summary>
        private readonly String[] PROPERTY_DELIMITERS = new String[] { ":::" };
        /// <summary>
        /// Only Environment.NewLine separates lines, and blank lines are dropped during the split.
        /// </summary>
        private readonly String[] RAW_DATA_DELIMITERS = new String[] { Environment.NewLine };

        /// <summary>
        /// Starts the tool with no arguments and returns its standard output; anything written to
        /// standard error is discarded.
        /// </summary>
        private String ReadSmbiosRawData()
        {
            String FP_SMBIOS_PATH = Path.Combine(PathHelper.GetLorriliaAppPath(), FP_SMBIOS_EXECUTABLE);
            String output = String.Empty;
            String errorOutput = String.Empty;
            ProcessHelper.StartAndReadOutput(FP_SMBIOS_PATH, String.Empty, out output, out errorOutput);
            return output;
        }

        /// <summary>
        /// Parses the tool output into a new FPSMBiosInfo. The returned object always has a
        /// non-null MemoryDevices list, even when nothing was parsed, and properties whose key
        /// never appears stay null.
        /// </summary>
        public FPSMBiosInfo Load()
        {
            FPSMBiosInfo smbiosInfo = new FPSMBiosInfo();
            // Tracks the device that per-module keys are written to. It stays null until the first
            // MemoryDevice marker, so memory properties printed before any marker are dropped.
            FPSMBiosMemoryDevice lastFSBiosMemoryDevice = null;
            smbiosInfo.MemoryDevices = new List<FPSMBiosMemoryDevice>();

            // Load SMBios information
            String fpSmbiosRawData = ErrorHandler.getInstance().TryExecute(() =>
            {
                return this.ReadSmbiosRawData();
            });

            // A null or empty result skips parsing, leaving only the empty device list.
            if (!String.IsNullOrEmpty(fpSmbiosRawData))
            {
                String[] splitedLines = fpSmbiosRawData.Split(RAW_DATA_DELIMITERS, StringSplitOptions.RemoveEmptyEntries);

                foreach (String line in splitedLines)
                {
                    // Because of RemoveEmptyEntries, a line such as "SN:::" yields just ["SN"]. A
                    // key with an empty value is therefore ignored like any other one-part line,
                    // unless it is the marker.
                    var linesplit = line.Split(PROPERTY_DELIMITERS, 2, StringSplitOptions.RemoveEmptyEntries);

                    // First search memory device to change current FPSMBiosMemoryDevice.

                    if (linesplit.Length == 1 && StringHelper.Equals(linesplit[0], MEMORY_DEVICE))
                    {
                        // Each marker starts a new device and appends it at once, so the device
                        // stays in the list even if no properties follow.
                        lastFSBiosMemoryDevice = new FPSMBiosMemoryDevice();
                        smbiosInfo.MemoryDevices.Add(lastFSBiosMemoryDevice);
                    }
                    else if (linesplit.Length > 1)
                    {
                        // Keys are matched exactly and case-sensitively. Unknown keys are skipped,
                        // and a repeated key overwrites the earlier value on the same target.
                        switch (linesplit[0])
                        {
                            case CHASSIS_TYPES:
                                smbiosInfo.ChassisType = linesplit[1];
                                break;
                            case MACHINE_TYPE:
                                smbiosInfo.MachineType = linesplit[1];
                                break;
                            case MACHINE_TYPEEXTENSION:
                                smbiosInfo.MachineTypeExtension = linesplit[1];
                                break;
                            case MANUFACTURER:
                                smbiosInfo.Manufacturer = linesplit[1];
                                break;
                            case MTM:
                                smbiosInfo.MTM = linesplit[1];
                                break;
                            case SN:
                                smbiosInfo.SN = linesplit[1];
                                break;
                            case MAX_MEMORY_CAPACITY:
                                Int64 maxMemoryCapacity;
                                // A value that does not parse as a 64-bit integer leaves
                                // MaxMemoryCapacity unchanged.
                                if (Int64.TryParse(linesplit[1], out maxMemoryCapacity))
                                {
                                    smbiosInfo.MaxMemoryCapacity = maxMemoryCapacity;
                                }
                                break;
                            case BANK_LOCATOR:
                                if (lastFSBiosMemoryDevice != null)
                                {
                                    lastFSBiosMemoryDevice.BankLocator = linesplit[1];
                                }
                                break;
                            case FORM_FACTOR:
                                if (lastFSBiosMemoryDevice != null)
                                {
                                    lastFSBiosMemoryDevice.FormFactor = linesplit[1];
                                }
                                break;
                            case DEVICE_LOCATOR:
                                if (lastFSBiosMemoryDevice != null)
                                {
                                    lastFSBiosMemoryDevice.DeviceLocator = linesplit[1];
                                }
                                break;
                            case MEMORY_TYPE:
                                if (lastFSBiosMemoryDevice != null)
                                {
                                    lastFSBiosMemoryDevice.MemoryType = linesplit[1];
                                }
                                break;
                            case MEMORY_SPEED:
                                int memoryDeviceSpeed;
                                // The speed is parsed before the device check; a non-numeric value
                                // leaves Speed unchanged.
                                if (Int32.TryParse(linesplit[1], out memoryDeviceSpeed))
                                {
                                    if (lastFSBiosMemoryDevice != null)
                                    {
                                        lastFSBiosMemoryDevice.Speed = memoryDeviceSpeed;
                                    }
                                }
                                break;
                            case MEMORY_MANUFACTURER:
                                if (lastFSBiosMemoryDevice != null)
                                {
                                    lastFSBiosMemoryDevice.MemoryManufacturer = linesplit[1];
                                }
                                break;
                            case MEMORY_SERIALNUMBER:
                                if (lastFSBiosMemoryDevice != null)
                                {
                                    lastFSBiosMemoryDevice.SerialNumber = linesplit[1];
                                }
                                break;
                            case MEMORY_SIZE:
                                if (lastFSBiosMemoryDevice == null)
                                {
                                    break;
                                }
                                // MB
                                Match matchMB = Regex.Match(linesplit[1], @"^(\d+)MB$");
                                // Sizes are stored in bytes. A value made only of digits followed
                                // by "MB" is shifted left by 20; e.g. "8192MB" gives 8192 << 20 =
                                // 8589934592.
                                if (matchMB.Success)
                                {
                                    long memorySize;
                                    if (long.TryParse(matchMB.Groups[1].Value, out memorySize))
                                    {
                                        lastFSBiosMemoryDevice.Size = memorySize << 20;
                                    }
                                    break; // bail out early
                                }

                                // KB
                                Match matchKB = Regex.Match(linesplit[1], @"^(\d+)KB$");
                                // A "KB" value is shifted left by 10; e.g. "512KB" gives 524288.
                                // Any other form, such as "8 GB" or "8192 MB" with a space, leaves
                                // Size unchanged.
                                if (matchKB.Success)
                                {
                                    long memorySize;
                                    if (long.TryParse(matchKB.Groups[1].Value, out memorySize))
                                    {
                                        lastFSBiosMemoryDevice.Size = memorySize << 10;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            // Returned even when parsing found nothing, so callers get an object rather than null.
            return smbiosInfo;
        }
    }

    /// <summary>
    /// https://docs.microsoft.com/en-us/windows/win32/cimwin32prov/win32-memoryarray
    /// </summary>
    public class FPSMBiosInfo
    {
        public string ChassisType { get; set; }
        public string MachineType { get; set; }
        public string MachineTypeExtension { get; set; }
        public string Manufacturer { get; set; }
        public string MTM { get; set; }
        public string SN { get; set; }
        /// <summary>
        /// Null when no MaxMemoryCapacity line was parsed as an integer. It holds the raw parsed
        /// number with no unit conversion.
        /// </summary>
        public long? MaxMemoryCapacity { get; set; }
        /// <summary>
        /// Load fills this in the order devices appear in the tool output, one entry per
        /// MemoryDevice marker.
        /// </summary>
        public List<FPSMBiosMemoryDevice> MemoryDevices { get; set; }
    }

    /// <summary>
    /// One memory module as reported by the tool. Size is in bytes after Load converts the MB or KB
    /// text, and Speed holds the integer as printed.
    /// </summary>
    public class FPSMBiosMemoryDevice
    {
        public string FormFactor { get; set; }
        public string DeviceLocator { get; set; }
        public string BankLocator { get; set; }
        public string MemoryType { get; set; }
        public int? Speed { get; set; }
        public string MemoryManufacturer { get; set; }
        public long? Size { get; set; }
        public string SerialNumber { get; set; }
    }
}
