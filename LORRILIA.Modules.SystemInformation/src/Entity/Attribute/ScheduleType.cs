/*
 * Int codes for what a schedule runs: hardware scan 0, software update 1.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public enum ScheduleType : int
    {
        HARDWARESCAN = 0,
        SOFTWAREUPDATE = 1
    }
}
