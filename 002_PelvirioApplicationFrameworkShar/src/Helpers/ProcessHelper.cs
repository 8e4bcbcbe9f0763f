using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    public static class ProcessHelper
    {
        /// <summary>
        /// The processes among those given that the named user runs (on a terminal server each user
        /// has their own copy of a program).
        /// </summary>
        public static IEnumerable<Process> GetProcessesForOwner(IEnumerable<Process> processes, string user)
        {
            return processes.Where(p => string.Equals(GetProcessOwner(p.Id), user, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private static string GetProcessOwner(int processId)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Process WHERE ProcessId = {processId}"))
            {
                foreach (ManagementObject process in searcher.Get())
                {
                    var owner = new string[2];
                    if (Convert.ToInt32(process.InvokeMethod("GetOwner", owner)) == 0)
                    {
                        return owner[0];
                    }
                }
            }
            return null;
        }
    }
}
