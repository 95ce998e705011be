/*
 * Turns starting the application at Windows logon on or off by creating or deleting a shortcut in
 * the current user's Startup folder. The initial IsEnabled value reflects whether that shortcut
 * already exists. Setting IsEnabled creates the shortcut through a hidden PowerShell process or
 * deletes the file directly.
 */
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;

namespace Mibevex.SunWin.Logic.Service;

public class StartOnWindowsBoot : BaseNotifyPropertyChanged
{
    private bool _IsEnabled;
    private readonly ApplicationInformation applicationInformation;
    private readonly ILogger<StartOnWindowsBoot> logger;

    public StartOnWindowsBoot(ApplicationInformation applicationInformation, ILogger<StartOnWindowsBoot> logger)
    {
        this.applicationInformation = applicationInformation;
        this.logger = logger;
        _IsEnabled = File.Exists(ShortcutFile);
    }

    public bool IsEnabled
    {
        get => _IsEnabled;
        set
        {
            // Enable or Disable runs on every set, even when the value is unchanged. Both check
            // the file first, so a repeated call leaves an existing or absent shortcut as it is.
            SetField(ref _IsEnabled, value);
            if (_IsEnabled)
            {
                Enable();
            }
            else
            {
                Disable();
            }
        }
    }

    private string ShortcutFile
    {
        get => Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.Startup), $"Mibevex SUN.lnk");
    }

    private void Enable()
    {
        if (File.Exists(ShortcutFile))
        {
            return;
        }

        string target = applicationInformation.ExeFile;
        logger.LogInformation($"Enables start up on Windows Boot by creating a shortcut file: " +
            $"ShortcutFile: {ShortcutFile}, TargetPath: {target}, IconLocation: {target}, WorkingDirectory: {applicationInformation.ExeDirectory}");

        CreateShortcut(ShortcutFile, target);
    }

    private void CreateShortcut(string shortcutFile, string shortcutTarget)
    {
        // Both paths are placed inside single-quoted PowerShell strings, where a single quote is
        // escaped by doubling it, so a'b becomes a''b.
        string powerShellCommand =
            $"-NoProfile -Command " +
            $"$TargetPath = '{shortcutTarget?.Replace("'", "''")}'; " +
            $"$ShortcutPath = '{shortcutFile?.Replace("'", "''")}'; " +
            $"$wShell = New-Object -ComObject WScript.Shell; " +
            $"$Shortcut = $wShell.CreateShortcut($ShortcutPath); " +
            $"$Shortcut.TargetPath = $TargetPath; " +
            $"$Shortcut.Save();";

        logger.LogInformation($"Runs powershell command to create shortcut: powershell {powerShellCommand}");

#pragma warning disable SYSLIB0006 // Type or member is obsolete
        using Process Process = new Process();
        Process.StartInfo.UseShellExecute = true;
        Process.StartInfo.FileName = "powershell";
        Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        Process.StartInfo.Arguments = powerShellCommand;
        // Start does not wait for PowerShell to finish, so the shortcut may appear only after the
        // setter has returned. Disposing the Process object does not stop the launched process.
        Process.Start();
#pragma warning restore SYSLIB0006 // Type or member is obsolete
    }

    private void Disable()
    {
        logger.LogInformation($"Disables start up on Windows Boot. Deletes shortcut file: {ShortcutFile}");
        if (File.Exists(ShortcutFile))
        {
            File.Delete(ShortcutFile);
        }
    }
}
