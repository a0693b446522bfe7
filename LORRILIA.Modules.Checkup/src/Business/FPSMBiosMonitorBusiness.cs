/*
 * Parses a text dump returned by IFPSMBiosData into an FPSMBiosInfo with machine identity fields
 * and a list of memory devices. The result is cached through MonitorBusiness under this type's
 * lock. Each line is a key and a value split on ":::", and a line containing only MemoryDevice
 * starts a new device that the following memory keys fill. The other methods read the cached info
 * through GetInformation and classify the machine by family, extension, chassis or manufacturer.
 * They log each positive match, and the chassis and manufacturer checks also log a negative
 * result.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.Entity;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity.Attribute;

namespace LORRILIA.Modules.Checkup.Business
{
    [LogAspect]
    [CanExecuteAttribute]
    class FPSMBiosMonitorBusiness : MonitorBusiness<FPSMBiosInfo>
    {
        #region Constants
        /// <summary>
        /// Compared with the upper-cased Manufacturer in the manufacturer check below.
        /// </summary>
        public const string MANUFACTURER_EVRITRA = "EVRITRA";
        #endregion

        private IFPSMBiosData fpSMBiosData;
        /// <summary>
        /// Static, so all instances share one lock around this type's single cache entry.
        /// </summary>
        private static object fpSMBiosLock = new object();

        public FPSMBiosMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            fpSMBiosData = dataFactory.GetFPSMBiosData();
        }

        protected override object GetMyLock()
        {
            return fpSMBiosLock;
        }

        protected override FPSMBiosInfo GetInfo()
        {
            // MemoryDevices starts as an empty list, so callers can enumerate it even when the
            // dump is missing.
            FPSMBiosInfo info = new FPSMBiosInfo {MemoryDevices = new List<FPSMBiosMemoryDevice>()};

            // A null or empty result skips parsing and leaves every other field at its default.
            string returnedContent = ErrorHandler.getInstance().TryExecute(() => fpSMBiosData.GetFPSMBiosInfo());

            if (!string.IsNullOrEmpty(returnedContent))
            {
                string[] fieldSeparator = { ":::" };
                // Empty lines are dropped by the split.
                string[] lineSeparator = new[] { System.Environment.NewLine };

                FPSMBiosMemoryDevice memoryDevice = new FPSMBiosMemoryDevice(); // memory keys before the first MemoryDevice line fill no device
                foreach (string line in returnedContent.Split(lineSeparator, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splits into at most two parts, so the value keeps any further ":::" text.
                    // Empty parts are removed, so "SN:::" yields one part and sets nothing.
                    var keyValue = line.Split(fieldSeparator, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (keyValue.Length > 1)
                    {
                        // Unknown keys are ignored. Memory keys write to memoryDevice, and a
                        // listed device is the same object as the list entry, so later assignments
                        // still reach the list.
                        switch (keyValue[0])
                        {
                            case "ChassisTypes":
                                info.ChassisType = keyValue[1];
                                break;
                            case "MachineType":
                                info.MachineType = keyValue[1];
                                break;
                            case "MachineTypeExtension":
                                info.MachineTypeExtension = keyValue[1];
                                break;
                            case "Manufacturer":
                                info.Manufacturer = keyValue[1];
                                break;
                            case "MTM":
                                info.MTM = keyValue[1];
                                break;
                            case "SN":
                                info.SN = keyValue[1];
                                break;
                            case "MaxMemoryCapacity":
                                long outValue;
                                // A non-numeric capacity leaves MaxMemoryCapacity at its default.
                                if (long.TryParse(keyValue[1], out outValue))
                                {
                                    info.MaxMemoryCapacity = outValue;
                                }
                                break;
                            case "BankLocator":
                                memoryDevice.BankLocator = keyValue[1];
                                break;
                            case "FormFactor":
                                memoryDevice.FormFactor = keyValue[1];
                                break;
                            case "DeviceLocator":
                                memoryDevice.DeviceLocator = keyValue[1];
                                break;
                            case "MemoryType":
                                memoryDevice.MemoryType = keyValue[1];
                                break;
                            case "MemorySpeed":
                                int memSpeed;
                                if (int.TryParse(keyValue[1], out memSpeed))
                                {
                                    memoryDevice.Speed = memSpeed;
                                }
                                break;
                            case "MemoryManufacturer":
                                memoryDevice.MemoryManufacturer = keyValue[1];
                                break;
                            case "MemorySerialNumber":
                                memoryDevice.SerialNumber = keyValue[1];
                                break;
                            // "2048MB" becomes 2048 << 20 = 2,147,483,648 bytes, and "512KB"
                            // becomes 512 << 10 = 524,288 bytes. Any other form, such as "2 GB",
                            // leaves Size unchanged.
                            case "MemorySize":
                                // example: 2048MB or 512KB. In MB or KB
                                Match mMemSize = Regex.Match(keyValue[1], @"^(\d+)MB$");
                                if (mMemSize.Success)
                                {
                                    long sizeInMB;
                                    if (long.TryParse(mMemSize.Groups[1].Value, out sizeInMB))
                                    {
                                        memoryDevice.Size = sizeInMB << 20;
                                    }
                                }
                                else
                                {
                                    Match mMemSizeKB = Regex.Match(keyValue[1], @"^(\d+)KB$");
                                    if (mMemSizeKB.Success)
                                    {
                                        long sizeInKB;
                                        if (long.TryParse(mMemSizeKB.Groups[1].Value, out sizeInKB))
                                        {
                                            memoryDevice.Size = sizeInKB << 10;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        // another object
                        if (keyValue.Length == 1 && StringHelper.Equals(keyValue[0], "MemoryDevice"))
                        {
                            // The following memory keys fill this device until the next marker
                            // line.
                            memoryDevice = new FPSMBiosMemoryDevice();
                            info.MemoryDevices.Add(memoryDevice);
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Upper-cases MachineType and accepts either of the two Think family strings. A null
        /// MachineType gives false. The first call in a process may run the BIOS read, and later
        /// calls use the cache.
        /// </summary>
        public bool IsThinkFamily()
        {
            bool output = false;
            var info = GetInformation();
            if (info.MachineType != null)
            {
                var fpsmMachineType = StringHelper.ToUpper(info.MachineType);

                if (StringHelper.Equals(fpsmMachineType, "THINK") || StringHelper.Equals(fpsmMachineType, "THINKPAD"))
                {
                    Logger.getInstance().info("LORRILIA detected system as Think");

                    output = true;
                }
            }

            return output;
        }

        /// <summary>
        /// Works like IsThinkFamily with the two consumer strings. The string sets do not overlap,
        /// so at most one of the two methods returns true.
        /// </summary>
        public bool IsIdeaFamily()
        {
            bool output = false;
            var info = GetInformation();
            if (info.MachineType != null)
            {
                var fpsmMachineType = StringHelper.ToUpper(info.MachineType);

                if (StringHelper.Equals(fpsmMachineType, "LENOVOCONSUMER") || StringHelper.Equals(fpsmMachineType, "IDEAPAD"))
                {
                    Logger.getInstance().info("LORRILIA detected system as Idea");

                    output = true;
                }
            }

            return output;
        }

        /// <summary>
        /// Verify the Machine Type Extension from FPSM, this is we use to determine if machines
        /// is either a ThinkPad Edge or not
        /// </summary>
        /// <returns>Return true if is a ThinkPad Edge machines</returns>
        internal bool IsThinkPadEdgeExtension()
        {
            // Unlike the family checks, the extension is not upper-cased here, so the result
            // depends on how StringHelper.Equals handles case.
            bool output = false;
            var info = GetInformation();
            if (info.MachineTypeExtension != null && StringHelper.Equals(info.MachineTypeExtension, "THINKPADEDGE"))
            {
                Logger.getInstance().info("LORRILIA detected system as ThinkPad Edge");

                output = true;
            }

            return output;
        }

        /// <summary>
        /// Verify the Machine Type Extension from FPSM, this is we use to determine if machines
        /// is either a IdeaPad
        /// </summary>
        /// <returns>Return true if is a Idea machines</returns>
        internal bool IsIdeaPadExtension()
        {
            // Applies the same uncased comparison as IsThinkPadEdgeExtension, against a different
            // extension string.
            bool output = false;
            var info = GetInformation();
            if (info.MachineTypeExtension != null && StringHelper.Equals(info.MachineTypeExtension, "IDEAPAD"))
            {
                Logger.getInstance().info("LORRILIA detected system as Idea Pad Extension");

                output = true;
            }

            return output;
        }


        /// <summary>
        /// Only the exact portable chassis string counts as a notebook. A null or any other value,
        /// including a failed BIOS read, is logged and returned as desktop.
        /// </summary>
        internal bool IsNotebook()
        {
            bool output = false;
            var info = GetInformation();
            if (info.ChassisType != null && StringHelper.Equals(info.ChassisType, "Portable"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Notebook machine");

                output = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a Desktop Machine");
            }

            return output;
        }

        /// <summary>
        /// True when the upper-cased Manufacturer equals the constant, or when MachineType equals
        /// any of the four family strings used above. Unlike those methods, MachineType is compared
        /// here without upper-casing and without a null check.
        /// </summary>
        internal bool IsEvritraMachine()
        {
            bool output = false;
            var info = GetInformation();
            if (
                StringHelper.Equals(StringHelper.ToUpper(info.Manufacturer), MANUFACTURER_EVRITRA) ||
                StringHelper.Equals(info.MachineType, "LENOVOCONSUMER") ||
                StringHelper.Equals(info.MachineType, "IDEAPAD") ||
                StringHelper.Equals(info.MachineType, "THINK") ||
                StringHelper.Equals(info.MachineType, "THINKPAD")
                )
            {
                Logger.getInstance().info("LORRILIA detected system as a Evritra Machine");

                output = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a non-Evritra Machine");
            }

            return output;
        }
    }
}
