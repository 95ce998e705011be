using Mibevex.SunWin.Logic.LocalInference;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.ViewModel
{
   public sealed partial class LocalInferenceViewModel
   {
      /// <summary>
      /// Starts a worker and selects it once it shows in the tree. A worker that could not be
      /// started is reported to the user.
      /// </summary>
      private async Task StartAndReportAsync(LocalWorkerInstallation installation, LocalWorkerStartOptions options) {
         logger.LogInformation("User action: start a worker of {Installation}", installation);
         selectNextNewWorker = true;
         try {
            await manager.StartWorkerAsync(installation, options);
         } catch (LocalWorkerStartException e) {
            logger.LogWarning(e, "Local worker of {Installation} could not be started", installation);
            selectNextNewWorker = false;
            await ui.ShowErrorAsync("The worker did not start", e.Message +
               (e.ExitCode is int exitCode ? $" (exit code {exitCode})." : ".") + "\n\nIts log file tells more.");
         } finally {
            RefreshWorkers();
         }
      }
   }
}
