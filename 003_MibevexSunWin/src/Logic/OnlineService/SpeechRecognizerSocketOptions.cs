/*
 * Holds connection, heartbeat, timeout, log and payload settings for speech recognizer sockets as
 * an immutable record with defaults. Describe turns each setting into a display name and text
 * while hiding the credential, and ToString joins those pairs for logs.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;

namespace Mibevex.SunWin.Logic.OnlineService;

public sealed record SpeechRecognizerSocketOptions
{
	/// <summary>
	/// Null means no credential, and Describe then shows "none".
	/// </summary>
	public AuthenticationHeaderValue? Authorization { get; init; }
	public TimeSpan ConnectTimeout { get; init; } = TimeSpan.FromSeconds(30);
	public TimeSpan HeartbeatInterval { get; init; } = TimeSpan.FromSeconds(5);
	public TimeSpan HeartbeatTimeout { get; init; } = TimeSpan.FromSeconds(20);
	public TimeSpan CloseTimeout { get; init; } = TimeSpan.FromSeconds(5);
	public TimeSpan FinalResultsTimeout { get; init; } = TimeSpan.FromMinutes(10);

	/// <summary>Newest log lines retained.</summary>
	public int LogCapacity { get; init; } = 256;

	/// <summary>Default minimum level applied to new dialog sessions; each session may edit it.</summary>
	public LogLevel MinimumLogLevel { get; init; } = LogLevel.Information;

	/// <summary>Maximum inbound audio payload.</summary>
	public int MaxAudioMessageBytes { get; init; } = 33_554_432;

	/// <summary>
	/// Nine pairs in fixed order. Only the Authorization scheme appears, e.g. "Bearer (credential
	/// redacted)", and the byte limit renders as "33,554,432" under the invariant culture.
	/// </summary>
	public IReadOnlyList<KeyValuePair<string, string>> Describe() => new[]
	{
		new KeyValuePair<string, string>(
			"Authorization",
			Authorization is null
				? "none"
				: Authorization.Scheme + " (credential redacted)"
		),
		new(
			"ConnectTimeout",
			FormatDuration(ConnectTimeout)
		),
		new(
			"HeartbeatInterval",
			FormatDuration(HeartbeatInterval)
		),
		new(
			"HeartbeatTimeout",
			FormatDuration(HeartbeatTimeout)
		),
		new(
			"CloseTimeout",
			FormatDuration(CloseTimeout)
		),
		new(
			"FinalResultsTimeout",
			FormatDuration(FinalResultsTimeout)
		),
		new(
			"LogCapacity",
			LogCapacity.ToString(CultureInfo.InvariantCulture)
		),
		new(
			"MinimumLogLevel",
			MinimumLogLevel + " (initial)"
		),
		new(
			"MaxAudioMessageBytes",
			MaxAudioMessageBytes.ToString("N0", CultureInfo.InvariantCulture)
		),
	};

	/// <summary>
	/// Replaces the record's generated ToString; with default values it yields "Authorization=none,
	/// ConnectTimeout=00:00:30, ...".
	/// </summary>
	public override string ToString() => string.Join(
		", ",
		Describe().Select(item => item.Key + "=" + item.Value)
	);

	/// <summary>
	/// The constant "c" format gives thirty seconds as "00:00:30" and ten minutes as "00:10:00" in
	/// any culture.
	/// </summary>
	private static string FormatDuration(TimeSpan value) =>
		value.ToString("c", CultureInfo.InvariantCulture);
}
