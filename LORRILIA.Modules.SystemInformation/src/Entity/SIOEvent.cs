/*
 * Pairs a code string with a DateTime timestamp.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SIOEvent
    {
        public string Code { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
