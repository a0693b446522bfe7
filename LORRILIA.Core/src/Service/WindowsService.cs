/*
 * Starts a Windows service with a fixed name and passes it the given parameters. When the service
 * controller throws InvalidOperationException, it waits one second and tries again, up to three
 * attempts. Start resets the retry counter, and StartService then calls itself on each retry.
 * tryCount and lastException are static, so every caller shares them. Any other exception goes
 * straight to the error handler.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

namespace LORRILIA.Core.Service
{
    public class WindowsService
    {
        private const string ServiceName = "LORRILIA.Services.SystemService";
        public const string START_PROXY = "StartProxy";
        public const string UPDATE_STATUS = "UpdateStatus";

        /// <summary>
        /// Counts failed attempts since the last Start call, and StartService compares it with
        /// MAX_TRIES.
        /// </summary>
        private static int tryCount = 0;
        private static InvalidOperationException lastException = null;
        private static readonly int MAX_TRIES = 3;
        private static readonly int WAIT_TIME = 1000;

        public static void Start(string[] parameters)
        {
            tryCount = 0;
            StartService(parameters);
        }

        private static void StartService(string[] parameters)
        {
            if (tryCount < MAX_TRIES)
            {
                try
                {
                    ServiceController serviceController = new ServiceController(ServiceName);
                    Process[] processes = Process.GetProcessesByName(ServiceName);
                    // If a process with the service's name is running, the code waits up to ten
                    // seconds for the service to report Stopped before starting it.
                    if (processes != null && processes.Length > 0)
                    {
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
                    }
                    serviceController.Start(parameters);
                }
                catch (InvalidOperationException e)
                {
                    lastException = e;
                    tryCount++;

                    Thread.Sleep(WAIT_TIME);
                    Logger.GetInstance().Info("Cannot run the service now. Trying again: " + tryCount);
                    // Retries by recursion, with at most three nested calls. After three failures
                    // the else branch logs and passes on the last InvalidOperationException.
                    StartService(parameters);
                }
#pragma warning disable CC0004
                catch (Exception e)
#pragma warning restore CC0004
                {
                    ErrorHandler.getInstance().Handle(e);
                }

            }
            else
            {
                Logger.GetInstance().Info("Unable to execute the service.");
                ErrorHandler.getInstance().Handle(lastException);
            }
        }
    }
}
