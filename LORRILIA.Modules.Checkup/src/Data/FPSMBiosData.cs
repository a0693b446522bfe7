using System.Diagnostics;
using System.IO;
using LORRILIA.Core;
using LORRILIA.Modules.Checkup.DataInterface;

namespace LORRILIA.Modules.Checkup.Data
{
    internal class FPSMBiosData : IFPSMBiosData
    {
        public string GetFPSMBiosInfo()
        {
            string result = string.Empty;

            string fpSmBiosPath = Path.Combine(Util.LORRILIAAppPath, "fp_smbios.exe");

            ProcessStartInfo info = new ProcessStartInfo(fpSmBiosPath);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.CreateNoWindow = true;
            StreamWriter writer = null;
            StreamReader reader = null;

            using (Process process = Process.Start(info) )
            {
                writer = process.StandardInput;
                reader = process.StandardOutput;
                writer.Close();

                result = reader.ReadToEnd();
            }
            return result;
        }
    }
}
