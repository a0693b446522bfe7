namespace LORRILIA.Modules.Support.Entity
{
    /// <summary>
    /// CPU Data structure
    /// </summary>
    class CPUInfo
    {
        /// <summary>
        /// CPU ID
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// CPU Name (CPUName)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// CPU Manufacturer
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// CPU Cores
        /// </summary>
        public string Core { get; set; }

        /// <summary>
        /// CPU Number Of Logical Processors
        /// </summary>
        public string NumberOfLogicalProcessors { get; set; }

        /// <summary>
        /// CPU error messages
        /// </summary>
        public string ERRO { get; set; }
    }
}
