/*
 * Collects processor details from the Windows WMI class Win32_Processor into a flat name-to-text
 * dictionary. Read runs one query and gets back an empty dictionary if the query itself fails. It
 * then copies a fixed set of properties from each processor object through AddInformation.
 * AddInformation skips any property that is missing, null, blank or fails to read, so the result
 * holds only the values that could be read. Keys are the property names exactly as written in
 * Read.
 */
using System.Management;

namespace Mibevex.Sun.CrashReport.Logic;

public class CpuInfo
{
    /// <summary>
    /// See https://docs.microsoft.com/en-us/windows/win32/cimwin32prov/win32-processor
    /// </summary>
    public static Dictionary<string, string> Read()
    {
        Dictionary<string, string> result = new();


        ManagementObjectCollection information;
        try
        {
            ManagementObjectSearcher searcher = new("select * from Win32_Processor");
            information = searcher.Get();
        }
        catch
        {
            return result;
        }

        // Keys carry no processor index, so on a machine with several processors a second Add for
        // the same name throws inside AddInformation and is swallowed, and the first processor's
        // values are kept.
        foreach (ManagementObject obj in information)
        {
            AddInformation("Name", result, obj);
            AddInformation("NumberOfCores", result, obj);
            AddInformation("NumberOfLogicalProcessors", result, obj);

            AddInformation("Description", result, obj);
            AddInformation("Caption", result, obj);
            AddInformation("PowerManagementSupported", result, obj);

            AddInformation("Processorid", result, obj);
            AddInformation("ProcessorType", result, obj);
            AddInformation("Revision", result, obj);
            AddInformation("Role", result, obj);
            AddInformation("SocketDesignation", result, obj);
            AddInformation("Status", result, obj);
            AddInformation("Stepping", result, obj);
            AddInformation("Version", result, obj);
            AddInformation("AddressWidth", result, obj);
            AddInformation("Architecture", result, obj);
            AddInformation("DataWidth", result, obj);
            AddInformation("DeviceID", result, obj);
            AddInformation("Family", result, obj);
            AddInformation("L2CacheSize", result, obj);
            AddInformation("L3CacheSize", result, obj);
            AddInformation("CreationClassName", result, obj);
            AddInformation("Manufacturer", result, obj);
        }

        return result;
    }

    /// <summary>
    /// Reading a property the WMI object does not expose throws, and so does adding a key that
    /// already exists; the empty catch turns both into a silent skip.
    /// </summary>
    private static void AddInformation(string property, Dictionary<string, string> to, ManagementObject obj)
    {
        try
        {
            string? value = obj[property]?.ToString();
            if (!string.IsNullOrWhiteSpace(value))
                to.Add(property, value);
        }
        catch
        {
            //Ignored!
        }
    }
}
