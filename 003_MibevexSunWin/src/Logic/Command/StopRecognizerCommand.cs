/*
 * Stops live recognition in the way chosen by the user's LiveRecognitionStoppingType setting.
 * StopImmediately calls ForceStopAsync in the background, and WaitForRecognition calls Stop on the
 * calling thread. The command is executable only while the service is in the Dictating state, and
 * any change to the service's properties raises CanExecuteChanged.
 */
using System;
using System.Threading.Tasks;
using Mibevex.SunWin.Logic.Service;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.Command
{
    public class StopRecognizerCommand : BaseCommand
    {
        private readonly Mibevex.SunWin.Logic.Service.LiveRecognition liveRecognition;
        /// <summary>
        /// The stopping type is read from here on each Execute, so a changed setting applies at the
        /// next stop.
        /// </summary>
        private readonly UserInformation userInformation;
        private readonly ILogger<StopRecognizerCommand> logger;

        public StopRecognizerCommand(Mibevex.SunWin.Logic.Service.LiveRecognition liveRecognition, UserInformation userInformation, ILogger<StopRecognizerCommand> logger)
        {
            this.liveRecognition = liveRecognition;
            this.userInformation = userInformation;
            this.logger = logger;
            liveRecognition.PropertyChanged += (s, e) => InvokeCanExecuteChangedEvent();
        }

        public override bool CanExecute(object parameter)
        {
            // Only the Dictating state enables the command.
            return liveRecognition.State == RecognizerState.Dictating;
        }

        public override void Execute(object parameter)
        {
            logger.LogInformation($"Executing command: Stop recording - {userInformation.LiveRecognitionStoppingType}");


            // Fire-and-forget: the forced stop runs on the thread pool and Execute returns at
            // once.
            if (userInformation.LiveRecognitionStoppingType == LiveRecognitionStoppingType.StopImmediately)
            {
                Task.Run(async () =>
                {
                    await liveRecognition.ForceStopAsync();
                });
            }
            else if (userInformation.LiveRecognitionStoppingType == LiveRecognitionStoppingType.WaitForRecognition)
            {
                // Unlike the branch above, this runs synchronously on the caller's thread.
                liveRecognition.Stop();
            }
            else
            {
                // Any other enum value, such as an integer cast to the enum, throws
                // NotSupportedException. The message includes the value's number and name.
                throw new NotSupportedException(
                    $"Unsupported live recognition stopping type: {(int)userInformation.LiveRecognitionStoppingType} - {userInformation.LiveRecognitionStoppingType}. " +
                    $"Valid values are: {(int)LiveRecognitionStoppingType.StopImmediately} - {LiveRecognitionStoppingType.StopImmediately}{(int)LiveRecognitionStoppingType.WaitForRecognition} - {LiveRecognitionStoppingType.WaitForRecognition}");
            }
        }
    }
}
