/*
 * Gives each show or enable switch its own bit in a 64-bit long, so one number can carry all of
 * them, tested with (value & (long)member) != 0. Members run from bit 0 to bit 48 in menu groups
 * (System, Security, Checkup, Support, Settings), and each _SA member directly follows the feature
 * it belongs to. The enum has no [Flags] attribute, so ToString on a combined value prints a
 * number rather than names.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    enum CustomFlagsEnum : long
    {

        System_ShowBackup = 1L,
        System_ShowBackupAlert_SA = 2L,
        System_ShowBattery = 4L,
        System_ShowBatteryAlert_SA = 8L,
        System_ShowFilePrinter = 16L,
        System_ShowMemory = 32L,
        System_ShowMemoryAlert_SA = 64L,
        System_ShowRecoveryMedia = 128L,
        System_ShowRecoveryMediaAlert_SA = 256L,
        System_ShowSoftwareUpdates = 512L,
        System_ShowSoftwareUpdateAlert_SA = 1024L,
        System_ShowStorageDevices = 2048L,
        System_ShowStorageDeviceAlert_SA = 4096L,
        System_ShowSystem = 8192L,
        System_ShowSystemInformation = 16384L,
        Security_ShowFingerprint = 32768L,
        Security_ShowFirewall = 65536L,
        Security_ShowFirewallAlert_SA = 131072L,
        Security_ShowInternetConnection = 262144L,
        Security_ShowPassword = 524288L,
        Security_ShowSecurity = 1048576L,
        Security_ShowVirusProtection = 2097152L,
        Security_ShowVirusProtectionAlert_SA = 4194304L,
        Checkup_ShowCheckup = 8388608L,
        Checkup_ShowDeviceManager = 16777216L,
        Checkup_ShowDeviceManagerAlert_SA = 33554432L,
        Checkup_ShowHardwareScan = 67108864L,
        Checkup_ShowHardwareScanAlert_SA = 134217728L,
        Checkup_ShowPredictiveMonitoring = 268435456L,
        Checkup_ShowPredictiveMonitoringAlert_SA = 536870912L,
        Checkup_ShowSnapshot = 1073741824L,
        /// <summary>
        /// 2147483648 is 2^31, the first value beyond int range, so the long underlying type is
        /// needed from here on.
        /// </summary>
        Checkup_ShowSystemMonitor = 2147483648L,
        /// <summary>
        /// 4294967296 is 2^32, past even uint range.
        /// </summary>
        Checkup_ShowSystemMonitorAlert_SA = 4294967296L, // (Decimal)
        Support_ShowAccessOnline = 8589934592L,
        Support_ShowConfigurationHistory = 17179869184L,
        Support_ShowProductRegistration = 34359738368L,
        Support_ShowProductRegistrationAlert_SA = 68719476736L,
        Support_ShowSupport = 137438953472L,
        Support_ShowWarranty = 274877906944L,
        Support_ShowWarrantyAlert_SA = 549755813888L,
        Support_ShowPremiumSupport = 1099511627776L,
        Support_ShowSubmitServiceRequest = 2199023255552L,
        Support_ShowCheckRepairStatus = 4398046511104L, // (Decimal)
        Settings_CollectAnonymousStatistics = 8796093022208L,
        /// <summary>
        /// There is no L suffix, but 17592186044416, which is 2^44, is too big for int, so the
        /// literal is already a long.
        /// </summary>
        Settings_CheckupUpdates = 17592186044416,
        Settings_ShowLORRILIANotify = 35184372088832L,
        Settings_ShowSettings = 70368744177664L,
        Settings_ShowWelcomeScreen = 140737488355328L,
        /// <summary>
        /// Bit 48 is the highest used, which makes 49 members in all and leaves bits 49 to 62 free.
        /// </summary>
        Settings_EnablePredictiveMonitoring = 281474976710656L

    }
}
