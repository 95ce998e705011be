/*
 * Reads the machine's total physical memory from WMI into a dictionary keyed by property name. Any
 * query failure gives an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Mibevex.Sun.CrashReport.Logic
{
    public class RamInfo
    {
        /// <summary>
        /// Errors are swallowed, and null or blank values are skipped. If several results carry the
        /// property, Add throws on the duplicate key, so only the first value is kept.
        /// </summary>
        private static void AddInformation(string property, Dictionary<string, string> to, ManagementObject obj)
        {
            try
            {
                var dataPropertyObj = obj[property];
                if (dataPropertyObj != null)
                {
                    var data = dataPropertyObj.ToString();
                    if (!String.IsNullOrWhiteSpace(data))
                        to.Add(property, data);
                }
            }
            catch { }
        }
        public static Dictionary<string,string> Read()
        {
            ManagementObjectCollection managementResults;
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                // Win32_ComputerSystem exposes TotalPhysicalMemory in bytes.
                var s = new ManagementObjectSearcher("select * from Win32_ComputerSystem");
                managementResults = s.Get();
            }
            catch
            {
                return result;
            }

            foreach (ManagementObject obj in managementResults)
            {
                AddInformation("TotalPhysicalMemory", result, obj);
            }
            return result;
        }
    }
}
