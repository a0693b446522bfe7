using System.Diagnostics;
using System.IO;
using LORRILIA.Core;
using LORRILIA.Core.Validation;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// The hardware scan's business, with what its callers use: the diagnostics tool's process name and path in the
    /// install, whether the HardwareScan policy lets the user see the scan, and stopping a running tool.
    /// </summary>
    internal class DiagBusiness
    {
        private const string CLI_PROCESS_NAME = "ldiag";

        public bool cliProcessRun;

        public DiagBusiness()
        {
        }

        public static string GetCLIProcessName()
        {
            return CLI_PROCESS_NAME;
        }

        public string GetCLIPath()
        {
            return Path.Combine(Util.LORRILIAAppPath, CLI_PROCESS_NAME + ".exe");
        }

        public bool IsValid()
        {
            return ValidationHelper.UserHasAccess("HardwareScan", "ShowHardwareScan", new[] { PolicyState.Enabled, PolicyState.Undefined });
        }

        public void StopDiag()
        {
            foreach (Process process in Process.GetProcessesByName(GetCLIProcessName()))
            {
                process.Kill();
            }
            cliProcessRun = false;
        }
    }
}
