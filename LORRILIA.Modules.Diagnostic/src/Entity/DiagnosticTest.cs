/*
 * Describes one diagnostic test by name, id, alias, token and type, all as strings.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    class DiagnosticTest
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string Alias { get; set; }
        public string Token { get; set; }
        public string TestType { get; set; }
    }
}
