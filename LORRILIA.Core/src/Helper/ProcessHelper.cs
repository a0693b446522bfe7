using System.Diagnostics;

namespace LORRILIA.Core.Helper
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Runs a program without a window, waits for it to end and returns what it wrote.
        /// </summary>
        public static void StartAndReadOutput(string executable, string arguments, out string output, out string errorOutput)
        {
            var startInfo = new ProcessStartInfo(executable, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(startInfo))
            {
                var errorReading = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd();
                errorOutput = errorReading.Result;
                process.WaitForExit();
            }
        }
    }
}
