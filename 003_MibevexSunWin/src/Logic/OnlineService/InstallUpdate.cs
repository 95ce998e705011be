/*
 * Writes a downloaded MSI installer to disk under the work folder and launches it without waiting,
 * in per-user or per-machine mode. The version-derived file name is validated first, then that
 * version's folder is recreated and the bytes are saved through a temp-file swap. The cancellation
 * token is checked between these stages, so a cancel stops everything before launch.
 */
using Mibevex.Master.ApiClient;
using Mibevex.SunWin.Logic.Interface;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.IO;

namespace Mibevex.SunWin.Logic.OnlineService;

public class InstallUpdate : IInstallUpdate
{
    private readonly ApplicationInformation applicationInformation;
    private readonly ILogger<InstallUpdate> logger;

    public InstallUpdate(ApplicationInformation applicationInformation, ILogger<InstallUpdate> logger)
    {
        this.applicationInformation = applicationInformation;
        this.logger = logger;
    }

    public void RunInstaller(WindowsClientUpdate update, byte[] installerBytes, bool isPerUserInstallation, CancellationToken cancellationToken)
    {
        // The version comes from the update data, so the name is checked before it is used in
        // paths. For example, a version containing a path separator makes GetFileName differ from
        // the name, and the check throws.
        string installerName = $"Mibevex SUN v{update.Version}.msi";
        EnsurePlainFileName(installerName);
        // The folder is itself named after the installer, so the file ends up at
        // Workfolder/Update/<name>/<name>.
        string updateDirectory = Path.Combine(applicationInformation.Workfolder, "Update", installerName);
        string installer = Path.Combine(updateDirectory, installerName);

        // Because the folder is recreated empty, Save never finds an existing installer here and
        // takes its plain move branch.
        PrepareUpdateDirectory(updateDirectory);
        cancellationToken.ThrowIfCancellationRequested();

        SaveInstaller(installerBytes, installer);
        cancellationToken.ThrowIfCancellationRequested();
        if (isPerUserInstallation)
        {
            RunPerUserInstallation(installer);
        }
        else
        {
            RunPerMachineInstallation(installer);
        }
    }

    private static void EnsurePlainFileName(string name)
    {
        if (string.IsNullOrEmpty(name) || name != Path.GetFileName(name) || name == "." || name == ".."
            || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            throw new InvalidOperationException($"Invalid update installer name: {name}");
        }
    }

    private void PrepareUpdateDirectory(string updateDirectory)
    {
        if (Directory.Exists(updateDirectory))
        {
            logger.LogInformation("Deletes folder to ensure old installers will be cleaned up: " + updateDirectory);
            Directory.Delete(updateDirectory, true);
        }

        logger.LogInformation("Creates folder: " + updateDirectory);
        Directory.CreateDirectory(updateDirectory);
    }

    private void SaveInstaller(byte[] installerBytes, string toFile)
    {
        logger.LogInformation("Saves the update installer to: " + toFile);
        Save(toFile, (tempFile) =>
        {
            File.WriteAllBytes(tempFile, installerBytes);
        });
    }

    private void RunPerMachineInstallation(string installer)
    {
        // The installer path is made absolute and quoted, since the file name itself contains
        // spaces. ALLUSERS=1 asks msiexec for a machine-wide install.
        ProcessStartInfo startInfo = new ProcessStartInfo
        {
            FileName = "msiexec.exe",
            UseShellExecute = true,
            Arguments = $"/i \"{Path.GetFullPath(installer)}\" ALLUSERS=1",
            WorkingDirectory = Path.GetDirectoryName(installer)
        };
        logger.LogInformation($"Runs the installer as per machine installation: '{startInfo.FileName} {startInfo.Arguments}'");

        // Disposing only releases the Process object; the installer keeps running and is not
        // awaited.
        using (var process = new Process() { StartInfo = startInfo })
        {
            process.Start();
        }
    }

    private void RunPerUserInstallation(string installer)
    {
        // The .msi is opened through the shell, so the system's file association for MSI packages
        // launches it with no extra arguments.
        ProcessStartInfo startInfo = new ProcessStartInfo
        {
            FileName = installer,
            Arguments = "",
            UseShellExecute = true,
            WorkingDirectory = Path.GetDirectoryName(installer)
        };
        logger.LogInformation($"Runs the installer as per user installation: '{startInfo.FileName}'");

        using (var process = new Process() { StartInfo = startInfo })
        {
            process.Start();
        }
    }

    /// <summary>
    /// Writes through saveAction to file.temp, then swaps it in. An existing file is moved to
    /// file.old, the temp file takes its name, and the old copy is deleted. Leftover .temp or .old
    /// files from an earlier run are removed first so the moves cannot collide.
    /// </summary>
    private void Save(string file, Action<string> saveAction)
    {
        string tempFile = file + ".temp";
        string oldTempFile = file + ".old";
        if (File.Exists(tempFile))
        {
            File.Delete(tempFile);
        }
        if (File.Exists(oldTempFile))
        {
            File.Delete(oldTempFile);
        }

        saveAction(tempFile);

        if (File.Exists(file))
        {
            File.Move(file, oldTempFile);
            File.Move(tempFile, file);
            File.Delete(oldTempFile);
        }
        else
        {
            File.Move(tempFile, file);
        }
    }
}
