/*
 * Pairs a decoded event code with the time it occurred.
 */
using System;

namespace LORRILIA.Modules.Checkup.Entity
{
    class SIOEvent
    {
        public string Code { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
