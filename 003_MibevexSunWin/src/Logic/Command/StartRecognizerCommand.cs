/*
 * Starts live recognition on the thread pool and blocks re-entry while a run is active. A private
 * IsRunning flag raises CanExecuteChanged whenever it changes. CanExecute combines that flag with
 * the service's CanStart, and changes to the service's properties trigger a re-query too.
 */
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class StartRecognizerCommand : BaseCommand
    {
        private bool _IsRunning;
        /// <summary>
        /// Setting this always raises CanExecuteChanged, so the flag is both the re-entry guard and
        /// a trigger for UI re-query.
        /// </summary>
        private bool IsRunning
        {
            get => _IsRunning;
            set
            {
                _IsRunning = value;
                InvokeCanExecuteChangedEvent();
            }
        }
        private readonly Mibevex.SunWin.Logic.Service.LiveRecognition liveRecognition;
        private readonly ILogger<StartRecognizerCommand> logger;

        public StartRecognizerCommand(Service.LiveRecognition liveRecognition, ILogger<StartRecognizerCommand> logger)
        {
            this.liveRecognition = liveRecognition;
            this.logger = logger;
            liveRecognition.PropertyChanged += (s, e) => InvokeCanExecuteChangedEvent();
        }

        public override bool CanExecute(object parameter)
        {
            // Both conditions must hold. CanStart comes from the service, and IsRunning covers the
            // time between Execute and the end of Run.
            return this.liveRecognition.CanStart && !IsRunning;
        }

        public override void Execute(object parameter)
        {
            // Guards direct calls that bypass CanExecute, so a second Execute during a run returns
            // without starting another.
            if (IsRunning)
            {
                return;
            }

            logger.LogInformation($"Executing command: Start recording");

            // Set before the task is queued, so a call arriving right after this one already sees
            // it as running.
            IsRunning = true;

            Task.Run(async () =>
            {
                try
                {
                    await liveRecognition.Run();
                }
                finally
                {
                    // The finally block clears the flag even when Run throws, so the command
                    // becomes executable again.
                    IsRunning = false;
                }
            });
        }
    }
}
