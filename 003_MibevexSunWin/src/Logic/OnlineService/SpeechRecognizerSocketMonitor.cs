/*
 * Keeps a lock-guarded list of sessions, one per socket given to Track and numbered from a shared
 * counter. Track registers the session, starts its log consumer, routes socket completion to it,
 * then raises SessionsChanged; readers get array copies so enumeration never holds the lock.
 */
using Mibevex.Sun.Shared.Logic;
using Mibevex.SunWin.Logic.Interface;
using Microsoft.Extensions.Logging;

namespace Mibevex.SunWin.Logic.OnlineService;

// Tracks speech recognizer sockets; this object only observes their completion and logs.
public sealed class SpeechRecognizerSocketMonitor : BaseNotifyPropertyChanged
{
	private readonly ILogger<SpeechRecognizerSocketMonitor> logger;
	private readonly object sync = new();
	private readonly List<SpeechRecognizerSocketSession> sessions = [];
	private int sessionCounter;

	private LogLevel _DefaultMinimumLogLevel = new SpeechRecognizerSocketOptions()
		.MinimumLogLevel;

	public LogLevel DefaultMinimumLogLevel
	{
		get => _DefaultMinimumLogLevel;
		set
		{
			// Rejects casts that name no LogLevel member, e.g. (LogLevel)42.
			if (!Enum.IsDefined(value))
				throw new ArgumentOutOfRangeException(nameof(value));
			SetField(ref _DefaultMinimumLogLevel, value);
		}
	}

	public event EventHandler? SessionsChanged;

	public SpeechRecognizerSocketMonitor(ILogger<SpeechRecognizerSocketMonitor> logger)
	{
		this.logger = logger;
	}

	public IReadOnlyList<SpeechRecognizerSocketSession> Sessions
	{
		get
		{
			lock (sync)
				return sessions.ToArray();
		}
	}

	public SpeechRecognizerSocketSession Track(
		ISpeechRecognizerSocket socket,
		string modelName
	)
	{
		ArgumentNullException.ThrowIfNull(socket);

		SpeechRecognizerSocketSession session;
		lock (sync)
		{
			session = new(
				++sessionCounter,
				modelName,
				socket,
				logger
			);
			sessions.Add(session);
		}

		// Consumer task must not block socket lifecycle registration above.
		_ = session.ConsumeLogsAsync(socket.Logs);
		// No outcome filter is set, so Complete also runs for faulted or cancelled sockets; the
		// session is passed as state rather than captured.
		_ = socket.Completion.ContinueWith(
			(completion, state) =>
				((SpeechRecognizerSocketSession)state!).Complete(completion),
			session,
			CancellationToken.None,
			TaskContinuationOptions.ExecuteSynchronously,
			TaskScheduler.Default
		);

		// Raised outside the lock so handlers never run while holding it.
		SessionsChanged?.Invoke(this, EventArgs.Empty);
		return session;
	}

	public void RefreshActive()
	{
		// Iterates a snapshot, so sessions added during the loop wait for the next call.
		foreach (var session in Sessions)
			session.Refresh();
	}
}
