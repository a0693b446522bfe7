/*
 * Int codes for the outcome of a hardware scan, from 0 to 3.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public enum HWScanResultCode : int
    {
        PASSED = 0,
        FAILED = 1,
        CANCELLED = 2,
        NEVER_RUN = 3
    }
}
