/*
 * Holds the operating system description, its system directory and its architecture as a
 * CPUArchitecture value, with no behaviour of its own.
 */
using System;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Checkup.Entity
{
    class MachineInfo
    {
        #region Public Properties
        public String OSDescription
        {
            get;
            set;
        }

        public String SystemDirectory
        {
            get;
            set;
        }

        public CPUArchitecture OSArchitecture
        {
            get;
            set;
        }
        #endregion
    }
}
