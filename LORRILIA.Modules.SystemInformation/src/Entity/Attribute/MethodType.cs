/*
 * Int codes that tell WMI, 0, apart from WIN, 1.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public enum MethodType : int
    {
        WMI = 0,
        WIN = 1
    }
}
