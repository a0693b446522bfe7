/*
 * Turns a text dump of firmware system information into an FPSMBiosInfo and answers machine-family
 * questions from it. GetInfo gets the text from fpSMBiosData through ErrorHandler and reads it
 * line by line as key:::value pairs. Machine-wide keys fill the result directly, and memory keys
 * fill the most recently opened memory device. The Is... helpers each call the base
 * GetInformation, test one or two fields with StringHelper and log what they decided. GetMyLock
 * supplies the base class with a lock shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class FPSMBiosMonitorBusiness : MonitorBusiness<FPSMBiosInfo>
    {
        /// <summary>
        /// Compared against the upper-cased Manufacturer in IsEvritraMachine, so it must stay upper
        /// case.
        /// </summary>
        public const string MANUFACTURER_EVRITRA = "EVRITRA";

        /// <summary>
        /// Lock to guarantee one instance of fpSMBiosInfo.
        /// </summary>
        private static object fpSMBiosLock = new object();

        /// <summary>
        /// Obtained once from the factory in the constructor; GetInfo reads fresh text from it on
        /// every call.
        /// </summary>
        private IFPSMBiosData fpSMBiosData;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="dataFactory">Instace of IDataFactory.</param>
        public FPSMBiosMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            this.fpSMBiosData = dataFactory.GetFPSMBiosData();
        }

        protected override object GetMyLock()
        {
            return FPSMBiosMonitorBusiness.fpSMBiosLock;
        }

        protected override FPSMBiosInfo GetInfo()
        {
            // MemoryDevices starts empty, so callers get an empty list, not null, when no text
            // comes back or the text names no memory device.
            FPSMBiosInfo result = new FPSMBiosInfo();
            result.MemoryDevices = new List<FPSMBiosMemoryDevice>();

            // The data source call is wrapped in ErrorHandler.TryExecute; a null or empty result
            // skips parsing and returns the blank object.
            string lines = ErrorHandler
                             .getInstance()
                             .TryExecute<string>(() => { return this.fpSMBiosData.GetFPSMBiosInfo(); });

            if (!String.IsNullOrEmpty(lines))
            {
                FPSMBiosMemoryDevice memoryDevice = null;

                string[] sep = new string[] { ":::" };

                // Lines are split on Environment.NewLine and blank lines are dropped, so text
                // using a different line ending stays one line.
                foreach (string line in lines.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A limit of 2 splits at the first separator only, so a value that itself
                    // contains ::: is kept whole: 'SN:::A:::B' gives key SN and value 'A:::B'.
                    // RemoveEmptyEntries drops an empty value, so 'SN:::' yields one element and
                    // falls to the single-element branch below.
                    string[] splittedLine = line.Split(sep, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (splittedLine.Length > 1)
                    {
                        // Keys are matched case-sensitively, and unknown keys are ignored.
                        switch (splittedLine[0])
                        {
                            case "ChassisTypes":
                                result.ChassisType = splittedLine[1];
                                break;
                            case "MachineType":
                                result.MachineType = splittedLine[1];
                                break;
                            case "MachineTypeExtension":
                                result.MachineTypeExtension = splittedLine[1];
                                break;
                            case "Manufacturer":
                                result.Manufacturer = splittedLine[1];
                                break;
                            case "MTM":
                                result.MTM = splittedLine[1];
                                break;
                            case "SN":
                                result.SN = splittedLine[1];
                                break;
                            case "MaxMemoryCapacity":
                                long maxMemoryCapacity;
                                // A non-numeric value leaves MaxMemoryCapacity as it was.
                                if (long.TryParse(splittedLine[1], out maxMemoryCapacity))
                                    result.MaxMemoryCapacity = maxMemoryCapacity;
                                break;
                            // From here on, keys apply to the device created by the latest
                            // MemoryDevice line, and each such line starts a new device.
                            case "BankLocator":
                                memoryDevice.BankLocator = splittedLine[1];
                                break;
                            case "FormFactor":
                                memoryDevice.FormFactor = splittedLine[1];
                                break;
                            case "DeviceLocator":
                                memoryDevice.DeviceLocator = splittedLine[1];
                                break;
                            case "MemoryType":
                                memoryDevice.MemoryType = splittedLine[1];
                                break;
                            case "MemorySpeed":
                                int memorySpeed;
                                if (int.TryParse(splittedLine[1], out memorySpeed))
                                    memoryDevice.Speed = memorySpeed;
                                break;
                            case "MemoryManufacturer":
                                memoryDevice.MemoryManufacturer = splittedLine[1];
                                break;
                            case "MemorySerialNumber":
                                memoryDevice.SerialNumber = splittedLine[1];
                                break;
                            case "MemorySize":
                                // Sizes become bytes: '8192MB' gives 8192 << 20 = 8589934592, and
                                // '512KB' gives 512 << 10 = 524288. Any other form, such as '8GB'
                                // or '8192 MB', leaves Size unset.
                                Regex regex = new Regex(@"^(\d+)MB$");
                                Match match = regex.Match(splittedLine[1]);

                                long memorySize;

                                if (match.Success)
                                {
                                    if (long.TryParse(match.Groups[1].Value, out memorySize))
                                    {
                                        memoryDevice.Size = memorySize << 20;
                                    }
                                }
                                else
                                {
                                    regex = new Regex(@"^(\d+)KB$");
                                    match = regex.Match(splittedLine[1]);

                                    if (match.Success)
                                    {
                                        if (long.TryParse(match.Groups[1].Value, out memorySize))
                                        {
                                            memoryDevice.Size = memorySize << 10;
                                        }
                                    }
                                }                                
                                break;
                        }
                    }
                    else if (splittedLine.Length == 1)
                    {
                        // A line without a separator matters only when it is MemoryDevice; a
                        // MemoryDevice line that carries a value goes to the two-part branch and
                        // opens no device.
                        if(StringHelper.Equals(splittedLine[0], "MemoryDevice"))
                        {
                            // The device is added to the list at once, so later key lines update
                            // the device already in the result.
                            memoryDevice = new FPSMBiosMemoryDevice();
                            result.MemoryDevices.Add(memoryDevice);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Verify if the ThinkPad is THINK or THINKPAD extension
        /// </summary>
        /// <returns> True if the system is Thinpad/Think; otherwise, false.</returns>
        public bool IsThinkFamily()
        {
            bool result = false;
            // Each check calls GetInformation itself instead of receiving a result from the
            // caller.
            FPSMBiosInfo info = this.GetInformation();

            if (info.MachineType != null)
            {
                // MachineType is upper-cased first, so a value read as 'Think' matches 'THINK'.
                string machineType = StringHelper.ToUpper(info.MachineType);
                if ((StringHelper.Equals(machineType, "THINK")) || (StringHelper.Equals(machineType, "THINKPAD")))
                {
                    Logger.getInstance().info("LORRILIA detected system as Think");
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Verify if the ThinkPad is IdeaPad or IdeaPad extension
        /// </summary>
        /// <returns> True if the system is IdeaPad; otherwise, false.</returns>
        public bool IsIdeaFamily()
        {
            bool result = false;
            FPSMBiosInfo info = this.GetInformation();

            if (info.MachineType != null)
            {
                string machineType = StringHelper.ToUpper(info.MachineType);
                // Uses the same upper-casing as IsThinkFamily, against a different pair of names.
                if ((StringHelper.Equals(machineType, "LENOVOCONSUMER")) || (StringHelper.Equals(machineType, "IDEAPAD")))
                {
                    Logger.getInstance().info("LORRILIA detected system as Idea");
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Verify if the machine is a ThinkPad extension (ThinkPad Edge)
        /// </summary>
        /// <returns> True if the ThinkPad is an extension of ThinkPad line (ThinkPad Edge); otherwise, false.</returns>
        internal bool IsThinkPadEdgeExtension()
        {
            bool result = false;
            FPSMBiosInfo info = this.GetInformation();

            // Unlike the family checks, MachineTypeExtension is compared without upper-casing.
            if ((info.MachineTypeExtension != null) && (StringHelper.Equals(info.MachineTypeExtension, "THINKPADEDGE")))
            {
                Logger.getInstance().info("LORRILIA detected system as ThinkPad Edge");
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Verify if the machine is a IdeaPad extension (IdeaPad Yoga or S10 3T)
        /// </summary>
        /// <returns> True if the Idea is an extension of Idea line (Yoga or s10 3t); otherwise, false.</returns>
        internal bool IsIdeaPadExtension()
        {
            bool result = false;
            FPSMBiosInfo info = this.GetInformation();

            if ((info.MachineTypeExtension != null) && (StringHelper.Equals(info.MachineTypeExtension, "IDEAPAD")))
            {
                Logger.getInstance().info("LORRILIA detected system as Idea Pad Extension");
                result = true;
            }
            return result;
        }

        internal bool IsNotebook()
        {
            bool result = false;

            FPSMBiosInfo info = this.GetInformation();

            // Only the chassis text Portable counts as a notebook; any other value, or a missing
            // one, is logged as desktop and returns false.
            if ((info.ChassisType != null) && StringHelper.Equals(info.ChassisType, "Portable"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Notebook machine");
                result = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a Desktop Machine");
            }

            return result;
        }

        internal bool IsEvritraMachine()
        {
            bool result = false;

            FPSMBiosInfo info = this.GetInformation();

            // Returns true if the upper-cased manufacturer equals the constant, or if MachineType
            // equals any of the four family names. MachineType is compared as read, without the
            // upper-casing used by the family checks.
            if (StringHelper.Equals(StringHelper.ToUpper(info.Manufacturer), FPSMBiosMonitorBusiness.MANUFACTURER_EVRITRA) || 
                StringHelper.Equals(info.MachineType, "LENOVOCONSUMER") || 
                StringHelper.Equals(info.MachineType, "IDEAPAD") || 
                StringHelper.Equals(info.MachineType, "THINK") || 
                StringHelper.Equals(info.MachineType, "THINKPAD"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Evritra Machine");
                result = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a non-Evritra Machine");
            }

            return result;
        }
    }
}
