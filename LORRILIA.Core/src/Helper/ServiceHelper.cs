using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using LORRILIA.Core.Helper;

namespace LORRILIA.Core.Helper
{
    public class ServiceHelper
    {
        /// <summary>
        /// List of known services
        /// </summary>
        private static string[] knownServices = new string[]
        {
            ServiceHelper.SERVICE_NAME,
            ServiceHelper.LEGACY_SERVICE_NAME
        };
        private const string INSTALL_SERVICE_BAT = "installService.bat";
        public const string SERVICE_NAME = "LORRILIA.Services.SystemService";
        public const string SERVICE_EXE_NAME = "LORRILIA.Services.SystemService.exe";
        public const string LEGACY_SERVICE_NAME = "LORRILIAWinService";

        /// <summary>
        /// Determine if the service is one of the windows service known by LORRILIA
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        private static bool IsServiceAllowed(string serviceName)
        {
            bool serviceAllowed = false;
            foreach (string allowedServiceName in knownServices)
            {
                if (StringHelper.Equals(serviceName, allowedServiceName))
                {
                    serviceAllowed = true;
                    break;
                }
            }
            return serviceAllowed;
        }

        /// <summary>
        /// Install the service exe as a windows service in the local computer. 
        /// </summary>
        /// <param name="executable">the file name of the windows service being installed</param>
        public static void InstallWindowsService(string executable)
        {
            string processPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, INSTALL_SERVICE_BAT);
            string executablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, executable);
            string safeCaseExecutablePath = Path.GetFullPath(executablePath);
            
            if (safeCaseExecutablePath != executablePath)
            {
                Logger.GetInstance().Warn("Impossible to install service with executable path: " + executable);
                return;
            }

            Logger.GetInstance().Info(true,"Process path: " + processPath);
            Logger.GetInstance().Info(true,"Arguments: " + "\"" + safeCaseExecutablePath + "\"");

            ProcessStartInfo serviceProcessStartInfo = new ProcessStartInfo
            {
                FileName = processPath,
                Arguments = "\"" + safeCaseExecutablePath + "\"",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = false
            };

            Process serviceProcess = Process.Start(serviceProcessStartInfo);
            serviceProcess.WaitForExit();
        }

        /// <summary>
        /// Stop the local windows service. The service name must be one of the services listed as knownServices 
        /// </summary>
        /// <param name="serviceName">A service that is one of the services listed as knownServices</param>
        public static void StopWindowsService(string serviceName)
        {
            if (!IsServiceAllowed(serviceName))
            {
                Logger.GetInstance().Warn("Impossible to stop unknown service: " + serviceName);
                return;
            }

            // Stop service
            ProcessStartInfo stopServiceProcessStatInfo = new ProcessStartInfo
            {
                FileName = "net.exe",
                Arguments = "stop " + serviceName,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = false
            };

            Process stopServiceProcess = Process.Start(stopServiceProcessStatInfo);
            stopServiceProcess.WaitForExit();
        }

        /// <summary>
        /// Uninstall the local windows service. The service name must be one of the services listed as knownServices 
        /// </summary>
        /// <param name="serviceName">A service that is one of the services listed as knownServices</param>
        public static void UninstallWindowsService(string serviceName)
        {
            if (!IsServiceAllowed(serviceName))
            {
                Logger.GetInstance().Warn("Impossible to uninstall unknown service: " + serviceName);
                return;
            }

            // Uninstall service
            ProcessStartInfo uninstallServiceProcessStartInfo = new ProcessStartInfo
            {
                FileName = "sc.exe",
                Arguments = "delete " + serviceName,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = false
            };
            Process unistallServiceProcess = Process.Start(uninstallServiceProcessStartInfo);
            unistallServiceProcess.WaitForExit();
        }

    }
}
