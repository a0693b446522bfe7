using LORRILIA.Modules.SystemInformation.Enumeration;
using System;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    class BatteryInfo
    {
        /// <summary>
        /// The low bits combine, e.g. NO_BATTERY_INSTALLED | PWR_MNGR_NOT_INSTALLED = 0x3. The top
        /// two bits match the backup return codes.
        /// </summary>
        [Flags]
        public enum BatteryReturnCodesEnum : uint
        {
            SUCCESS = 0x00000000,
            NO_BATTERY_INSTALLED = 0x00000001,
            PWR_MNGR_NOT_INSTALLED = 0x00000002,
            GENERIC_BATTERY_INSTALLED = 0x00000004,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        /// <summary>
        /// BatteryInfo constructor
        /// </summary>
        public BatteryInfo()
        { 
            // SoftwarePath is not set here and stays null. RemainingTime, Wattage and PWMCondition
            // keep their type defaults.
            BatterySoftwareInstalled = false;
            ID = "";
            BarCodingNumber = "";
            Condition = BatteryStatusEnum.None;
            Warranty = "";
            ValidWarranty = false;
            OriginalBattery = false;
            // These two flags start true, unlike the other booleans, and hold until the reader
            // clears them.
            IsEvritraBattery = true;
            IsRemovable = true;
            BatteryWarrantyMessage = "";

            // Battery status
            BatterySlotNumber = 1;
            // StatusError is the starting value so an unread charge state is not taken for a real
            // one. The slot number above starts at 1.
            ChargeStatus = BatteryChargeStatusEnum.StatusError;
            RemainingPercent = 0;
            RemainingCapacity = 0;
            FullChargeCapacity = 0;
            Voltage = 0;
            // Current is a signed Int64, unlike the other readings, so it can hold negative
            // values.
            Current = 0;
            Temperature = 0;
            CycleCount = 0;
            ManufactureName = "";
            ManufactureDate = "";
            FirstUsedDate = "";
            SerialNumber = 0;

            // INVALID until the battery is read, because the default of 0 would read as SUCCESS.
            ReturnCode = BatteryReturnCodesEnum.INVALID;
        }

        /// <summary>
        /// Flags whether the battery software is installed on a Evritra battery.
        /// </summary>
        public bool BatterySoftwareInstalled { get; set; }

        /// <summary>
        /// DeviceID for the battery
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Battery Bar code Number
        /// </summary>
        public string BarCodingNumber { get; set; }


        /// <summary>
        /// Returns the last condition of the battery according to its registry key.   
        /// </summary>
        public BatteryStatusEnum Condition { get; set; }

        /// <summary>
        /// Returns if the battery continues at warranty. 
        /// </summary>
        public string Warranty { get; set; }

        /// <summary>
        /// Flags whether the battery continues at warranty. 
        /// </summary>
        public bool ValidWarranty { get; set; }

        /// <summary>
        /// Returns if its the original battery that came from the factory 
        /// </summary>
        public bool OriginalBattery { get; set; }

        /// <summary>
        /// Returns the path to the battery software 
        /// </summary>
        public string SoftwarePath { get; set; }

        /// <summary>
        /// Indicates if the battery is marked as a Evritra battery
        /// </summary>
        public bool IsEvritraBattery { get; set; }

        /// <summary>
        /// Return the battery warranty message from Evritra battery appInfo via registry
        /// </summary>
        public string BatteryWarrantyMessage { get; set; }

        /// <summary>
        /// Flags whether the battery is removable
        /// </summary>
        public bool IsRemovable { get; set; }

        
        /// <summary>
        /// Holds the index of the battery
        /// </summary>
        public UInt32 BatterySlotNumber { get; set; }

        /// <summary>
        /// Current charge status for the battery.
        /// </summary>
        public BatteryChargeStatusEnum ChargeStatus { get; set; }

        /// <summary>
        /// Remaining charge for the battery.
        /// </summary>
        public UInt32 RemainingPercent { get; set; }

        /// <summary>
        /// Remaining time for the battery.
        /// </summary>
        public UInt32 RemainingTime { get; set; }

        /// <summary>
        /// Remaining capacity for the battery.
        /// </summary>
        public UInt32 RemainingCapacity { get; set; }

        /// <summary>
        /// Full charge capacity for the battery.
        /// </summary>
        public UInt32 FullChargeCapacity { get; set; }

        /// <summary>
        /// Current voltage for the battery.
        /// </summary>
        public UInt32 Voltage { get; set; }

        /// <summary>
        /// Current amps for the battery.
        /// </summary>
        public Int64 Current { get; set; }

        /// <summary>
        /// Temperature for the battery.
        /// </summary>
        public UInt32 Temperature { get; set; }

        /// <summary>
        /// Charge cycle count for the battery.
        /// </summary>
        public UInt32 CycleCount { get; set; }

        /// <summary>
        /// Battery manufacturer name.
        /// </summary>
        public string ManufactureName { get; set; }

        /// <summary>
        /// Manufacture date for the battery.
        /// </summary>
        public string ManufactureDate { get; set; }

        /// <summary>
        /// Activation date for the battery.
        /// </summary>
        public string FirstUsedDate { get; set; }

        /// <summary>
        /// Serial number for the battery.
        /// </summary>
        public UInt32 SerialNumber { get; set; }

        /// <summary>
        /// Remaining wattage for the battery.
        /// </summary>
        public Int64 Wattage { get; set; }

        /// <summary>
        /// Current PWM condition.
        /// </summary>
        public PWMConditionEnum PWMCondition { get; set; }

        /// <summary>
        /// Performance monitor screen return code.
        /// </summary>
        public BatteryReturnCodesEnum ReturnCode { get; set; }

        /// <summary>
        /// Alert data structure
        /// </summary>
        public Alert Alert { get; set; }
    }
}
