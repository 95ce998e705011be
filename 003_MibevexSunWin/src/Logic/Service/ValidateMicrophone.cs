/*
 * Checks whether the microphone stored in UserInformation is still connected, and opens the
 * microphone check when it is not or when none was ever selected. It returns true only when a
 * connected input matches the stored one.
 */
using Mibevex.AudioIn;
using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Model;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace Mibevex.SunWin.Logic.Service;

public class ValidateMicrophone(UserInformation userInformation, OpenMicrophoneCheckCommand openMicrophoneCheckCommand, ILogger<ValidateMicrophone> logger)
{
    private readonly UserInformation userInformation = userInformation;
    private readonly OpenMicrophoneCheckCommand openMicrophoneCheckCommand = openMicrophoneCheckCommand;
    private readonly ILogger<ValidateMicrophone> logger = logger;

    public bool IsMicrophoneAvailable()
    {
        logger.LogInformation("Checks if the Microphone is available");
        if (userInformation.SelectedMicrophone != null)
        {
            logger.LogInformation($"Selected microphone: " +
                $"FriendlyName: {userInformation.SelectedMicrophone.FriendlyName}, " +
                $"ProductGuid: {userInformation.SelectedMicrophone.ProductGuid}, " +
                $"NameGuid: {userInformation.SelectedMicrophone.NameGuid}, " +
                $"ManufacturerGuid: {userInformation.SelectedMicrophone.ManufacturerGuid}, " +
                $"ProductName: {userInformation.SelectedMicrophone.ProductName}");

            // Matching uses the name, product and manufacturer GUIDs plus the product name, not
            // FriendlyName. If several inputs share these values, the first one wins.
            AudioInput? availableMicrophone = AudioInputs.GetAudioInputs().Where(
                mic => mic.NameGuid == userInformation.SelectedMicrophone.NameGuid &&
                mic.ProductGuid == userInformation.SelectedMicrophone.ProductGuid &&
                mic.ManufacturerGuid == userInformation.SelectedMicrophone.ManufacturerGuid &&
                mic.ProductName == userInformation.SelectedMicrophone.ProductName
            ).FirstOrDefault();
            if (availableMicrophone != null)
            {
                logger.LogInformation($"Microphone found {availableMicrophone.FriendlyName}, will continue be using this.");
                // The stored selection is replaced with the freshly enumerated input, so later
                // code works with the current device's data.
                userInformation.SelectedMicrophone = availableMicrophone;
                return true;
            }
            else
            {
                logger.LogInformation($"Failed to find microphone " +
                    $"{userInformation.SelectedMicrophone.FriendlyName}, " +
                    $"is it no longer connected to the computer?");

                // The localized text is used as a format string, with the missing device's
                // FriendlyName as its argument. When no microphone was selected before, the check
                // opens with a null message instead.
                string message = string.Format(Localize.Value<string>("MicrophoneCheckWindow.MicrophoneNotFound.Warninig"),
                    userInformation.SelectedMicrophone.FriendlyName);
                openMicrophoneCheckCommand.Execute(message);
            }
        }
        else
        {
            logger.LogInformation($"No microphone have previously been selected");
            openMicrophoneCheckCommand.Execute(null);
        }
        return false;
    }
}
