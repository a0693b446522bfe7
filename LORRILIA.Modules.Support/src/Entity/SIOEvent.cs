using System;

namespace LORRILIA.Modules.Support.Entity
{
    internal class SIOEvent
    {
        public string Code { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
