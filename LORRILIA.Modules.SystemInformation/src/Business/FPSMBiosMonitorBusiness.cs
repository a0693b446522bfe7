/*
 * Parses a text block of hardware fields (chassis, machine type, serial number, memory devices)
 * from the data factory's IFPSMBiosData into an FPSMBiosInfo, and answers machine-classification
 * questions from that result. GetInfo reads lines of the form key:::value, where a lone
 * MemoryDevice line opens a new device that the memory keys after it fill in. Each predicate
 * method calls GetInformation from the MonitorBusiness base, tests one or two fields against fixed
 * literals and logs its decision. The static fpSMBiosLock is shared by all instances and handed to
 * the base through GetMyLock.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Core.Helper;
using LORRILIA.Core;
using System.Text.RegularExpressions;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class FPSMBiosMonitorBusiness : MonitorBusiness<FPSMBiosInfo>
    {
        /// <summary>
        /// Upper-case value that the manufacturer check below compares with the upper-cased
        /// Manufacturer field.
        /// </summary>
        public const String MANUFACTURER_EVRITRA = "EVRITRA";
        private IFPSMBiosData fpSMBiosData;

        public FPSMBiosMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            fpSMBiosData = dataFactory.GetFPSMBiosData();
        }

        protected override object GetMyLock()
        {
            return fpSMBiosLock;
        }

        protected override FPSMBiosInfo GetInfo()
        {
            String fpSMBiosDataBlock;

            FPSMBiosInfo fpSMBiosInformation = new FPSMBiosInfo();
            // The list is created up front, so callers get an empty list rather than null when the
            // block is empty or missing.
            fpSMBiosInformation.MemoryDevices = new List<FPSMBiosMemoryDevice>();

            fpSMBiosDataBlock = ErrorHandler.getInstance().TryExecute(() => fpSMBiosData.GetFPSMBiosInfo());

            if (!String.IsNullOrEmpty(fpSMBiosDataBlock))
            {
                FPSMBiosMemoryDevice auxMemoryDevice = null;

                // Each line is split on ":::" into at most two parts with empty parts dropped:
                // "SN:::A:::B" gives the value "A:::B", while "SN:::" leaves only the key and the
                // line is skipped.
                foreach (String information in fpSMBiosDataBlock.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    String[] dataArray = information.Split(new String[] { ":::" }, 2, StringSplitOptions.RemoveEmptyEntries);

                    if (dataArray.Length > 1)
                    {
                        // Memory keys write into auxMemoryDevice, the device opened by the latest
                        // MemoryDevice line, so the input must put each group of them after such a
                        // line.
                        switch (dataArray[0])
                        {
                            case "ChassisTypes":
                                fpSMBiosInformation.ChassisType = dataArray[1];
                                break;

                            case "MachineType":
                                fpSMBiosInformation.MachineType = dataArray[1];
                                break;

                            case "MachineTypeExtension":
                                fpSMBiosInformation.MachineTypeExtension = dataArray[1];
                                break;

                            case "Manufacturer":
                                fpSMBiosInformation.Manufacturer = dataArray[1];
                                break;

                            case "MTM":
                                fpSMBiosInformation.MTM = dataArray[1];
                                break;

                            case "SN":
                                fpSMBiosInformation.SN = dataArray[1];
                                break;

                            // The capacity is stored as the parsed number with no unit conversion;
                            // text that is not a number leaves it unset.
                            case "MaxMemoryCapacity":
                                Int64 maxMemoryCapacityNumber;
                                if (Int64.TryParse(dataArray[1], out maxMemoryCapacityNumber))
                                    fpSMBiosInformation.MaxMemoryCapacity = maxMemoryCapacityNumber;
                                break;

                            case "BankLocator":
                                auxMemoryDevice.BankLocator = dataArray[1];
                                break;

                            case "FormFactor":
                                auxMemoryDevice.FormFactor = dataArray[1];
                                break;

                            case "DeviceLocator":
                                auxMemoryDevice.DeviceLocator = dataArray[1];
                                break;

                            case "MemoryType":
                                auxMemoryDevice.MemoryType = dataArray[1];
                                break;

                            case "MemorySpeed":
                                int speedNumber;
                                if (int.TryParse(dataArray[1], out speedNumber))
                                    auxMemoryDevice.Speed = speedNumber;
                                break;

                            case "MemoryManufacturer":
                                auxMemoryDevice.MemoryManufacturer = dataArray[1];
                                break;

                            case "MemorySerialNumber":
                                auxMemoryDevice.SerialNumber = dataArray[1];
                                break;

                            case "MemorySize":
                                // Sizes are converted to bytes: "8192MB" becomes 8192 << 20 =
                                // 8,589,934,592 and "512KB" becomes 512 << 10 = 524,288. Both
                                // patterns are anchored and case-sensitive, so "8 GB" or "8192mb"
                                // leave Size unchanged.
                                Match m = Regex.Match (dataArray[1], @"^(\d+)MB$");
                                Int64 sizeNumber;
                                if (m.Success)
                                {
                                    if (Int64.TryParse(m.Groups[1].Value, out sizeNumber))
                                        auxMemoryDevice.Size = sizeNumber << 20;
                                        // Once the MB pattern matches, the case ends here even
                                        // when the number fails to parse, and the KB pattern is
                                        // not tried.
                                        break;
                                }

                                m = Regex.Match (dataArray[1], @"^(\d+)KB$");
                                if (m.Success && Int64.TryParse(m.Groups[1].Value, out sizeNumber))
                                    auxMemoryDevice.Size = sizeNumber << 10;
                                break;
                        }
                    }
                    else
                    {
                        // A key-only line opens a device only when it is MemoryDevice; other
                        // key-only lines are ignored.
                        if (dataArray.Length == 1 && StringHelper.Equals(dataArray[0], "MemoryDevice"))
                        {
                            auxMemoryDevice = new FPSMBiosMemoryDevice();
                            fpSMBiosInformation.MemoryDevices.Add(auxMemoryDevice);
                        }
                    }
                }
            }

            return fpSMBiosInformation;
        }

        public Boolean IsThinkFamily()
        {
            Boolean isThinkFamily = false;
            FPSMBiosInfo fpSMBiosInfo = this.GetInformation();
            if (fpSMBiosInfo.MachineType != null)
            {
                // MachineType is upper-cased before being compared with the two literals; a null
                // MachineType returns false without logging.
                String machineType = StringHelper.ToUpper(fpSMBiosInfo.MachineType);
                if (StringHelper.Equals(machineType, "THINK") ||
                    StringHelper.Equals(machineType, "THINKPAD"))
                {
                    Logger.getInstance().info("LORRILIA detected system as Think");
                    isThinkFamily = true;
                }
            }

            return isThinkFamily;
        }

        public Boolean IsIdeaFamily()
        {
            Boolean isIdeaFamily = false;
            FPSMBiosInfo fpSMBiosInfo = this.GetInformation();
            if (fpSMBiosInfo.MachineType != null)
            {
                // Same shape as the check above, with a different pair of literals.
                String machineType = StringHelper.ToUpper(fpSMBiosInfo.MachineType);
                if (StringHelper.Equals(machineType, "LENOVOCONSUMER") ||
                    StringHelper.Equals(machineType, "IDEAPAD"))
                {
                    Logger.getInstance().info("LORRILIA detected system as Idea");
                    isIdeaFamily = true;
                }
            }

            return isIdeaFamily;
        }

        internal Boolean IsThinkPadEdgeExtension()
        {
            Boolean isThinkPadEdgeExtension = false;
            FPSMBiosInfo fpSMBiosInfo = this.GetInformation();
            // The extension is compared as read, without the upper-casing the machine-type checks
            // apply.
            if (fpSMBiosInfo.MachineTypeExtension != null &&
                StringHelper.Equals(fpSMBiosInfo.MachineTypeExtension, "THINKPADEDGE"))
            {
                Logger.getInstance().info("LORRILIA detected system as ThinkPad Edge");
                isThinkPadEdgeExtension = true;
            }
            return isThinkPadEdgeExtension;
        }

        internal Boolean IsIdeaPadExtension()
        {
            Boolean isIdeaPadExtension = false;
            FPSMBiosInfo fpSMBiosInfo = this.GetInformation();
            if (fpSMBiosInfo.MachineTypeExtension != null &&
                StringHelper.Equals(fpSMBiosInfo.MachineTypeExtension, "IDEAPAD"))
            {
                Logger.getInstance().info("LORRILIA detected system as Idea Pad Extension");
                isIdeaPadExtension = true;
            }

            return isIdeaPadExtension;
        }

        internal Boolean IsNotebook()
        {
            Boolean isNotebook = false;
            FPSMBiosInfo fpSMBiosInfo = this.GetInformation();
            // Any chassis value other than Portable, null included, counts as desktop and is
            // logged that way.
            if (fpSMBiosInfo.ChassisType != null &&
                StringHelper.Equals(fpSMBiosInfo.ChassisType, "Portable"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Notebook machine");
                isNotebook = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a Desktop Machine");
            }

            return isNotebook;
        }

        internal Boolean IsEvritraMachine()
        {
            Boolean isEvritraMachine = false;
            FPSMBiosInfo fpSMBiosInfo = this.GetInformation();

            // True when the upper-cased Manufacturer equals the constant, or when MachineType,
            // compared as read, equals any of the four literals used by the two family checks.
            if (StringHelper.Equals(StringHelper.ToUpper(fpSMBiosInfo.Manufacturer), MANUFACTURER_EVRITRA) ||
                StringHelper.Equals(fpSMBiosInfo.MachineType, "LENOVOCONSUMER") ||
                StringHelper.Equals(fpSMBiosInfo.MachineType, "IDEAPAD") ||
                StringHelper.Equals(fpSMBiosInfo.MachineType, "THINK") ||
                StringHelper.Equals(fpSMBiosInfo.MachineType, "THINKPAD"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Evritra Machine");
                isEvritraMachine = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a non-Evritra Machine");
            }

            return isEvritraMachine;
        }

        private static object fpSMBiosLock = new object();
    }
}
