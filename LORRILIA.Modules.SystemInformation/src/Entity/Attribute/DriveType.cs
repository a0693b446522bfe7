using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    /// <summary>
    /// Drive type enumarated in Win32_LogicalDisk class
    /// docs: https://msdn.microsoft.com/en-us/library/aa394173(v=vs.85).aspx 
    /// </summary>
    public enum DriveType : int
    {
        /// <summary>
        /// Numbers match the Win32_LogicalDisk DriveType values. An unlisted code casts to an
        /// unnamed value.
        /// </summary>
        REMOVABLE_DISK = 2, //Removable USB Drive
        LOCAL_FIXED_DISK = 3, //C: partition
        NETWORK_CONNECTION = 4, //Lan Shared Connection   
        CDROM = 5, //Optical Drive
    }

}
