/*
 * Carries one battery's identity, warranty, charge and health readings, with an alert and a
 * flag-style return code. A new instance starts with neutral values and an INVALID return code
 * until a producer fills it in.
 */
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Diagnostic.Enumeration;
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class BatteryInfo
    {
        /// <summary>
        /// The low bits mark separate conditions that can be combined. For example,
        /// NO_BATTERY_INSTALLED | PWR_MNGR_NOT_INSTALLED = 0x03. The top two bits are shared with
        /// the other info return codes.
        /// </summary>
        [Flags]
        public enum BatteryReturnCodesEnum : uint
        {
            SUCCESS = 0x00,
            NO_BATTERY_INSTALLED = 0x01,
            PWR_MNGR_NOT_INSTALLED = 0x02,
            GENERIC_BATTERY_INSTALLED = 0x04,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        /// <summary>
        /// Strings start empty rather than null, and readings start at zero, except
        /// BatterySlotNumber, which starts at 1. IsEvritraBattery and IsRemovable start true, and
        /// ChargeStatus starts at StatusError. SoftwarePath, RemainingTime, Wattage, PWMCondition
        /// and Alert are left at their type defaults.
        /// </summary>
        public BatteryInfo()
        {
            this.BatterySoftwareInstalled = false;
            this.ID = "";
            this.BarCodingNumber = "";
            this.Condition = BatteryStatusEnum.None;
            this.Warranty = "";
            this.ValidWarranty = false;
            this.OriginalBattery = false;
            this.IsEvritraBattery = true;
            this.IsRemovable = true;
            this.BatteryWarrantyMessage = "";
            this.BatterySlotNumber = 1;
            this.ChargeStatus = BatteryChargeStatusEnum.StatusError;
            this.RemainingPercent = 0;
            this.RemainingCapacity = 0;
            this.FullChargeCapacity = 0;
            this.Voltage = 0;
            this.Current = 0;
            this.Temperature = 0;
            this.CycleCount = 0;
            this.ManufactureName = "";
            this.ManufactureDate = "";
            this.FirstUsedDate = "";
            this.SerialNumber = 0;
            this.ReturnCode = BatteryReturnCodesEnum.INVALID;
        }
        #endregion
        public bool BatterySoftwareInstalled { get; set; }

        public string ID { get; set; }

        public string BarCodingNumber { get; set; }

        public BatteryStatusEnum Condition { get; set; }

        public string Warranty { get; set; }

        public bool ValidWarranty { get; set; }

        public bool OriginalBattery { get; set; }

        public string SoftwarePath { get; set; }

        public bool IsEvritraBattery { get; set; }

        public string BatteryWarrantyMessage { get; set; }

        public bool IsRemovable { get; set; }

        public UInt32 BatterySlotNumber { get; set; }

        public BatteryChargeStatusEnum ChargeStatus { get; set; }

        public UInt32 RemainingPercent { get; set; }

        public UInt32 RemainingTime { get; set; }

        public UInt32 RemainingCapacity { get; set; }

        public UInt32 FullChargeCapacity { get; set; }

        public UInt32 Voltage { get; set; }

        /// <summary>
        /// Signed Int64, unlike the UInt32 readings around it, so it can hold negative values.
        /// </summary>
        public Int64 Current { get; set; }

        public UInt32 Temperature { get; set; }

        public UInt32 CycleCount { get; set; }

        public string ManufactureName { get; set; }

        public string ManufactureDate { get; set; }

        public string FirstUsedDate { get; set; }

        public UInt32 SerialNumber { get; set; }

        public Int64 Wattage { get; set; }

        public PWMConditionEnum PWMCondition { get; set; }

        public BatteryReturnCodesEnum ReturnCode { get; set; }

        public Alert Alert { get; set; }
    }
}
