/*
 * An update prompt that waits for the user to accept offered updates, reports download progress,
 * exposes a rejection cancellation token and can be closed.
 */
using Mibevex.Master.ApiClient;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Interface;
public interface IUpdateAvailableUserInterface : IDisposable
{
  IProgress<float> DownloadProgress { get; }

  Task WaitForUserAcceptance(IEnumerable<WindowsClientUpdate> updates,
      bool isPerUserInstallation, Version fromVersion);

  CancellationToken GetUserRejectToken();

  void Close();
}
