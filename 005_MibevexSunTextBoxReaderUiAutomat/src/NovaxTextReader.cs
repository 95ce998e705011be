using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Automation;
using System.Windows.Automation.Text;
using Mibevex.Sun.TextBoxReader;

namespace Mibevex.Sun.TextBoxReader.UiAutomation;

/// <summary>
/// Reader that identifies the novax target process. GetTextBox always returns a default, empty
/// TextBoxResult.
/// </summary>
public class NovaxTextReader : ITextBoxReader
{
    private const uint ROLE_SYSTEM_CLIENT = 10;
    
    public TextBoxResult GetTextBox()
    {
        return new TextBoxResult();
    }
    
    /// <summary>
    /// Checks if the given element is from a novax application
    /// </summary>
    /// <param name="element">the element to check id</param>
    /// <param name="log">stringbuilder for collecting logs</param>
    /// <returns>True if element is in novax application</returns>
    private bool IsInNovaxApplication(
        AutomationElement element, StringBuilder log)
    {
        var processID = element.Current.ProcessId;
        // GetProcessById throws if the process has already exited. MainModule can be null, so the
        // file-name check then compares null and fails.
        using (Process p = Process.GetProcessById(processID))
        {
            // Logs the actual and expected names together so a failed match can be read straight
            // from the log.
            log.AppendLine($"Process id: {processID}, Process name: '{p.ProcessName}', Exe file: {p.MainModule?.FileName}");
            log.AppendLine("Supported Exe file: 'novax.exe', Supported process name: 'novax'");
            // Exe file name must be novax.exe and process name be novax
            return Path.GetFileName(p.MainModule?.FileName)?.ToLower() == "novax.exe" &&
                   p.ProcessName.ToLower() == "novax";
        }
    }
}
