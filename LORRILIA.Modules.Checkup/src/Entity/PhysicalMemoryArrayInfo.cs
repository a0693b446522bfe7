/*
 * Keeps a memory array's maximum capacity and its device count as raw strings, leaving any parsing
 * to callers.
 */
using System;

namespace LORRILIA.Modules.Checkup.Entity
{
    class PhysicalMemoryArrayInfo
    {
        #region Public Properties
        public String MaxCapacity
        {
            get;
            set;
        }

        public String MemoryDevices
        {
            get;
            set;
        }
        #endregion
    }
}
