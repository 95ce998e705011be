using System.IO;

namespace Mibevex.SunWin.Logic.LocalInference;

/// <summary>
/// One installed version of a local worker: its folder holds the worker executable.
/// </summary>
public sealed record LocalWorkerInstallation(
    string WorkerType,
    string ExecutablePath,
    Version Version,
    string? ProductVersion)
{
  /// <summary>The folder of the worker executable.</summary>
  public string InstallFolder => Path.GetDirectoryName(ExecutablePath)!;

  /// <summary>The name of the installation folder, unique in the workers folder.</summary>
  public string Id => Path.GetFileName(InstallFolder);

  public override string ToString() => $"{WorkerType} {Version} in '{InstallFolder}'";
}
