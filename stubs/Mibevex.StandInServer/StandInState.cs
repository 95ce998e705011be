// Stand-in for the Mibevex Sun master server (see StandInServer.cs): everything it keeps, in
// memory. Users, tokens, recognizers, speech-command collections, privacy policies and answers,
// speech sessions, crash reports, word reports and Windows client releases.

using System.Security.Cryptography;
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Model;

namespace Mibevex.StandInServer;

public enum SpeechCommandsKind
{
    UserGlobal,
    UserRecognizerType,
    RecognizerType
}

public class TokenSession
{
    public required string UserName { get; init; }
    public required string AccessToken { get; set; }
    public required DateTimeOffset AccessTokenExpires { get; set; }
    public required string RefreshToken { get; set; }
    public required DateTimeOffset RefreshTokenExpires { get; set; }
}

public class StoredSpeechCommands
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public SpeechCommandsKind Kind { get; init; }
    /// <summary>User name for the user kinds, null for RecognizerType.</summary>
    public string? Owner { get; init; }
    public Guid? RecognizerTypeId { get; init; }
    public string? RecognizerTypeName { get; init; }
    /// <summary>JSON of a SpeechCommandFileContainer, as the client sent it.</summary>
    public string SpeechCommands { get; set; } = "";
}

public class PrivacyPolicyVersion
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public PrivacyPolicyType Type { get; init; }
    public DateTimeOffset Released { get; init; }
    public List<LatestPrivacyPolicyText> Texts { get; init; } = [];
}

public record PrivacyPolicyAnswer(Guid PolicyId, bool Response, Guid TextId, DateTimeOffset Time);

public class SpeechSession
{
    public Guid Id { get; init; }
    public required string UserName { get; init; }
    public Guid ModelId { get; init; }
    public string? OperatingSystem { get; init; }
    public string? Microphone { get; init; }
    public string? Application { get; init; }
    public bool IsWordReport { get; init; }
    public DateTimeOffset Started { get; init; }
    public int SampleRate { get; init; }
    public int Channels { get; init; }
    public bool IsOpen { get; set; } = true;
    public MemoryStream Pcm { get; } = new();

    public TimeSpan Duration => TimeSpan.FromSeconds((double)Pcm.Length / 2 / Channels / SampleRate);
}

public class WindowsClientRelease
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public required Version Version { get; init; }
    public bool IsMandatory { get; init; }
    public string ChangeLog { get; init; } = "";
    public DateTimeOffset ReleaseDate { get; init; }
    public byte[] Installer { get; init; } = [];
}

/// <summary>
/// The stand-in's whole state, behind one lock. Tests and the program reach it through
/// <see cref="StandInServer.GetStandInState"/> to set up what an administrator would (new policy
/// versions, releases).
/// </summary>
public class StandInState
{
    private readonly object sync = new();
    private readonly StandInOptions options;
    private readonly Dictionary<string, TokenSession> byAccessToken = new();
    private readonly Dictionary<string, TokenSession> byRefreshToken = new();
    private readonly Dictionary<string, (string UserName, string RedirectUri, DateTimeOffset Expires)> authorizationCodes = new();
    private readonly List<RecognizerModel> recognizers = [];
    private readonly List<StoredSpeechCommands> speechCommands = [];
    private readonly List<PrivacyPolicyVersion> privacyPolicies = [];
    private readonly Dictionary<(string UserName, PrivacyPolicyType Type), PrivacyPolicyAnswer> userAnswers = new();
    private readonly Dictionary<Guid, SpeechSession> sessions = new();
    private readonly Dictionary<Guid, CrashReport> crashReports = new();
    private readonly Dictionary<Guid, (string UserName, Mibevex.DictionaryBackend.ApiClient.CreateReportDTO Report)> wordReports = new();
    private readonly List<WindowsClientRelease> releases = [];

    public StandInState(StandInOptions options)
    {
        this.options = options;
        AddRecognizer(new RecognizerModel(new Guid("6f1d2c3a-9b7e-4c51-8a0d-1e2f3a4b5c6d"), "Dansk diktat", "Stand-in recognizer for Danish dictation", "2026-01-15", 0)
        {
            Tag = "da-dictation",
            Language = "da-DK",
            RecognizerTypeId = new Guid("0c9a8b7d-6e5f-4a3b-9c2d-1e0f9a8b7c6d"),
            RecognizerTypeName = "Diktat"
        });
        AddRecognizer(new RecognizerModel(new Guid("a2b3c4d5-e6f7-4819-9a0b-1c2d3e4f5a6b"), "English dictation", "Stand-in recognizer for English dictation", "2026-01-15", 0)
        {
            Tag = "en-dictation",
            Language = "en-US",
            RecognizerTypeId = new Guid("d4c3b2a1-0f9e-4d8c-8b7a-6f5e4d3c2b1a"),
            RecognizerTypeName = "Dictation"
        });
        foreach (PrivacyPolicyType type in Enum.GetValues<PrivacyPolicyType>())
        {
            PublishPrivacyPolicy(type);
        }
    }

    public StandInOptions Options => options;

    public DateTimeOffset Now => DateTimeOffset.UtcNow;

    // ---- Tokens ---------------------------------------------------------------------------

    public TokenSession IssueTokens(string userName)
    {
        lock (sync)
        {
            var session = new TokenSession
            {
                UserName = userName,
                AccessToken = NewToken(),
                AccessTokenExpires = Now + options.AccessTokenLifetime,
                RefreshToken = NewToken(),
                RefreshTokenExpires = Now + options.RefreshTokenLifetime
            };
            byAccessToken[session.AccessToken] = session;
            byRefreshToken[session.RefreshToken] = session;
            return session;
        }
    }

    /// <summary>Rotates both tokens of the session the refresh token belongs to; null when it is unknown, revoked or expired.</summary>
    public TokenSession? Refresh(string refreshToken)
    {
        lock (sync)
        {
            if (!byRefreshToken.TryGetValue(refreshToken, out var session) || session.RefreshTokenExpires <= Now)
            {
                return null;
            }
            byRefreshToken.Remove(session.RefreshToken);
            byAccessToken.Remove(session.AccessToken);
            session.AccessToken = NewToken();
            session.AccessTokenExpires = Now + options.AccessTokenLifetime;
            session.RefreshToken = NewToken();
            session.RefreshTokenExpires = Now + options.RefreshTokenLifetime;
            byAccessToken[session.AccessToken] = session;
            byRefreshToken[session.RefreshToken] = session;
            return session;
        }
    }

    /// <summary>True when the password is the user's, or when no user table is configured.</summary>
    public bool CheckPassword(string userName, string password) =>
        options.Users is null || (options.Users.TryGetValue(userName, out var expected) && expected == password);

    /// <summary>The user of a valid access token, else null.</summary>
    public string? GetUserName(string accessToken)
    {
        lock (sync)
        {
            return byAccessToken.TryGetValue(accessToken, out var session) && session.AccessTokenExpires > Now ? session.UserName : null;
        }
    }

    /// <summary>Revokes the token session that holds the given access or refresh token.</summary>
    public bool Revoke(string token)
    {
        lock (sync)
        {
            if (!byAccessToken.TryGetValue(token, out var session) && !byRefreshToken.TryGetValue(token, out session))
            {
                return false;
            }
            byAccessToken.Remove(session.AccessToken);
            byRefreshToken.Remove(session.RefreshToken);
            return true;
        }
    }

    public string IssueAuthorizationCode(string userName, string redirectUri)
    {
        lock (sync)
        {
            var code = NewToken();
            authorizationCodes[code] = (userName, redirectUri, Now + TimeSpan.FromMinutes(1));
            return code;
        }
    }

    /// <summary>A code is good once, before it expires, for the redirect URI it was issued to.</summary>
    public string? RedeemAuthorizationCode(string code, string? redirectUri)
    {
        lock (sync)
        {
            if (!authorizationCodes.Remove(code, out var entry) || entry.Expires <= Now || entry.RedirectUri != (redirectUri ?? ""))
            {
                return null;
            }
            return entry.UserName;
        }
    }

    private static string NewToken() => Base64UrlEncode(RandomNumberGenerator.GetBytes(32));

    private static string Base64UrlEncode(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    // ---- Recognizers ----------------------------------------------------------------------

    public void AddRecognizer(RecognizerModel recognizer)
    {
        lock (sync)
        {
            recognizers.Add(recognizer);
        }
    }

    public RecognizerModel? FindRecognizer(Guid id)
    {
        lock (sync)
        {
            return recognizers.FirstOrDefault(x => x.Id == id);
        }
    }

    /// <summary>Every recognizer, with its free workers counted from the open speech sessions on it.</summary>
    public List<RecognizerModel> GetRecognizers()
    {
        lock (sync)
        {
            return recognizers.Select(x => new RecognizerModel(x.Id, x.Name, x.Description, x.Date,
                    Math.Max(0, options.WorkersPerRecognizer - sessions.Values.Count(s => s.IsOpen && s.ModelId == x.Id)))
                {
                    Tag = x.Tag,
                    Language = x.Language,
                    RecognizerTypeId = x.RecognizerTypeId,
                    RecognizerTypeName = x.RecognizerTypeName
                })
                .ToList();
        }
    }

    // ---- Speech commands ------------------------------------------------------------------

    public UserSpeechCommandsDto GetSpeechCommands(string userName)
    {
        lock (sync)
        {
            var visible = VisibleSpeechCommands(userName).ToList();
            return new UserSpeechCommandsDto
            {
                UserGlobalSpeechCommands = visible.Where(x => x.Kind == SpeechCommandsKind.UserGlobal)
                    .Select(x => new UserGlobalSpeechCommands { PostProcessId = x.Id, HasWriteAccess = true, SpeechCommands = x.SpeechCommands }).ToList(),
                UserRecognizerTypeSpecificSpeechCommands = visible.Where(x => x.Kind == SpeechCommandsKind.UserRecognizerType)
                    .Select(x => new UserRecognizerTypeSpecificSpeechCommands { PostProcessId = x.Id, HasWriteAccess = true, SpeechCommands = x.SpeechCommands, RecognizerTypeId = x.RecognizerTypeId ?? Guid.Empty, RecognizerTypeName = x.RecognizerTypeName }).ToList(),
                GroupSpeechCommands = [],
                RecognizerTypeSpeechCommands = visible.Where(x => x.Kind == SpeechCommandsKind.RecognizerType)
                    .Select(x => new RecognizerTypeSpeechCommands { PostProcessId = x.Id, HasWriteAccess = false, SpeechCommands = x.SpeechCommands, RecognizerTypeId = x.RecognizerTypeId ?? Guid.Empty, RecognizerTypeName = x.RecognizerTypeName }).ToList()
            };
        }
    }

    /// <summary>The speech-command JSON that applies to a user on one recognizer type (own and type collections).</summary>
    public List<string> GetSpeechCommandsFor(string userName, Guid? recognizerTypeId)
    {
        lock (sync)
        {
            return VisibleSpeechCommands(userName)
                .Where(x => x.RecognizerTypeId == null || x.RecognizerTypeId == recognizerTypeId)
                .Select(x => x.SpeechCommands)
                .ToList();
        }
    }

    private IEnumerable<StoredSpeechCommands> VisibleSpeechCommands(string userName) =>
        speechCommands.Where(x => x.Kind switch
        {
            SpeechCommandsKind.UserGlobal or SpeechCommandsKind.UserRecognizerType => string.Equals(x.Owner, userName, StringComparison.OrdinalIgnoreCase),
            _ => true
        });

    /// <summary>
    /// Saves a user's collection: no id makes a new user-global one, an id replaces one the user
    /// owns. Returns the id, or null with the status the route answers.
    /// </summary>
    public (Guid? Id, int Status) SaveSpeechCommands(string userName, Guid? postProcessId, string speechCommandsJson)
    {
        lock (sync)
        {
            if (postProcessId is null || postProcessId == Guid.Empty)
            {
                var created = new StoredSpeechCommands { Kind = SpeechCommandsKind.UserGlobal, Owner = userName, SpeechCommands = speechCommandsJson };
                speechCommands.Add(created);
                return (created.Id, StatusCodes.Status200OK);
            }
            var existing = speechCommands.FirstOrDefault(x => x.Id == postProcessId);
            if (existing is null)
            {
                return (null, StatusCodes.Status404NotFound);
            }
            if (existing.Kind is not (SpeechCommandsKind.UserGlobal or SpeechCommandsKind.UserRecognizerType) ||
                !string.Equals(existing.Owner, userName, StringComparison.OrdinalIgnoreCase))
            {
                return (null, StatusCodes.Status403Forbidden);
            }
            existing.SpeechCommands = speechCommandsJson;
            return (existing.Id, StatusCodes.Status200OK);
        }
    }

    // ---- Privacy policies -----------------------------------------------------------------

    private static readonly Dictionary<PrivacyPolicyType, (string Danish, string English)> PolicyTitles = new()
    {
        [PrivacyPolicyType._1] = ("Brug af talegenkendelse", "Use of speech recognition"),
        [PrivacyPolicyType._2] = ("Data til personlig brug", "Data for personal usage"),
        [PrivacyPolicyType._3] = ("Data til forbedring af systemet", "Data to improve the system"),
        [PrivacyPolicyType._4] = ("Virksomhedsoplysninger", "Company information"),
        [PrivacyPolicyType._5] = ("Fejlrapporter", "Crash reports"),
        [PrivacyPolicyType._6] = ("Indrapportering af ord", "Reporting a word"),
    };

    /// <summary>Releases a new version of a policy, with a Danish and an English text; earlier answers then no longer count.</summary>
    public PrivacyPolicyVersion PublishPrivacyPolicy(PrivacyPolicyType type)
    {
        lock (sync)
        {
            var version = privacyPolicies.Count(x => x.Type == type) + 1;
            var released = Now;
            var (danish, english) = PolicyTitles[type];
            var policy = new PrivacyPolicyVersion
            {
                Type = type,
                Released = released,
                Texts =
                [
                    new LatestPrivacyPolicyText { Id = Guid.NewGuid(), Language = "da-DK", Text = $"{danish}. Tekst fra stand-in-serveren, version {version}, udgivet {released:yyyy-MM-dd}." },
                    new LatestPrivacyPolicyText { Id = Guid.NewGuid(), Language = "en-US", Text = $"{english}. Text from the stand-in server, version {version}, released {released:yyyy-MM-dd}." }
                ]
            };
            privacyPolicies.Add(policy);
            return policy;
        }
    }

    private PrivacyPolicyVersion Latest(PrivacyPolicyType type) => privacyPolicies.Last(x => x.Type == type);

    public LatestPrivacyPolicies GetLatestPrivacyPolicies()
    {
        lock (sync)
        {
            LatestPrivacyPolicy Map(PrivacyPolicyType type)
            {
                var policy = Latest(type);
                return new LatestPrivacyPolicy
                {
                    Id = policy.Id,
                    Released = policy.Released,
                    Texts = policy.Texts.Select(x => new LatestPrivacyPolicyText { Id = x.Id, Language = x.Language, Text = x.Text }).ToList()
                };
            }

            return new LatestPrivacyPolicies
            {
                UseOfSpeechRecognition = Map(PrivacyPolicyType._1),
                DataForPersonalUsage = Map(PrivacyPolicyType._2),
                DataToImproveTheSystem = Map(PrivacyPolicyType._3),
                CompanyInformation = Map(PrivacyPolicyType._4),
                CrashReport = Map(PrivacyPolicyType._5),
                ReportWord = Map(PrivacyPolicyType._6)
            };
        }
    }

    private PrivacyPolicyAnswer? UserAnswerToLatest(string userName, PrivacyPolicyType type) =>
        userAnswers.TryGetValue((userName.ToLowerInvariant(), type), out var answer) && answer.PolicyId == Latest(type).Id ? answer : null;

    public PrivacyPolicyUserResponses GetPrivacyPolicyResponses(string userName)
    {
        lock (sync)
        {
            PrivacyPolicyUserResponse? User(PrivacyPolicyType type) =>
                UserAnswerToLatest(userName, type) is { } answer ? new PrivacyPolicyUserResponse { PrivacyPolicyResponse = answer.Response } : null;

            var consents = new[] { PrivacyPolicyType._1, PrivacyPolicyType._2, PrivacyPolicyType._3 };
            return new PrivacyPolicyUserResponses
            {
                HasRespondedToLatestPrivacyPolicies = consents.All(type => UserAnswerToLatest(userName, type) != null),
                DataForPersonalUsageUserResponse = User(PrivacyPolicyType._2),
                DataToImproveTheSystemUserResponse = User(PrivacyPolicyType._3)
            };
        }
    }

    /// <summary>
    /// Stores a user's answer to the latest version of a policy, shown in one of its texts. A no to
    /// personal usage drops the user's recordings (sessions), which the client's delete-recordings
    /// dialog warns of before it saves that answer.
    /// </summary>
    public int AnswerPrivacyPolicy(string userName, Guid policyId, bool response, Guid textId)
    {
        lock (sync)
        {
            var policy = privacyPolicies.FirstOrDefault(x => x.Id == policyId);
            if (policy is null)
            {
                return StatusCodes.Status404NotFound;
            }
            if (Latest(policy.Type) != policy || policy.Texts.All(x => x.Id != textId))
            {
                return StatusCodes.Status400BadRequest;
            }
            userAnswers[(userName.ToLowerInvariant(), policy.Type)] = new PrivacyPolicyAnswer(policyId, response, textId, Now);
            if (policy.Type == PrivacyPolicyType._2 && !response)
            {
                foreach (var session in sessions.Values.Where(x => string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    sessions.Remove(session.Id);
                }
            }
            return StatusCodes.Status200OK;
        }
    }

    // ---- Speech sessions ------------------------------------------------------------------

    public SpeechSession OpenSession(SpeechSession session)
    {
        lock (sync)
        {
            sessions[session.Id] = session;
            return session;
        }
    }

    public void AppendAudio(SpeechSession session, ReadOnlySpan<byte> pcm)
    {
        lock (sync)
        {
            session.Pcm.Write(pcm);
        }
    }

    public void CloseSession(SpeechSession session)
    {
        lock (sync)
        {
            session.IsOpen = false;
        }
    }

    public SpeechSession? FindSession(Guid id)
    {
        lock (sync)
        {
            return sessions.GetValueOrDefault(id);
        }
    }

    public int CountSessions(string userName, DateTimeOffset? from, DateTimeOffset? to)
    {
        lock (sync)
        {
            return sessions.Values.Count(x => string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase) &&
                                              (from == null || x.Started >= from) && (to == null || x.Started <= to));
        }
    }

    // ---- Crash reports, word reports ------------------------------------------------------

    /// <summary>Keeps the report under its id; a resent report replaces the earlier copy.</summary>
    public void StoreCrashReport(CrashReport report)
    {
        lock (sync)
        {
            crashReports[report.Id] = report;
        }
    }

    public CrashReport? FindCrashReport(Guid id)
    {
        lock (sync)
        {
            return crashReports.GetValueOrDefault(id);
        }
    }

    public Guid StoreWordReport(string userName, Mibevex.DictionaryBackend.ApiClient.CreateReportDTO report)
    {
        lock (sync)
        {
            var id = Guid.NewGuid();
            wordReports[id] = (userName, report);
            return id;
        }
    }

    // ---- Windows client releases ----------------------------------------------------------

    public WindowsClientRelease AddRelease(Version version, bool isMandatory, string changeLog, byte[] installer)
    {
        lock (sync)
        {
            var release = new WindowsClientRelease { Version = version, IsMandatory = isMandatory, ChangeLog = changeLog, ReleaseDate = Now, Installer = installer };
            releases.Add(release);
            return release;
        }
    }

    /// <summary>Releases newer than the given version, newest first (the client installs the first one).</summary>
    public List<WindowsClientRelease> GetReleasesAfter(Version version)
    {
        lock (sync)
        {
            return releases.Where(x => x.Version > version).OrderByDescending(x => x.Version).ToList();
        }
    }

    public WindowsClientRelease? FindRelease(Guid id)
    {
        lock (sync)
        {
            return releases.FirstOrDefault(x => x.Id == id);
        }
    }
}
