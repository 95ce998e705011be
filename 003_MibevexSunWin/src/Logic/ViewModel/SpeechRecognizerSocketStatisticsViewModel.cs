using Mibevex.SunWin.Logic.Command;
using Mibevex.SunWin.Logic.OnlineService;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mibevex.SunWin.Logic.ViewModel
{
    /// <summary>
    /// The speech sockets the monitor has tracked this run, newest first, with their statistics
    /// and logs, for the settings window's statistics page.
    /// </summary>
    public sealed class SpeechRecognizerSocketStatisticsViewModel : ViewModelBase
    {
        private readonly SpeechRecognizerSocketMonitor monitor;
        private SpeechRecognizerSocketSession? _SelectedSession;

        public SpeechRecognizerSocketStatisticsViewModel(SpeechRecognizerSocketMonitor monitor)
        {
            this.monitor = monitor;
            monitor.SessionsChanged += Monitor_SessionsChanged;
            RefreshCommand = new RelayCommand(_ => Refresh());
        }

        public IReadOnlyList<SpeechRecognizerSocketSession> Sessions => monitor.Sessions.Reverse().ToList();

        public SpeechRecognizerSocketSession? SelectedSession
        {
            get => _SelectedSession;
            set
            {
                if (_SelectedSession != null)
                {
                    _SelectedSession.LogsChanged -= SelectedSession_LogsChanged;
                }
                if (SetField(ref _SelectedSession, value))
                {
                    OnPropertyChanged(nameof(SelectedSessionLogs));
                }
                if (_SelectedSession != null)
                {
                    _SelectedSession.LogsChanged += SelectedSession_LogsChanged;
                }
            }
        }

        public IReadOnlyList<SpeechRecognizerSocketLogEntry> SelectedSessionLogs => SelectedSession?.GetLogs().Entries ?? [];

        public IReadOnlyList<LogLevel> LogLevels { get; } = Enum.GetValues<LogLevel>();

        /// <summary>The log level new sockets start with; each session's own level is set on the session.</summary>
        public LogLevel DefaultMinimumLogLevel
        {
            get => monitor.DefaultMinimumLogLevel;
            set
            {
                monitor.DefaultMinimumLogLevel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Takes a new statistics snapshot of the sockets still open.</summary>
        public RelayCommand RefreshCommand { get; }

        private void Refresh()
        {
            monitor.RefreshActive();
            OnPropertyChanged(nameof(SelectedSessionLogs));
        }

        private void Monitor_SessionsChanged(object? sender, EventArgs e)
        {
            OnPropertyChanged(nameof(Sessions));
        }

        private void SelectedSession_LogsChanged(object? sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SelectedSessionLogs));
        }

        public override void Dispose()
        {
            monitor.SessionsChanged -= Monitor_SessionsChanged;
            SelectedSession = null;
        }
    }
}
