/*
 * Named set of speech commands that gathers the audio triggers of its enabled commands into
 * AcousticPronunciationAudioFile entries. Each trigger string goes through
 * AcousticPronunciationTrigger.TryGetAudio. Each match yields the decoded audio, the GUID as text
 * for Id, and a CreateTriggerName label for Text.
 */
using Mibevex.Sun.Shared.Logic;
using Microsoft.Extensions.Logging;

namespace Mibevex.Sun.Shared.SpeechCommands;

public record SpeechCommandsCollection(
    IEnumerable<SpeechCommand> SpeechCommands,
    string CollectionName)
{
    public List<AcousticPronunciationAudioFile> GetAcousticPronunciationAudioFiles(ILogger? logger = null)
    {
        var list = new List<AcousticPronunciationAudioFile>();
        foreach (var speechCommand in SpeechCommands)
        {
            // Disabled commands contribute nothing, even when they hold audio triggers.
            if (!speechCommand.IsEnabled)
            {
                continue;
            }

            foreach (var trigger in speechCommand.Triggers)
            {
                // Text and regex triggers fail TryGetAudio and are skipped.
                if (!AcousticPronunciationTrigger.TryGetAudio(trigger, out var acousticPronunciationTrigger) ||
                    acousticPronunciationTrigger is null)
                {
                    continue;
                }

                // AudioBytes decodes inside the try because TryGetAudio leaves base64 unchecked. A
                // FormatException skips only this trigger.
                try
                {
                    var idString = acousticPronunciationTrigger.Id.ToString();
                    var triggerText = AcousticPronunciationTrigger.CreateTriggerName(speechCommand, idString);
                    list.Add(new AcousticPronunciationAudioFile()
                    {
                        AudioFile = acousticPronunciationTrigger.AudioBytes,
                        Id = idString,
                        Text = triggerText,
                    });
                }
                catch (FormatException e)
                {
                    // Without a logger, the bad trigger is dropped silently.
                    if (logger != null)
                    {
                        logger.LogWarning(e,
                            "Skipped audio trigger {AudioTriggerId} with invalid base64 in speech command {SpeechCommand}",
                            acousticPronunciationTrigger.Id,
                            speechCommand.Name);
                    }
                }
            }
        }
        return list;
    }
}
