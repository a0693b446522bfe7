using System;
using LORRILIA.Core.LanguageRes;

namespace LORRILIA.Modules.Checkup.Entity
{
    class SIOEvent
    {
        public string Code { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
