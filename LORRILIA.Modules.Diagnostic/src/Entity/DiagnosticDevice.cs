/*
 * A device node holding its identity, a token, and the diagnostic tests that apply to it.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class DiagnosticDevice
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Token { get; set; }
        public List<DiagnosticTest> diagnosticTests { get; set; }
    }
}
