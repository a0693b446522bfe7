/*
 * Serializable record of one change to a software entry: the command, the changed property name,
 * old and new values and a timestamp; ToString renders it as Name, a dash and Command.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Business
{
    [Serializable]
    internal class SoftwareChangeLOG
    {
        public string Name { get; set; }

        public string IdentifyingNumber { get; set; }

        public string Command { get; set; }

        public string NamePropertieChanged { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public DateTime Date { get; set; }

        public override string ToString()
        {
            return Name + " - " + Command;
        }
    }
}
