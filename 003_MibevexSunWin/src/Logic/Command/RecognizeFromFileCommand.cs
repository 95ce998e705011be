/*
 * Starts recognition of the file held by the shared RecognizeFromFile service. It mirrors that
 * service's CanRun flag as its own executability.
 */
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.Service;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class RecognizeFromFileCommand: BaseCommand
    {
        private readonly RecognizeFromFile recognizeFromFile;
        private readonly ILogger<RecognizeFromFileCommand> logger;

        public RecognizeFromFileCommand(RecognizeFromFile recognizeFromFile, ILogger<RecognizeFromFileCommand> logger)
        {
            this.recognizeFromFile = recognizeFromFile;
            this.logger = logger;
            // Any property change on the service raises CanExecuteChanged, so bound controls
            // re-query CanRun.
            recognizeFromFile.PropertyChanged += (s, e) => InvokeCanExecuteChangedEvent();
        }

        public override bool CanExecute(object parameter)
        {
            return recognizeFromFile.CanRun;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation($"Executing command: Start Recognize From File: {recognizeFromFile.File}");

            // Run is started on the thread pool, and the task is not awaited, so Execute returns
            // at once.
            Task.Run(recognizeFromFile.Run);
        }
    }
}
