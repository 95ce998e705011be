/*
 * Minimizes the Speechbar by running MinimizeSpeechBar through the window's Dispatcher, so the
 * call runs on the thread that owns the window whatever thread Execute is called from.
 */
using System;
using Mibevex.SunWin.View;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class MinimizeSpeechbarCommand : BaseCommand
    {
        private readonly ILogger<MinimizeSpeechbarCommand> logger;
        private readonly Speechbar speechbar;

        public MinimizeSpeechbarCommand(ILogger<MinimizeSpeechbarCommand> logger, Speechbar speechbar)
        {
            this.logger = logger;
            this.speechbar = speechbar;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation("Executes command: MinimizeSpeechbarCommand");

            try
            {
                // Invoke blocks until the delegate has run. Any exception, such as one from a
                // window already gone, is logged as a warning instead of propagating.
                speechbar.Dispatcher.Invoke(() =>
                {
                    logger.LogInformation("Minimizes the Speechbar");
                    speechbar.MinimizeSpeechBar();
                });
            } catch (Exception e)
            {
                logger.LogWarning(e, "Failed to minimize the Speechbar. This may occour because the Speechbar have been closed doing shutdown.");
            }
        }
    }
}
