// Stand-in for the Mibevex Sun master server (see StandInServer.cs): its settings.

namespace Mibevex.StandInServer;

/// <summary>
/// Settings of the stand-in server. The defaults match what the client sends today.
/// </summary>
public class StandInOptions
{
    /// <summary>Client credentials the token endpoint accepts (the client's KeycloakClient values).</summary>
    public string ClientId { get; set; } = "<client-id>";
    public string ClientSecret { get; set; } = "<client-secret>";

    /// <summary>Users who may sign in, with their passwords; null lets any user name sign in with any password.</summary>
    public Dictionary<string, string>? Users { get; set; }

    public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromMinutes(5);
    public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(30);

    /// <summary>How often the speech socket sends its own "__beat__" (the client gives up after 20 s of silence).</summary>
    public TimeSpan HeartbeatInterval { get; set; } = TimeSpan.FromSeconds(4);

    /// <summary>Speech sessions each recognizer takes at once; num_workers_available counts down from it.</summary>
    public int WorkersPerRecognizer { get; set; } = 2;

    /// <summary>Voice detection on the received PCM: frame length, RMS level of a voiced frame,
    /// silence that ends a stretch, shortest stretch that counts, and how often a partial result is sent.</summary>
    public TimeSpan FrameLength { get; set; } = TimeSpan.FromMilliseconds(20);
    public double VoicedFrameRms { get; set; } = 500;
    public TimeSpan Hangover { get; set; } = TimeSpan.FromMilliseconds(300);
    public TimeSpan MinimumVoiced { get; set; } = TimeSpan.FromMilliseconds(60);
    public TimeSpan PartialInterval { get; set; } = TimeSpan.FromMilliseconds(500);

    /// <summary>Lowest envelope correlation at which a voiced stretch counts as a stored acoustic pronunciation.</summary>
    public double AcousticPronunciationMatch { get; set; } = 0.8;

    /// <summary>Log level of the host (the tests keep it at Warning).</summary>
    public LogLevel MinimumLogLevel { get; set; } = LogLevel.Warning;
}
