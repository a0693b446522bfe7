/*
 * Bundles values gathered in one pass into a single object: machine identity strings, OS and
 * culture names, font settings, alert and CPU lists, the program-data path, a SettingsInfo and two
 * flags. It has only auto-properties and no constructor. Every reference property therefore starts
 * null, fontSize starts at 0 and both booleans start false until a caller fills them in.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Checkup.Entity
{
    class InitialValuesInfo
    {
        #region Public Properties

        public String SerialNumber
        {
            get;
            set;
        }

        public String SMBIOSBIOSVersion
        {
            get;
            set;
        }

        public String ChassisTypes
        {
            get;
            set;
        }

        public String MachineType
        {
            get;
            set;
        }

        public String MachineTypeExtension
        {
            get;
            set;
        }

        public String Manufacturer
        {
            get;
            set;
        }

        public String Product
        {
            get;
            set;
        }

        public String OS
        {
            get;
            set;
        }

        public String Platform
        {
            get;
            set;
        }

        public String SystemDirectory
        {
            get;
            set;
        }

        public String InstalledUICulture { get; set; }

        public String CurrentUICulture { get; set; }

        /// <summary>
        /// The font is split into a numeric size and a family name string.
        /// </summary>
        public Double fontSize
        {
            get;
            set;
        }

        public String fontFamily
        {
            get;
            set;
        }

        public String ERRO { get; set; }

        public List<Alert> ListAlertsXML
        {
            get;
            set;
        }

        /// <summary>
        /// Holds CPU entries as a list, so more than one processor can be recorded.
        /// </summary>
        public List<CPUInfo> LstCPUS { get; set; }

        public String ProgramDataPath { get; set; }

        public SettingsInfo Settings {get; set;}

        public Boolean IsEnergyManagerInstalled { get; set; }

        public Boolean hasSIO { get; set; }
        #endregion Public Properties
    }
}
