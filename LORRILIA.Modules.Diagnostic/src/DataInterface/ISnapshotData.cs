/*
 * Reads, writes and deletes a baseline file at a given path. Its content is passed as a JSON
 * string.
 */
namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface ISnapshotData
    {
        string ReadBaselineFile(string path);
        void DeleteBaselineFile(string path);
        void WriteBaselineFile(string json, string path);
    }
}
