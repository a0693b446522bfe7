/*
 * Upper-case string tags for the two device kinds, storage and battery.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public static class PredictiveDeviceTypeEnum 
    {
        public const string STORAGE = "STORAGE";
        public const string BATTERY = "BATTERY";
    }
}
