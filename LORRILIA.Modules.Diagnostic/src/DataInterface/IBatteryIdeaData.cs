/*
 * Battery queries for one machine family. A BatteryInfomation flag block is loaded from a library
 * at a given path. Other members locate the 32-bit, 64-bit and energy manager paths, check that a
 * library path exists, and read battery count and data through WMI.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IBatteryIdeaData
    {
        BatteryInfomation LoadBatteryFromSoftwareDLL(string PathDLL);

        string Get64BitPath();

        string Get32BitPath();

        bool CheckDllPathExists(string dllPath);

        string GetEnergyManagerPath(bool is64Bits);

        int CheckBatteryCountFromWMI();

        /// <summary>
        /// The status comes back as a long. The is64Bits argument selects which build is queried.
        /// </summary>
        long GetIdeaEM9BatteryStatus(bool is64Bits);

        IEnumerable<string> GetBatteryDataFromWmi();
    }
}
