/*
 * Uses WMI to collect the command line of each process whose Caption equals the given name. Any
 * error is passed to ErrorHandler, and the lines gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;

namespace LORRILIA.Modules.Diagnostic.Business
{
	internal class ProcessBusiness
	{
		public List<string> GetRunningProcessInformation(string processName)
		{
			List<string> list = new List<string>();
			try
			{
				// Null becomes empty, and backslashes and double quotes are escaped so the name
				// stays inside the WQL double-quoted literal.
				string escapedName = (processName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT CommandLine FROM  Win32_Process WHERE Caption = \"" + escapedName + "\"");
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
					object commandLine = managementObject["CommandLine"];
					if (commandLine != null)
					{
						list.Add(commandLine.ToString());
					}
				}
			}
			catch (Exception handle)
			{
				ErrorHandler.getInstance().Handle(handle);
			}
			return list;
		}
	}
}
