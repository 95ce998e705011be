/*
 * Restores the Speechbar by running RestoreSpeechBar on the Speechbar's own dispatcher. Any
 * exception from that call is caught and logged as a warning instead of escaping Execute.
 */
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;
using System;
using System.Windows.Threading;

namespace Mibevex.SunWin.Logic.Command
{
    public class RestoreSpeechbarCommand : BaseCommand
    {
        private readonly ILogger<RestoreSpeechbarCommand> logger;
        private readonly Speechbar speechbar;

        public RestoreSpeechbarCommand(ILogger<RestoreSpeechbarCommand> logger, Speechbar speechbar)
        {
            this.logger = logger;
            this.speechbar = speechbar;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: RestoreSpeechbarCommand");
			try
			{
                // Invoke blocks until RestoreSpeechBar has run on the Speechbar's thread. An
                // exception from there, or from a dispatcher that can no longer run work,
                // propagates to the catch below.
                speechbar.Dispatcher.Invoke(() =>
                {
                    logger.LogInformation("Restores the Speechbar");
                    speechbar.RestoreSpeechBar();
                });
			}
			catch (Exception ex)
			{
                logger.LogWarning(ex, "Failed to restore the Speechbar. This may occour because the Speechbar have been closed doing shutdown.");
			}
        }
    }
}
