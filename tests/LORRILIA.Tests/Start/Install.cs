using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace LORRILIA.Tests.Start
{
    /// <summary>
    /// A copy of the install the build writes (build/), whose start runs as a process of its own,
    /// with the test run's registry (MONO_REGISTRY_PATH).
    /// </summary>
    internal sealed class Install
    {
        public static readonly string RepositoryRoot = FindRepositoryRoot();

        public readonly string Root = Path.Combine(TestEnvironment.Root, "install-" + Guid.NewGuid().ToString("N"));

        public Install()
        {
            string build = Path.Combine(RepositoryRoot, "build");
            foreach (string file in Directory.GetFiles(build, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Root, file.Substring(build.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public int Run(string arguments, out string output, out string error)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Root, "App", "LORRILIA.exe") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Starts the web-services stand-in on a free port with the given data file, and points this install's
        /// lorriliaUrls.xml at it (again, when it is started once more).
        /// </summary>
        public Process StartWebServices(string dataFile)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string urls = Path.Combine(Root, "lorriliaUrls.xml");
            File.WriteAllText(urls, Regex.Replace(File.ReadAllText(urls), @"127\.0\.0\.1:\d+", "127.0.0.1:" + port));
            Process webServices = Process.Start(new ProcessStartInfo("mono", Path.Combine(Root, "App", "LORRILIA.WebServices.exe") + " " + dataFile + " " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            webServices.StandardOutput.ReadLine(); // "Listening on ..."
            return webServices;
        }

        private static string FindRepositoryRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "build", "lorriliaConfig.xml")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
