/*
 * Forces the running file recognition to stop. The command is executable only while the shared
 * RecognizeFromFile service reports the Dictating or Eos state, and any property change on the
 * service raises CanExecuteChanged.
 */
using System;
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class StopRecognizeFromFileCommand: BaseCommand
    {
        private readonly RecognizeFromFile recognizeFromFile;
        private readonly ILogger<StopRecognizeFromFileCommand> logger;

        public StopRecognizeFromFileCommand(RecognizeFromFile recognizeFromFile, ILogger<StopRecognizeFromFileCommand> logger)
        {
            this.recognizeFromFile = recognizeFromFile;
            this.logger = logger;
            recognizeFromFile.PropertyChanged += (s, e) => InvokeCanExecuteChangedEvent();
        }

        public override bool CanExecute(object parameter)
        {
            // Executable only in those two states. Every other RecognizerState disables the
            // command.
            return recognizeFromFile.State == RecognizerState.Dictating || recognizeFromFile.State == RecognizerState.Eos;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation($"Executing command: Stop Recognize From File");

            // ForceStopAsync runs on the thread pool and isn't awaited, so Execute returns before
            // the stop completes.
            Task.Run(async () =>
            {
                await recognizeFromFile.ForceStopAsync();
            });
        }
    }
}
