/*
 * Stores one JSON baseline as baseline.json inside a folder the caller supplies. Reading returns
 * the file's UTF-8 text, or null when the file is absent. Writing creates or overwrites the file,
 * and deleting removes it if it exists. The class keeps no state besides the file name, so callers
 * pass the same folder to every call.
 */
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Core;
using System;
using System.IO;

namespace LORRILIA.Modules.Checkup.Data
{
    class SnapshotData : ISnapshotData
    {
        #region Fields
        private static String SNAPSHOT_BASELINE_FILENAME = "baseline.json";
        #endregion

        #region Methods
        public string ReadBaselineFile(string path)
        {
            string strJson = null;

            string baselinePath = System.IO.Path.Combine(path, SNAPSHOT_BASELINE_FILENAME);
            if (File.Exists(baselinePath))
            {
                StreamReader strReader = new StreamReader(baselinePath, System.Text.Encoding.UTF8);
                strJson = strReader.ReadToEnd();
                strReader.Close();
            }

            return strJson;
        }

        public void WriteBaselineFile(String json, String path)
        {
            // FileMode.Create truncates an existing baseline, so the new JSON fully replaces the
            // old.
            using (FileStream fs = File.Open(Path.Combine(path, SNAPSHOT_BASELINE_FILENAME), FileMode.Create))
            {
                using (StreamWriter strWriter = new StreamWriter(fs, System.Text.Encoding.UTF8))
                {
                    strWriter.Write(json);
                }
            }
        }

        public void DeleteBaselineFile(String path)
        {
            string filePath = System.IO.Path.Combine(path, SNAPSHOT_BASELINE_FILENAME);
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                // Delete errors go to ErrorHandler and are not rethrown to the caller.
                ErrorHandler.getInstance().Handle(e);
            }
        }

        #endregion
    }
}
