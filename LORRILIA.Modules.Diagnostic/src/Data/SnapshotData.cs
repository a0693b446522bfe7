using System;
using System.IO;
using System.Text;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Data
{
    class SnapshotData : ISnapshotData
    {
        static string SNAPSHOT_BASELINE_FILENAME = "baseline.json";
        
        public string ReadBaselineFile(String path)
        {
            String baseline = null;
            String file = Path.Combine(path, SNAPSHOT_BASELINE_FILENAME);

            if (File.Exists(file))
            {
                StreamReader sr = new StreamReader(file, Encoding.UTF8);
                baseline = sr.ReadToEnd();
                sr.Close();
            }

            return baseline;
        }

        public void WriteBaselineFile(string json, String path)
        {
            using (FileStream fs = File.Open(Path.Combine(path, SNAPSHOT_BASELINE_FILENAME), FileMode.Create))
            using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
            {
                sw.Write(json);
            }
        }

        public void DeleteBaselineFile(string path)
        {
            string file = Path.Combine(path, SNAPSHOT_BASELINE_FILENAME);
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch(Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }
            
        }
    }
}
