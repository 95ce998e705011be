using Mibevex.Master.ApiClient;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Interface;
/// <summary>
/// Callers can rely on GetUpdates returning the updates from newest to oldest: AutoUpdate installs
/// the first one and UpdateAvailableViewModel shows its version as the target.
/// </summary>
public interface IWindowsClientUpdateServer
{
  /// <summary> Get all applicable updates for the current version in order from the newest to the oldest </summary>
  Task<IEnumerable<WindowsClientUpdate>> GetUpdates(Version version);

  /// <summary> download the installer for the application. The download progress is reported to inform the user about the update process </summary>
  Task<byte[]> GetInstaller(WindowsClientUpdate update, IProgress<float> progress,
      CancellationToken cancellationToken);
}
