/*
 * Returns the command lines of all running processes whose caption equals a given name, queried
 * through WMI Win32_Process.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class ProcessBusiness
    {
        public List<String> GetRunningProcessInformation(string processName)
        {
            List<String> commandLine = new List<string>();

            try
            {
                // Backslashes are doubled and double quotes escaped so the name fits inside the
                // quoted WQL literal; for example, a"b becomes a\"b, and null is treated as empty.
                string escapedName = (processName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT CommandLine FROM  Win32_Process WHERE Caption = \"" + escapedName + "\"");
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Processes without a CommandLine are skipped. Any WMI failure is handed to
                    // ErrorHandler, and the lines gathered so far are returned.
                    if (obj["CommandLine"] != null)
                    {
                        commandLine.Add(obj["CommandLine"].ToString());
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            return commandLine;
        }
    }
}
