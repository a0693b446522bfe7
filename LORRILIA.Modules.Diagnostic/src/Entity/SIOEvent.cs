/*
 * Pairs an SIO code with the DateTime it occurred at.
 */
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class SIOEvent
    {
        public string Code { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
