/*
 * Top of the diagnostic tree: a token, child devices, and the module's own tests.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class DiagnosticModule
    {
        public string Token { get; set; }
        public List<DiagnosticDevice> children { get; set; }
        public List<DiagnosticTest> diagnosticTests { get; set; }
    }
}
