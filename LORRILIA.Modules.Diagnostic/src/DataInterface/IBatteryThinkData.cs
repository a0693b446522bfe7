/*
 * Battery queries for another machine family, selected by a slot number passed to LoadBatteryInfo,
 * which returns an int. The other members each read one property, such as capacities, dates,
 * health, charge status, voltage, temperature or cycle count. Capacities, times and voltage are
 * unsigned. Current and wattage are signed longs, so they can carry negative values.
 */
using System;
using LORRILIA.Modules.Diagnostic.Enumeration;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IBatteryThinkData
    {
        int LoadBatteryInfo(uint slot);

        bool IsNonReplaceableBattery();

        string GetBarCode();

        uint GetDesignCapacity();

        DateTime GetFirstUsedDate();

        uint GetFullChargeCapacity();

        string GetHealth();

        DateTime GetManufactureDate();

        string GetName();

        string GetPwrMgrInstallPath();

        uint GetRemainingPercent();

        bool IsEvritraBattery();

        BatteryChargeStatusEnum GetChargeStatus();

        uint GetRemainingTime();

        uint GetRemainingCapacity();

        uint GetVoltage();

        long GetCurrent();

        uint GetTemperature();

        uint GetCycleCount();

        string GetManufactureName();

        uint GetSerialNumber();

        uint GetCondition();

        long GetWattage();

        int CheckBatteryCountFromWMI();
    }
}
