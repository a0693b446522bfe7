/*
 * Root of the diagnostic tree: a token plus two lists, child devices (each with its own tests) and
 * tests attached directly to the module.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class DiagnosticModule
    {
        #region
        public string Token { get; set; }
        public List<DiagnosticDevice> children { get; set; }
        public List<DiagnosticTest> diagnosticTests { get; set; }
        #endregion
    }
}
