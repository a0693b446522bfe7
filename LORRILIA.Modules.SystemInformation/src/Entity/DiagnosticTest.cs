/*
 * Leaf of the diagnostic tree, used in the test lists of both DiagnosticModule and
 * DiagnosticDevice. Every field, including TestType, is a free-form string.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class DiagnosticTest
    {
        #region
        public string Name { get; set; }
        public string Id { get; set; }
        public string Alias { get; set; }
        public string Token { get; set; }
        public string TestType { get; set; }
        #endregion
    }
}
