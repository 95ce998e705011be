/*
 * Reads and writes the JSON trigger strings that carry base64 audio plus a GUID, and builds a
 * label for them. TryGetAudio accepts a stored trigger only when type is "audio", audio is a
 * non-empty string and id parses to a non-empty GUID. Serialize writes that same shape. Base64 is
 * not checked while parsing: AudioBytes decodes on each access, so a bad payload first throws
 * FormatException there.
 */
using Mibevex.Sun.Shared.Logic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Mibevex.Sun.Shared.SpeechCommands;

/// <summary>
/// Parsed form of a trigger string that holds raw audio.
/// Stored as opaque JSON in SpeechCommand.Triggers:
///   {"type":"audio","audio":"&lt;base64 WAV&gt;","id":"&lt;guid&gt;"}
/// </summary>
public partial class AcousticPronunciationTrigger
{
    public AcousticPronunciationTrigger(string audio, Guid id)
    {
        Audio = audio;
        Id = id;
    }

    public Guid Id { get; }
    public string Audio { get; }

    /// <summary>
    /// Decoded raw audio bytes.
    /// </summary>
    public byte[] AudioBytes => Convert.FromBase64String(Audio);

    public static bool TryGetAudio(string? value, out AcousticPronunciationTrigger? acousticPronunciationTrigger)
    {
        acousticPronunciationTrigger = null;
        // Text and regex triggers fail this first-character check and are rejected without any
        // JSON parsing. JSON that starts with whitespace is rejected too.
        if (string.IsNullOrEmpty(value) || value[0] != '{')
        {
            return false;
        }

        try
        {
            using var document = JsonDocument.Parse(value);
            var root = document.RootElement;
            if (!root.TryGetProperty("type", out var typeProp) ||
                typeProp.ValueKind != JsonValueKind.String ||
                typeProp.GetString() != "audio")
            {
                return false;
            }

            if (!root.TryGetProperty("audio", out var audioProp) ||
                audioProp.ValueKind != JsonValueKind.String)
            {
                return false;
            }

            var audio = audioProp.GetString();
            Guid? id = null;
            // A missing, non-string or unparseable id leaves id null, and the check below then
            // returns false even when audio is present.
            if (root.TryGetProperty("id", out var idProp) &&
                idProp.ValueKind == JsonValueKind.String &&
                Guid.TryParse(idProp.GetString(), out var parsedId))
            {
                id = parsedId;
            }

            if (!string.IsNullOrEmpty(audio) && id.HasValue && id.Value != Guid.Empty)
            {
                acousticPronunciationTrigger = new AcousticPronunciationTrigger(audio, id.Value);
                return true;
            }

            return false;
        }
        catch (JsonException)
        {
            // Malformed JSON counts as "not an audio trigger" rather than as an error.
            return false;
        }
    }

    /// <summary>
    /// Serializes PCM WAV bytes for storage in SpeechCommand.Triggers.
    /// </summary>
    public static string Serialize(byte[] wavAudio, Guid id)
    {
        return JsonSerializer.Serialize(new
        {
            type = "audio",
            audio = Convert.ToBase64String(wavAudio),
            id
        });
    }

    /// <summary>
    /// Label that identifies an acoustic pronunciation trigger of a speech command.
    /// </summary>
    public static string CreateTriggerName(SpeechCommand speechCommand, string triggerId)
    {
        // Example: a command named "Open file!" gives "$Open-file-:" followed by triggerId and
        // ":acoustic-pronunciation#".
        return $"${Sanitize(speechCommand.Name)}:{triggerId}:acoustic-pronunciation#";
    }

    private static string Sanitize(string input)
    {
        return SanitizeRegex().Replace(input, "-");
    }

    /// <summary>
    /// Each disallowed character becomes its own hyphen and runs are not collapsed, so "a  b"
    /// becomes "a--b".
    /// </summary>
    [GeneratedRegex(@"[^A-Za-zæøåÆØÅ0-9]")]
    private static partial Regex SanitizeRegex();
}
