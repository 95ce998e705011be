/*
 * Runs an installer from downloaded bytes, either per user or for all users, and can be cancelled.
 */
using Mibevex.Master.ApiClient;
using System.Threading;

namespace Mibevex.SunWin.Logic.Interface;
public interface IInstallUpdate
{
  void RunInstaller(WindowsClientUpdate update, byte[] installerBytes, bool asPerUserInstallation, CancellationToken cancellationToken);
}
