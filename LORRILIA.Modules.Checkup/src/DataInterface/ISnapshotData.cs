/*
 * Declares reading, deleting and writing a baseline file by path; note that the write takes the
 * JSON text first and the path second.
 */
namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface ISnapshotData
    {
        string ReadBaselineFile(string path);
        void DeleteBaselineFile(string path);
        void WriteBaselineFile(string json, string path);
    }
}
